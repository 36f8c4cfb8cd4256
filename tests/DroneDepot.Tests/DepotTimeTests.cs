// The depot's clock, its monthly bills and the money alerts, played from the main menu. A tick is an hour of
// game time; at x10 a tick comes every second frame, so a month (720 ticks) passes in 24 seconds.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace DroneDepot.Tests
{
    public class DepotTimeTests
    {
        const string Hire = "click Canvas/StaffMenu/Hires/Content/HireView/HireButton";
        const string Confirm = "click Canvas/Alert/ConfirmButton";

        // Hours since the start, from the status bar's "h:mm Month Nth, Y BR" (January only).
        static int Hours(Play p)
        {
            var m = Regex.Match(p.Text("Canvas/StatusBar/Time"), @"^(\d+):00 January (\d+)");
            Assert.True(m.Success);
            return (int.Parse(m.Groups[2].Value) - 1) * 24 + int.Parse(m.Groups[1].Value);
        }

        static void AssertOn(Play p, string toggle)
        {
            Assert.Contains($"  {toggle} [Image, ToggleButton(on)]", p.Run("tree Canvas/TimeMenu"));
        }

        [Fact]
        public void TheTimeTogglesAndThePauseKeySetTheGameSpeed()
        {
            var p = Play.Depot();
            AssertOn(p, "Normal");

            p.Run("click Canvas/TimeMenu/Pause");
            AssertOn(p, "Pause");
            Assert.Equal(0f, Time.timeScale);
            int start = Hours(p);
            p.Run("wait 1");
            Assert.Equal(start, Hours(p));

            p.Run("key Pause", "wait 1");
            AssertOn(p, "Normal");
            Assert.Equal(1f, Time.timeScale);
            Assert.InRange(Hours(p) - start, 3, 5);

            p.Run("key Pause");
            AssertOn(p, "Pause");
            Assert.Equal(0f, Time.timeScale);

            p.Run("click Canvas/TimeMenu/x5");
            AssertOn(p, "x5");
            Assert.Equal(5f, Time.timeScale);
            int before = Hours(p);
            p.Run("click Canvas/TimeMenu/x10", "wait 1");
            AssertOn(p, "x10");
            Assert.Equal(10f, Time.timeScale);
            Assert.InRange(Hours(p) - before, 29, 32);

            p.Run("click Canvas/TimeMenu/Normal");
            AssertOn(p, "Normal");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void EachMonthTheWagesAndThePowerUsedArePaid()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/StaffToggle", "wait 0.5", Hire, "pointer 4 4", "tap");
            Assert.Equal("16,775D", p.Text("Canvas/StatusBar/Money"));

            string month = p.Run("click Canvas/TimeMenu/x10", "wait 25");
            Assert.Contains("Monthly Expense: Wages (-500D)", month);
            // Five units a tick for the start layout, over the month's first 719 ticks.
            Assert.Contains("Monthly Expense: Depot Power (-3595D / 3595wH)", month);
            Assert.Contains("February", p.Text("Canvas/StatusBar/Time"));
            Assert.Equal("12,680D", p.Text("Canvas/StatusBar/Money"));
        }

        // 13 hires (325D in bonuses, 6,500D a month in wages), then the seven suppliers' 3,300D of bonuses
        // make 19,775D, over the high mark; January's bills leave 9,680D, under the low mark; February's -420D.
        [Fact]
        public void MoneyAlertsPauseTheGameUntilThePlayerConfirms()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/StaffToggle", "wait 0.5");
            for (int i = 0; i < 13; i++)
            {
                p.Run(Hire, "pointer 4 4", "tap");
            }
            p.Run("click Canvas/ActionsMenu/StaffToggle", "click Canvas/PanelButtons/SuppliersButton");
            for (int i = 0; i < 7; i++)
            {
                p.Run($"click Canvas/Suppliers/Panel/Scroll/Content/SupplierButton(Clone)[{i}]");
            }
            AssertAlert(p, "19,775D", "Profits are high");

            p.Run("click Canvas/TimeMenu/x10", "wait 25");
            AssertAlert(p, "9,680D", "A wise man judges people by results");

            p.Run("click Canvas/TimeMenu/x10", "wait 25");
            AssertAlert(p, "-420D", "As a company executive you have one job");
        }

        // The alert shows over a paused game, which stays paused until the player confirms and then runs at
        // normal speed.
        static void AssertAlert(Play p, string money, string body)
        {
            Assert.Equal("From the Desk of Milton Freedom", p.Text("Canvas/Alert/Header"));
            Assert.StartsWith(body, p.Text("Canvas/Alert/Body"));
            Assert.Equal(money, p.Text("Canvas/StatusBar/Money"));
            AssertOn(p, "Pause");
            string time = p.Text("Canvas/StatusBar/Time");
            p.Run("wait 0.5");
            Assert.Equal(time, p.Text("Canvas/StatusBar/Time"));

            p.Run(Confirm, "wait 0.5");
            Assert.Null(p.Text("Canvas/Alert/Header"));
            AssertOn(p, "Normal");
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual(time, p.Text("Canvas/StatusBar/Time"));
        }
    }
}
