// The city jobs, each played from the main menu (MainMenu/CityButton) as a user plays them. The player starts
// with $3,000 and owns Depot #7 (a supplier, 3 squares); Depot #0 costs $1,280, Depot #4 $1,402, Depot #10
// $4,128; squares cost $200 (DPS), $300 (blimp DPS), $250 (research), a blimp $150 (CityScene.Variables).
using System;
using System.Linq;
using DroneDepot.CityProto;
using DroneDepot.ECS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DroneDepot.Tests
{
    /// <summary>
    /// Plays the city jobs through the main menu, the way a user would. Each test drives a Play
    /// session with path-named clicks, right clicks, waits and "screen" dumps, then checks two
    /// things: the UI text it reads back and the game state it reads straight from the ECS
    /// component pools of the Game object. The helpers above the tests resolve the player's
    /// company, depot data and entity positions through those pools, so every assertion compares
    /// what is shown with what is held. Money checks allow a tolerance of 1.0 because upkeep keeps
    /// running during each wait.
    /// </summary>
    public class CityTests
    {
        static Game Game => Play.Find<Game>("Game");

        /// <summary>
        /// Looks up a named pool on the Game and casts it to T; a wrong type throws
        /// InvalidCastException.
        /// </summary>
        static T Pool<T>(string name) => (T)Game.Get(name);

        static CompanyComponent Company
        {
            get
            {
                var pool = Pool<ComponentPool<CompanyComponent>>("companyPool");
                // The player entity's index in the pool picks its company component.
                return pool.GetComponents().Read(pool.GetIndices().Read(Game.player));
            }
        }

        // The player's money as the company holds it (the HUD shows it rounded down).
        static float Money => Company.money;

        static DepotData[] Depots
        {
            get
            {
                // The depot order here is the order of the DepotIcon[i] objects, which the first
                // test relies on.
                Game.depotSystem.PopulateData(out DepotData[] depots, Game.player);
                return depots;
            }
        }

        static Vector3 At(Entity e)
        {
            var positions = Pool<ComponentPool<PositionComponent>>("positionPool");
            // Same lookup as Company: the entity's pool index selects its position component.
            return positions.GetComponents().Read(positions.GetIndices().Read(e)).position;
        }

        // The first blimp's place.
        static Vector3 Blimp => At(Pool<ComponentPool<BlimpComponent>>("blimpPool").GetEntities().ReadByInt(0));

        // How many copies a pool shows under PATH.
        static int Shown(string path)
        {
            // Pooled children stay in the hierarchy when unused, so only the active ones count.
            Transform t = Player.Player.Find(path).transform;
            return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
        }

        [Fact]
        public void TheCityLoadsItsRoadsAndDepotsAndTheHudFollowsTheCompany()
        {
            // The first p.Run("screen") lists each drawn material with its count, which is what
            // the Contains checks match against.
            var p = Play.City();
            // The 40 roads of the city file are drawn; its 13 depots each have an icon over their place.
            Assert.Contains("material \"Shapes/Line Billboard Square Transparent\" x40", p.Run("screen"));
            DepotData[] depots = Depots;
            Assert.Equal(13, depots.Length);
            // At the start the only owned depot is #7.
            Assert.Equal(new[] { 7 }, depots.Where(d => d.isOwned).Select(d => (int)d.id));
            for (int i = 0; i < depots.Length; i++)
            {
                var icon = Play.Find<RectTransform>($"Canvas/DepotIcons/DepotIcon[{i}]");
                Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(depots[i].position.x, 0, depots[i].position.y));
                // Icons are anchored at the screen centre, so the expected offset is the screen
                // point minus half the screen. A depot projecting to (1000, 600) on a 1920x1080
                // screen gives (40, 60). A depot's 2D y becomes world z.
                Assert.Equal(s.x - Screen.width / 2f, icon.anchoredPosition.x, 0.01);
                Assert.Equal(s.y - Screen.height / 2f, icon.anchoredPosition.y, 0.01);
                Assert.Equal(i == 7 ? Play.Find<ProtoDepotIconView>("Canvas/DepotIcons/DepotIcon[7]").ownedColor : Color.white,
                    icon.GetComponent<Image>().color);
            }
            // $3,000 less a moment of $0.50/sec upkeep, rounded down by the HUD, shows $2,999.
            Assert.Equal("$2,999", p.Text("Canvas/HUD/Money"));
            Assert.Equal("$-0.50/sec", p.Text("Canvas/HUD/Profit"));
            Assert.Equal("0.00", p.Text("Canvas/HUD/DPS"));
            Assert.Equal("0.00", p.Text("Canvas/HUD/RPS"));
            Assert.Equal("0%", p.Text("Canvas/HUD/Research"));

            // A DPS and a research square: the HUD follows (upkeep 0.5 + 0.2; research squares cost upkeep
            // only while researching), research in the research test.
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildDps", "click Canvas/DepotMenu/BuildResearch", "wait 1");
            Assert.Equal("2.00", p.Text("Canvas/HUD/DPS"));
            Assert.Equal("1.00", p.Text("Canvas/HUD/RPS"));
            // The DPS square earns $2.00/sec against $0.70 of upkeep, giving +$1.30/sec.
            Assert.Equal("$1.30/sec", p.Text("Canvas/HUD/Profit"));
            // The HUD truncates the money, so 2549.7 shows as "$2,549".
            Assert.Equal("$" + ((int)Money).ToString("N0"), p.Text("Canvas/HUD/Money"));
            // 3000 - 200 - 250 = 2550, moved slightly by about a second of mixed income and
            // upkeep.
            Assert.InRange(Money, 2548f, 2551f);
        }

        [Fact]
        public void TimeSpentInTheMainMenuIsNotChargedToTheCity()
        {
            var p = new Play("MainMenu/Title");
            // At $0.50/sec, 20 charged seconds would have dropped the money by $10, so "$2,999"
            // shows none were charged.
            p.Run("wait 20", "click MainMenu/CityButton");
            Assert.Equal("$2,999", p.Text("Canvas/HUD/Money"));
        }

        [Fact]
        public void AnUnownedDepotIsBoughtFromItsPurchaseMenu()
        {
            var p = Play.City();
            p.Run("click Canvas/DepotIcons/DepotIcon[0]");
            Assert.Equal("Depot #0", p.Text("Canvas/PurchaseMenu/Name"));
            Assert.Equal("Has Suppliers:\t\t<b>No</b> | Lots In Range:\t\t<b>16</b> | Demand In Range:\t<b>8.0 DPS</b>",
                p.Text("Canvas/PurchaseMenu/Details"));
            // The purchase menu shows one square view for each square of the depot.
            Assert.Equal(Depots[0].squares.Length, Shown("Canvas/PurchaseMenu/Squares"));
            Assert.Equal("Buy Depot ($1,280)", p.Text("Canvas/PurchaseMenu/Buy/Label"));
            p.Run("click Canvas/PurchaseMenu/Close", "wait 0.3");
            // Once a menu has closed, Text on its path returns null.
            Assert.Null(p.Text("Canvas/PurchaseMenu/Name"));

            p.Run("click Canvas/DepotIcons/DepotIcon[0]");
            float before = Money;
            p.Run("click Canvas/PurchaseMenu/Buy", "wait 0.3");
            // The buy charges exactly $1,280; the tolerance covers upkeep during the 0.3 s wait.
            Assert.Equal(before - 1280, Money, 1.0);
            Assert.True(Depots[0].isOwned);
            Assert.Equal("Depot #0", p.Text("Canvas/DepotMenu/Name"));
            Assert.Null(p.Text("Canvas/PurchaseMenu/Name"));
        }

        [Fact]
        public void TooLittleMoneyRefusesAPurchaseASquareAndARouteAndChargesNothing()
        {
            var p = Play.City();
            float before = Money;
            string log = p.Run("click Canvas/DepotIcons/DepotIcon[10]", "click Canvas/PurchaseMenu/Buy", "wait 0.3");
            Assert.Contains("Not enough money", log);
            Assert.False(Depots[10].isOwned);
            Assert.Equal(before, Money, 1.0);
            // The refused buy leaves the purchase menu open with its price.
            Assert.Equal("Buy Depot ($4,128)", p.Text("Canvas/PurchaseMenu/Buy/Label"));

            // Depot #1 leaves $37: no square, no route.
            p.Run("click Canvas/DepotIcons/DepotIcon[1]", "click Canvas/PurchaseMenu/Buy");
            before = Money;
            // The third click picks Depot #7 as the route's destination, which is where the route
            // refusal happens.
            log = p.Run("click Canvas/DepotMenu/BuildDps", "click Canvas/DepotMenu/AddRoute", "click Canvas/DepotIcons/DepotIcon[7]");
            // Splitting the log on the message yields one more part than the number of times it
            // occurs. Here the square and the route are each refused once.
            Assert.Equal(2, log.Split("Not enough money").Length - 1);
            Assert.Equal(before, Money, 1.0);
            Assert.All(Depots[1].squares, s => Assert.Equal(SquareType.Empty, s.type));
            Assert.Empty(Depots[1].routes);
        }

        [Fact]
        public void AnOwnedDepotsMenuBuildsSquaresInItsEmptySquares()
        {
            var p = Play.City();
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "wait 0.3");
            Assert.Equal("Depot #7", p.Text("Canvas/DepotMenu/Name"));
            // Depot #7 has three squares and no routes yet.
            Assert.Equal(3, Shown("Canvas/DepotMenu/Squares"));
            Assert.Equal(0, Shown("Canvas/DepotMenu/Routes"));

            float before = Money;
            p.Run("click Canvas/DepotMenu/BuildDps", "click Canvas/DepotMenu/BuildBlimpDps", "click Canvas/DepotMenu/BuildResearch");
            // 200 (DPS) + 300 (blimp DPS) + 250 (research) = 750.
            Assert.Equal(before - 750, Money, 1.0);
            // Square labels show each square's rate: 2.0 for both DPS kinds and 1.0 for research.
            Assert.Equal("2.0", p.Text("Canvas/DepotMenu/Squares/Square[0]/Label"));
            Assert.Equal("2.0", p.Text("Canvas/DepotMenu/Squares/Square[1]/Label"));
            Assert.Equal("1.0", p.Text("Canvas/DepotMenu/Squares/Square[2]/Label"));
            Assert.Equal(new[] { SquareType.Dps, SquareType.BlimpDps, SquareType.Research }, Depots[7].squares.Select(s => s.type));

            // No empty square is left: nothing is built or charged.
            before = Money;
            p.Run("click Canvas/DepotMenu/BuildDps", "click Canvas/DepotMenu/BuildResearch");
            Assert.Equal(before, Money, 1.0);
            Assert.Equal(new[] { SquareType.Dps, SquareType.BlimpDps, SquareType.Research }, Depots[7].squares.Select(s => s.type));

            p.Run("click Canvas/DepotMenu/Close", "wait 0.3");
            Assert.Null(p.Text("Canvas/DepotMenu/Name"));
        }

        [Fact]
        public void ASquareUpgradesWhenResearchAllowsAndIsDestroyedForARefund()
        {
            var p = Play.City();
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildDps",
                "click Canvas/DepotMenu/BuildResearch", "click Canvas/DepotMenu/BuildResearch");
            float before = Money;
            // With no DPS research done, the square is already at the allowed level, and the
            // refused upgrade charges nothing.
            Assert.Contains("Already at max level allowed by technologgy", p.Run("click Canvas/DepotMenu/Squares/Square[0]"));
            Assert.Equal(before, Money, 1.0);

            // Two research squares research the first DPS level (10) in 5 s; the square is upgraded while
            // the menu opens, and shows it at once.
            p.Run("click Canvas/HUD/ResearchButton", "click Canvas/ResearchMenu/Fields/Field[0]", "wait 5.5",
                "click Canvas/DepotIcons/DepotIcon[7]");
            before = Money;
            p.Run("click Canvas/DepotMenu/Squares/Square[0]");
            Assert.Equal("4.0", p.Text("Canvas/DepotMenu/Squares/Square[0]/Label"));
            // The upgrade doubles the label from 2.0 to 4.0 and costs $200.
            Assert.Equal(before - 200, Money, 1.0);

            before = Money;
            p.Run("rightclick Canvas/DepotMenu/Squares/Square[0]");
            Assert.Null(p.Text("Canvas/DepotMenu/Squares/Square[0]/Label"));
            Assert.Equal(SquareType.Empty, Depots[7].squares[0].type);
            // Destroying the square empties it and refunds $200.
            Assert.Equal(before + 200, Money, 1.0);
        }

        [Fact]
        public void ARouteBetweenOwnedDepotsFliesItsBlimpsWithStock()
        {
            var p = Play.City();
            // Depot #4 (141 away) delivers what the blimps bring; Depot #7 loads them.
            p.Run("click Canvas/DepotIcons/DepotIcon[4]", "click Canvas/PurchaseMenu/Buy", "click Canvas/DepotMenu/BuildDps",
                "click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildBlimpDps", "click Canvas/DepotMenu/AddRoute", "wait 0.3");
            Assert.Equal("Pick the destination depot", p.Text("Canvas/NewRouteMenu/Title"));
            var origin = Play.Find<CanvasGroup>("Canvas/DepotIcons/DepotIcon[7]");
            // While a destination is being picked, the origin's icon group is not interactable.
            Assert.False(origin.interactable);
            p.Run("click Canvas/NewRouteMenu/Close", "wait 0.3");
            Assert.Null(p.Text("Canvas/NewRouteMenu/Title"));
            Assert.True(origin.interactable);
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/AddRoute", "wait 0.3");
            Assert.False(origin.interactable);

            // The faded origin can't be picked: never a route to itself.
            float before = Money;
            p.Run("click Canvas/DepotIcons/DepotIcon[7]");
            Assert.Empty(Depots[7].routes);
            Assert.Equal("Pick the destination depot", p.Text("Canvas/NewRouteMenu/Title"));

            p.Run("click Canvas/DepotIcons/DepotIcon[4]", "wait 0.3");
            Assert.True(origin.interactable);
            Assert.Null(p.Text("Canvas/NewRouteMenu/Title"));
            // The new route comes with one blimp, charged at $150.
            Assert.Equal(before - 150, Money, 1.0);
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "wait 0.3");
            Assert.Equal("Depot #4", p.Text("Canvas/DepotMenu/Routes/Route/Destination"));
            Assert.StartsWith("Total Blimps:\t\t<b>1</b>", p.Text("Canvas/DepotMenu/Routes/Route/Details"));

            // A second blimp, then one removed (refunded), while the menu opens: it shows each at once. The
            // one left still loads and flies.
            before = Money;
            p.Run("click Canvas/DepotMenu/Close", "wait 0.3", "click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/Routes/Route/AddBlimp");
            Assert.StartsWith("Total Blimps:\t\t<b>2</b>", p.Text("Canvas/DepotMenu/Routes/Route/Details"));
            p.Run("click Canvas/DepotMenu/Routes/Route/RemoveBlimp");
            Assert.StartsWith("Total Blimps:\t\t<b>1</b>", p.Text("Canvas/DepotMenu/Routes/Route/Details"));
            // Adding a blimp ($150) and removing it again (refunded) leaves the money unchanged.
            Assert.Equal(before, Money, 1.0);
            p.Run("wait 1");
            // Filling 5 takes 2.5 s, so after 1 s the blimp holds between 1 and 4.
            Assert.Matches(@"^Total Blimps:\t\t<b>1</b> \| Docked Blimps:\t\t<b>1</b> \| Loading Blimp:\t\t<b>[1-4] / 5</b>$",
                p.Text("Canvas/DepotMenu/Routes/Route/Details"));

            // Full after 2.5 s, it flies out 2.8 s, unloads its 5 at Depot #4, whose drones take them out,
            // and comes back 2.8 s later to load again.
            var home = new Vector3(400, 0, 200);
            // (400, 0, 200) is Depot #7's place, the blimp's home while it is docked.
            Assert.Equal(home, Blimp);
            // Full at about 2.5 s, the blimp has left, and the next load starts again from 0 / 5.
            Assert.Contains("Loading Blimp:\t\t<b>0 / 5</b>", p.Run("wait 3", "screen"));
            // The blimp must be strictly between home and Depot #4 at (300, 0, 100), that is, more
            // than 1 from each end of the roughly 141-long leg.
            Assert.InRange((Blimp - home).magnitude, 1f, (new Vector3(300, 0, 100) - home).magnitude - 1f);
            // About 2.8 s after leaving, the blimp reaches Depot #4, whose drones then carry the
            // unloaded stock.
            Assert.Contains("material \"Drone\"", p.Run("wait 2", "screen"));
            Assert.Matches(@"Docked Blimps:\t\t<b>1</b> \| Loading Blimp:\t\t<b>[0-4] / 5</b>", p.Run("wait 2.5", "screen"));
            Assert.Equal(home, Blimp);

            // Removing the last blimp removes the route.
            p.Run("click Canvas/DepotMenu/Routes/Route/RemoveBlimp");
            // Once the route is gone, its view leaves the depot menu as well.
            Assert.Empty(Depots[7].routes);
            Assert.Null(p.Text("Canvas/DepotMenu/Routes/Route/Destination"));
        }

        [Fact]
        public void ARouteRemovedAfterItWasServedLeavesTheOtherRouteLoading()
        {
            var p = Play.City();
            // Depot #7's blimps fly to Depot #5 (400 away) and Depot #2 (200 away). At 16 s the route to
            // #2 was served last and #5's blimp is out until about 21 s; the route to #2 is removed.
            p.Run("click Canvas/DepotIcons/DepotIcon[5]", "click Canvas/PurchaseMenu/Buy",
                "click Canvas/DepotIcons/DepotIcon[2]", "click Canvas/PurchaseMenu/Buy",
                "click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/AddRoute", "click Canvas/DepotIcons/DepotIcon[5]",
                "click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/AddRoute", "click Canvas/DepotIcons/DepotIcon[2]",
                "click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildBlimpDps", "wait 16",
                "click Canvas/DepotMenu/Routes/Route[1]/RemoveBlimp", "wait 6");
            // After Route[1] is removed, the route to #5 is the only one left and sits at index 0.
            Assert.Equal("Depot #5", p.Text("Canvas/DepotMenu/Routes/Route[0]/Destination"));
            // The remaining route is loading again when the test checks it, about 22 s in.
            Assert.Matches(@"Loading Blimp:\t\t<b>[1-4] / 5</b>$", p.Text("Canvas/DepotMenu/Routes/Route[0]/Details"));
            Assert.Single(Depots[7].routes);
        }

        [Fact]
        public void ResearchAdvancesAtTheResearchRateWhileItsFieldIsOn()
        {
            var p = Play.City();
            p.Run("click Canvas/HUD/ResearchButton", "wait 0.3");
            // The label shows the current DPS maximum and the one the next level gives.
            Assert.Equal("Increase DPS Generator Max | <b>2 -> 4", p.Text("Canvas/ResearchMenu/Fields/Field[0]/Label"));
            Assert.Equal(5, Shown("Canvas/ResearchMenu/Fields"));
            p.Run("click Canvas/ResearchMenu/Close", "wait 0.3");
            Assert.Null(p.Text("Canvas/ResearchMenu/Title"));

            // Three research squares: 3 a second, a level (10) in 3.3 s.
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildResearch",
                "click Canvas/DepotMenu/BuildResearch", "click Canvas/DepotMenu/BuildResearch",
                "click Canvas/HUD/ResearchButton", "click Canvas/ResearchMenu/Fields/Field[0]", "wait 1");
            // Opening the research menu has closed the depot menu.
            Assert.Null(p.Text("Canvas/DepotMenu/Name"));
            Assert.Equal("3.00", p.Text("Canvas/HUD/RPS"));
            // 3 a second for about 1 s is 3 of 10, so 30% or 31% depending on timing.
            Assert.Matches("^3[01]%$", p.Text("Canvas/HUD/Research"));
            Assert.Matches(@"^3\.\d\d / 10\.00$", p.Text("Canvas/ResearchMenu/Fields/Field[0]/Progress"));
            p.Run("wait 2.5");
            // 3.5 s at 3 a second passes 10, so the level is done and the label moves on to 4 ->
            // 6.
            Assert.Equal("Increase DPS Generator Max | <b>4 -> 6", p.Text("Canvas/ResearchMenu/Fields/Field[0]/Label"));
            Assert.Equal(1, Company.dpsLevel);

            // Stopped, it stands still.
            p.Run("click Canvas/ResearchMenu/Fields/Field[0]");
            string progress = p.Text("Canvas/ResearchMenu/Fields/Field[0]/Progress");
            p.Run("wait 1");
            Assert.Equal(progress, p.Text("Canvas/ResearchMenu/Fields/Field[0]/Progress"));
            // With no field on, the HUD shows 0% research.
            Assert.Equal("0%", p.Text("Canvas/HUD/Research"));
        }

        [Fact]
        public void DronesDeliverAlongTheRoadsWithinRangeAndComeHome()
        {
            var p = Play.City();
            float before = Money;
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildDps", "wait 3");
            Assert.Contains("material \"Drone\"", p.Run("screen"));

            // Each drone flies the roads (a grid of 100) to a road end within 150 of Depot #7 at (400, 200).
            var drones = Pool<ComponentPool<DroneComponent>>("dronePool");
            var paths = Pool<ComponentPool<PathComponent>>("pathPool");
            Assert.NotEqual(0, drones.Length);
            foreach (Entity drone in drones.GetEntities())
            {
                Vector3 d = At(drone);
                // Roads lie on multiples of 100 in x or z. Math.Abs covers negative remainders
                // from negative coordinates.
                Assert.True(Math.Abs(d.x % 100) < 0.01 || Math.Abs(d.z % 100) < 0.01, $"drone off the roads at {d}");
                // A drone's path destination is an entity, and its position is read from the same
                // pool.
                Vector3 target = At(paths.GetComponents().Read(paths.GetIndices().Read(drone)).destination);
                Assert.InRange((target - new Vector3(400, 0, 200)).magnitude, 0f, 150f);
            }

            // 2 deliveries a second pay $1 each, less $0.70 upkeep; destroyed, the square sends none, and
            // the drones out come home and are removed.
            p.Run("wait 10");
            // This adds back the $200 square and 13 s (3 + 10) of $0.70 upkeep, leaving only
            // delivery income. That is about 20 at 2 a second, and the range allows for the time
            // drones take before they start delivering.
            float deliveries = Money - before + 200 + 0.7f * 13;
            Assert.InRange(deliveries, 15f, 25f);
            p.Run("rightclick Canvas/DepotMenu/Squares/Square[0]", "wait 10");
            // The prefix without a closing quote matches any material whose name starts with
            // Drone.
            Assert.DoesNotContain("material \"Drone", p.Run("screen"));
            // The pool length is the count of live drones, and it reaches zero once they have come
            // home.
            Assert.Equal(0, drones.Length);
        }

        [Fact]
        public void PauseStandsTheCityStillUntilResumed()
        {
            var p = Play.City();
            p.Run("click Canvas/DepotIcons/DepotIcon[7]", "click Canvas/DepotMenu/BuildDps", "wait 2", "click Canvas/HUD/PauseButton", "wait 0.3");
            Assert.Equal("Paused", p.Text("PauseMenu/Title"));
            Assert.Null(p.Text("Canvas/DepotMenu/Name"));
            float money = Money;
            // Only the part of the dump after the "--- drawn" marker is compared, so a paused
            // frame must draw exactly the same thing.
            string drawn = p.Run("screen").Split("--- drawn")[1];
            p.Run("wait 2");
            Assert.Equal(money, Money);
            Assert.Equal(drawn, p.Run("screen").Split("--- drawn")[1]);

            p.Run("click PauseMenu/ResumeButton", "wait 1");
            Assert.Null(p.Text("PauseMenu/Title"));
            // After resuming, income and upkeep move the money again.
            Assert.NotEqual(money, Money);
        }
    }
}
