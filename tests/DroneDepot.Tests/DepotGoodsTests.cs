// Issue 9, jobs 4-6, played from the main menu: storage and scanning, packing and delivery, conveyors and
// worker needs. Start layout: IncomingZone (2,6); belt ConveyorInput (2,1) → ScanningStation (2,2) →
// ConveyorOutput (2,3) driven by a Driver at (3,2); Shelving (6,7) with its storage zone (5-7, 6-8) and slot
// (6,6); PackageStation (6,2) with its transport slot (6,1) and packaging slot (7,2), packing onto the
// DronePad (6,3). Slots: ConveyorInput (1,1), ScanningStation (1,2). Nodes: InputNode[0] ConveyorInput,
// InputNode[1] PackageStation, OutputNode[0] IncomingZone, OutputNode[1] ConveyorOutput, HybridNode the zone.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace DroneDepot.Tests
{
    public class DepotGoodsTests
    {
        const string Nodes = "Canvas/Logistics/Nodes/";
        const string Hire = "click Canvas/StaffMenu/Hires/Content/HireView/HireButton";
        const string OrderRows = "Canvas/Orders/Panel/Scroll/Content/OrderText(Clone)";
        const string List = "Canvas/BuildMenu/StructureList/Content/";

        // Wired World sends one laptop and one mouse every 25 game seconds; the incoming zone goes by the belt
        // to the scanner and on to the shelves, with workers at the conveyor input, the scanner and the shelf;
        // with packing, the storage zone goes to the package station, with workers on both its slots.
        static Play Goods(bool packing)
        {
            var p = Play.Depot();
            p.Run("click Canvas/PanelButtons/SuppliersButton", "click Canvas/Suppliers/Panel/Scroll/Content/SupplierButton(Clone)[6]",
                "click Canvas/LayersMenu/LogisticsToggle",
                $"drag {Nodes}OutputNode[0] {Nodes}InputNode[0]", $"drag {Nodes}OutputNode[1] {Nodes}HybridNode");
            if (packing)
            {
                p.Run($"drag {Nodes}HybridNode {Nodes}InputNode[1]");
            }
            p.Run("click Canvas/LayersMenu/LogisticsToggle", "click Canvas/ActionsMenu/StaffToggle",
                Hire, "pointer 1 1", "tap", Hire, "pointer 1 2", "tap", Hire, "pointer 6 6", "tap");
            if (packing)
            {
                p.Run(Hire, "pointer 6 1", "tap", Hire, "pointer 7 2", "tap");
            }
            p.Run("click Canvas/PanelButtons/OrdersButton", "click Canvas/TimeMenu/x10");
            return p;
        }

        static List<string> Orders(Play p) =>
            p.Run("screen").Split('\n').Where(l => l.StartsWith(OrderRows)).Select(l => l.Substring(l.IndexOf(": ") + 2).TrimEnd('\r')).ToList();

        // Runs a tenth of a second at a time (a game second at x10) until the output holds the text.
        static string RunUntil(Play p, string text, int maxSeconds)
        {
            string all = "";
            for (int i = 0; i < maxSeconds && !all.Contains(text); i++)
            {
                all += p.Run("wait 0.1");
            }
            return all;
        }

        [Fact]
        public void DeliveriesAreCarriedToTheBeltScannedShelvedAndOrderedAndOrdersLoseRating()
        {
            var p = Goods(false);
            var orders = Orders(p);
            for (int i = 0; i < 60 && orders.Count == 0; i++)
            {
                p.Run("wait 0.1");
                orders = Orders(p);
            }

            // Orders come from scanned stock, at the full rating of 5 when they appear, and lose a point each ten
            // game seconds. The list shows an order's time as of its last redraw: a later order may have redrawn
            // it within the last wait, so it has waited at most that wait and the screen's frame.
            var order = Regex.Match(orders[0], @"^Order#: 0 \| Items: (Blazer VX3000 Laptop|Gaming Mouse) ([0-9a-f]{32}), +# of items: 1 Time: ([0-9.]+) Rating: 5$");
            Assert.True(order.Success, orders[0]);
            Assert.InRange(float.Parse(order.Groups[3].Value, CultureInfo.InvariantCulture), 0f, 1.2f);
            string id = order.Groups[2].Value;
            Assert.True(ProductPool.I.GetScanned(id));
            p.Run("wait 2.5");
            Assert.EndsWith("Rating: 3", Orders(p).Single(row => row.Contains(id)));

            // The products went through the scanner to the shelf, which alone holds them.
            var shelved = Play.Find<Shelving>("Shelving(Clone)").GetObjects().Cast<Product>().ToList();
            Assert.Contains(shelved, product => product.state.id == id);
            Assert.All(shelved, product => Assert.True(product.state.isScanned && product.containers.Count == 1));
        }

        [Fact]
        public void APackageStationPacksAnOrderTheDroneDeliversItAndTheOrderIsFulfilled()
        {
            var p = Goods(true);
            var drone = Play.Find<DeliveryDrone>("Drone(Clone)");
            var pad = Play.Find<DronePad>("DronePad(Clone)");
            var products = ProductPool.I;

            // The packed order's package lands on the pad and the drone flies it out of sight.
            Package package = null;
            for (int i = 0; i < 100 && package == null; i++)
            {
                p.Run("wait 0.1");
                package = drone.GetObjects().OfType<Package>().FirstOrDefault();
            }
            Assert.NotNull(package);
            string id = Assert.Single(package.productIDs);
            var order = OrderPool.I.GetOrderForProduct(id);
            Assert.True(order.packagingReserved);
            Assert.Contains(Orders(p), row => row.Contains(id));
            int type = products.GetIndexFromId(id);
            p.Run("wait 0.3");
            Assert.False(drone.visuals.activeSelf);
            Assert.Null(pad.drone);
            Assert.NotEqual(pad.droneSpot.position, drone.transform.position);

            // Back from the delivery: paid 5D, plus the supplier's fee (5D) and the order's rating; the order
            // is gone, and the unit with it from the stock.
            int money = CompanyController.I.state.money;
            string delivered = RunUntil(p, "[audio] CashRegister", 30);
            Assert.Contains("order fulfilled", delivered);
            Assert.Contains(": +5D", p.Run("screen"));
            Assert.Equal(money + 5 + 5 + (int)order.timeInfo[2], (int)CompanyController.I.state.money);
            Assert.DoesNotContain(order, OrderPool.I.allOrders);
            Assert.DoesNotContain(products.generatedProducts, unit => unit.id == id);
            Assert.Equal(products.generatedProducts.Count(unit => unit.dataIndex == type), (int)products.allProductData[type].depotAmount);
            Assert.DoesNotContain(Orders(p), row => row.Contains(id));
            // The drone flies back (2 game seconds) to the pad, where it waits or takes the next package.
            bool back = false;
            for (int i = 0; i < 30 && !back; i++)
            {
                p.Run("wait 0.01");
                back = drone.visuals.activeSelf && (pad.drone == drone || drone.GetObjects().Any(next => next != package));
            }
            Assert.True(back);
            // Later orders are drawn from the stock left, never from the delivered unit.
            Assert.DoesNotContain("shouldn't happen", p.Run("wait 10"));
        }

        [Fact]
        public void BeltsCarryItemsFromASourceToASinkAPusherPushesAndANeedyWorkerGoesToTheRestroom()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Technology",
                $"click {List}StructureView[5]", "pointer 8 0", "tap", $"click {List}StructureView[6]", "pointer 8 4", "tap",
                "click Canvas/BuildMenu/Categories/Conveyor", $"click {List}StructureView[0]", "pointer 8 1", "press", "pointer 8 2", "pointer 8 3", "release",
                $"click {List}StructureView[5]", "key RotateStructureCW", "pointer 9 1", "tap",
                $"click {List}StructureView[6]", "key RotateStructureCW", "key RotateStructureCW", "pointer 9 3", "tap",
                "click Canvas/BuildMenu/Categories/HumanSupport", $"click {List}StructureView[6]", "key RotateStructureCW", "pointer 4 4", "tap",
                "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 4 1", "tap", "click Canvas/TimeMenu/x10");
            // The driver at (9,1) drives the belt behind it, (8,1)-(8,3): its light shows full speed.
            var driver = Play.Find<Driver>("Driver(Clone)[1]");
            var belt = Play.Find<Conveyor>("Conveyor(Clone)[2]");
            p.Run("wait 0.1");
            Assert.Equal(1f, belt.system.speed);
            // The light shows the driver's own materials, and makes no copies of them frame after frame.
            Assert.Same(driver.materials[0], driver.stressLight.sharedMaterials[1]);
            Assert.Equal("DriverLight", driver.stressLight.sharedMaterials[0].name);

            // The source's first crate rides the belt and the pusher at (9,3) pushes it off onto the floor
            // at (7,3); the next ones ride on to the sink, which takes them away.
            var first = Object.FindObjectOfType<DepotObjectGrabbable>();
            var seen = new List<float>();
            for (int i = 0; i < 20 && first.containers.FirstOrDefault() is Conveyor; i++)
            {
                seen.Add(first.transform.position.z);
                p.Run("wait 0.02");
            }
            Assert.True(seen.Count > 2 && seen.Zip(seen.Skip(1), (a, b) => b > a).All(up => up), string.Join(" ", seen));
            Assert.Equal(new Vector3Int(7, 0, 3), Assert.IsType<Cell>(Assert.Single(first.containers)).coords);
            var next = Object.FindObjectsOfType<DepotObjectGrabbable>().Single(crate => crate != first);
            p.Run("wait 1");
            Assert.True(next == null);
            Assert.Equal(new Vector3(7, 0, 3), first.transform.position);

            // The hired worker, with no job, needs the restroom in time: it walks to the restroom's slot
            // (4,5), goes in for 10 ticks, and comes back out.
            var worker = Play.Find<Worker>("Worker(Clone)");
            var restroom = Play.Find<Restroom>("Restroom(Clone)");
            bool inside = false;
            for (int i = 0; i < 150 && !inside; i++)
            {
                p.Run("wait 0.1");
                inside = worker.transform.position == restroom.transform.position;
            }
            Assert.True(inside);
            Assert.True(worker.isOperating);
            p.Run("wait 1");
            Assert.Equal(new Vector3(4, 0, 5), worker.transform.position);
            Assert.True(worker.isIdle);
            Assert.Empty(worker.watchingTasks);
        }

        // A source feeds a belt turning left, with no driver yet: its first crate waits at the belt's start and
        // the next in the source. Once a driver at (8,2) runs the belt, the next crate comes on only when the
        // first has made room for it (crates are 0.4 long; the turn's chords are a little shorter than its arcs).
        [Fact]
        public void ACurvedBeltTakesTheNextCrateOnlyWhenTheOneAheadHasMadeRoom()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Technology",
                $"click {List}StructureView[5]", "pointer 8 0", "tap", "click Canvas/BuildMenu/Categories/Conveyor",
                $"click {List}StructureView[1]", "pointer 8 1", "tap", "wait 3.5", $"click {List}StructureView[5]", "pointer 8 2", "tap");
            var belt = Play.Find<Conveyor>("ConveyorLeft(Clone)");
            int both = 0;
            for (int i = 0; i < 30; i++)
            {
                p.Run("wait 0");
                var crates = belt.GetObjects();
                if (crates.Length == 2)
                {
                    both++;
                    Assert.InRange((crates[0].transform.position - crates[1].transform.position).magnitude, 0.38f, 1f);
                }
            }
            Assert.True(both > 5);
        }

        // What the goods flow refuses: a product nobody ordered, dropped on the package station, is set aside
        // to the station's left, unpacked; dropped on the drone pad, the drone won't take it and it lands beside.
        [Fact]
        public void AnUnorderedProductIsSetAsideByThePackageStationAndRefusedByTheDrone()
        {
            var p = Play.Depot();
            p.Run("click Canvas/PanelButtons/SuppliersButton", "click Canvas/Suppliers/Panel/Scroll/Content/SupplierButton(Clone)[6]",
                "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 7 2", "tap", "click Canvas/ActionsMenu/StaffToggle",
                "click Canvas/TimeMenu/x10", "wait 0.6", "click Canvas/TimeMenu/Normal");
            var products = Object.FindObjectsOfType<Product>();
            Assert.Equal(2, products.Length);

            p.Run("pointer 2 6", "press", "wait 0.7", "pointer 6 2", "wait 0.3", "release", "wait 0.1");
            var station = Play.Find<PackageStation>("PackageStation(Clone)");
            var setAside = (Product)Assert.Single(station.GetObjects());
            p.Run("wait 5");
            Assert.Null(station.GetObjects());
            Assert.Equal(new Vector3Int(5, 0, 2), setAside.cell.coords);
            Assert.IsType<Cell>(Assert.Single(setAside.containers));
            Assert.Empty(Object.FindObjectsOfType<Package>());
            Assert.False(Play.Find<Worker>("Worker(Clone)").isOperating);

            var drone = Play.Find<DeliveryDrone>("Drone(Clone)");
            p.Run("pointer 2 6", "press", "wait 0.7", "pointer 6 3", "wait 0.3", "release", "wait 1");
            var other = products.Single(product => product != setAside);
            Assert.Empty(drone.GetObjects());
            Assert.Same(drone, Play.Find<DronePad>("DronePad(Clone)").drone);
            Assert.IsType<Cell>(Assert.Single(other.containers));
            Assert.Equal(1, Mathf.Abs(other.cell.coords.x - 6) + Mathf.Abs(other.cell.coords.z - 3));
        }

        // With a belt on the station's left holding a product in its middle, where one set aside from the
        // side would land, the station keeps the unordered product rather than put it onto the other.
        [Fact]
        public void ThePackageStationSetsAsideOntoABeltOnlyWhereTheBeltHasRoom()
        {
            var p = Play.Depot();
            p.Run("click Canvas/PanelButtons/SuppliersButton", "click Canvas/Suppliers/Panel/Scroll/Content/SupplierButton(Clone)[6]",
                "click Canvas/ActionsMenu/BuildToggle", $"click {List}StructureView[0]", "pointer 5 2", "tap",
                "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 7 2", "tap", "click Canvas/ActionsMenu/StaffToggle",
                "click Canvas/TimeMenu/x10", "wait 0.6", "click Canvas/TimeMenu/Normal",
                "pointer 2 6", "press", "wait 0.7", "pointer 5 2", "wait 0.3", "release", "wait 0.1",
                "pointer 2 6", "press", "wait 0.7", "pointer 6 2", "wait 0.3", "release", "wait 5");
            Assert.Single(Play.Find<Conveyor>("Conveyor(Clone)").GetObjects());
            Assert.IsType<Product>(Assert.Single(Play.Find<PackageStation>("PackageStation(Clone)").GetObjects()));
        }
    }
}
