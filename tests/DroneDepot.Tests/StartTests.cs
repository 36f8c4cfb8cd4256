/*
 * Starts the depot and then the city from the main menu, and checks text that each scene shows on
 * screen.
 */
using Xunit;

namespace DroneDepot.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheMainMenuLeadsToTheDepotAndToTheCity()
        {
            var depot = Play.Depot();
            Assert.Equal("Build", depot.Text("Canvas/ActionsMenu/BuildToggle/Label"));
            Assert.Matches(@"January 1st", depot.Text("Canvas/StatusBar/Time"));

            // A second Play loads the main menu again before clicking the city button.
            var city = Play.City();
            Assert.StartsWith("$", city.Text("Canvas/HUD/Money"));
            Assert.Equal("Supplier", city.Text("Canvas/DepotIcons/DepotIcon[7]/Supplier"));
        }
    }
}
