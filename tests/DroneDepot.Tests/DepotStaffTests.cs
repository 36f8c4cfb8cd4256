// Issue 9, jobs 1-3, played from the main menu: hiring and grabbing (staff), logistics connections, and
// suppliers with their deliveries and stock. Start layout: ConveyorInput at (2,1) with its assignable slot at
// (1,1), an IncomingZone at (2,6), shelving at (6,7); nodes: InputNode[0] ConveyorInput, OutputNode[0]
// IncomingZone, HybridNode the shelving's storage zone.
using System.Linq;
using UnityEngine;
using Xunit;

namespace DroneDepot.Tests
{
    public class DepotStaffTests
    {
        const string Hire = "click Canvas/StaffMenu/Hires/Content/HireView/HireButton";
        const string Nodes = "Canvas/Logistics/Nodes/";
        const string WiredWorld = "click Canvas/Suppliers/Panel/Scroll/Content/SupplierButton(Clone)[6]";
        const string Stock = "Canvas/Products/Panel/Scroll/Content/AmountText(Clone)";
        const string List = "Canvas/BuildMenu/StructureList/Content/";

        static Vector3 At(string path) => Play.Find<Transform>(path).position;

        static bool Shown(Play p, string path) => p.Run("tree " + path).StartsWith(path + " ");

        [Fact]
        public void AHireFollowsThePointerIsAssignedToTheSlotTappedAndCanBeMovedAgain()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/StaffToggle");
            Assert.Equal("Walter", p.Text("Canvas/StaffMenu/Hires/Content/HireView/Name"));
            Assert.Equal("25", p.Text("Canvas/StaffMenu/Hires/Content/HireView/HireBonus"));

            p.Run(Hire, "pointer 4 4", "wait 0.3");
            var near = At("Worker(Clone)");
            p.Run("pointer 1 1", "wait 0.3");
            Assert.True((At("Worker(Clone)") - near).magnitude > 1f);
            string screen = p.Run("tap", "wait 0.2", "screen");

            var worker = Play.Find<Worker>("Worker(Clone)");
            Assert.Equal(new Vector3(1, 0, 1), worker.transform.position);
            var input = Play.Find<Transform>("ConveyorInput(Clone)").GetComponent<WorkerSupervisor>();
            Assert.Equal(new[] { input.transportTask }, worker.watchingTasks);
            Assert.Contains("Canvas/StatusBar/Money: 16,775D", screen);
            Assert.Matches(@"TextStamps/Stamp(\[\d+\])?: -25D", screen);

            p.Run("pointer 1 1", "press", "wait 0.7", "pointer 4 5", "wait 0.3", "release", "wait 0.2");
            Assert.Equal(new Vector3(4, 0, 5), worker.transform.position);
            Assert.Equal("16,775D", p.Text("Canvas/StatusBar/Money"));
        }

        [Fact]
        public void CancellingAHireByRightClickOrCancelPlacesNoOneAndChargesNothing()
        {
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 4 4", "wait 0.2");
            Assert.True(Shown(p, "Worker(Clone)"));
            p.Run("tap right", "wait 0.2");
            Assert.False(Shown(p, "Worker(Clone)"));

            p.Run(Hire, "pointer 4 4", "wait 0.2", "key Cancel", "wait 0.2", "tap", "wait 0.2");
            Assert.False(Shown(p, "Worker(Clone)"));
            Assert.Equal("16,800D", p.Text("Canvas/StatusBar/Money"));
            Assert.Matches(@"Monthy Expenses: -0D", p.Text("Canvas/StatusBar/Info"));
        }

        // A worker grabbed while carrying drops the product and takes up no task while held; held long past
        // its need, it neither asks for the restroom nor has its accident until it is put down again.
        [Fact]
        public void AGrabbedWorkerStopsWorkingAndItsNeedsWaitForItsRelease()
        {
            var p = Play.Depot();
            p.Run("click Canvas/PanelButtons/SuppliersButton", WiredWorld, "click Canvas/LayersMenu/LogisticsToggle",
                $"drag {Nodes}OutputNode[0] {Nodes}InputNode[0]", "click Canvas/LayersMenu/LogisticsToggle",
                "click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/HumanSupport", $"click {List}StructureView[6]",
                "key RotateStructureCW", "pointer 4 4", "tap", "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 1 1", "tap",
                "click Canvas/ActionsMenu/StaffToggle", "click Canvas/TimeMenu/x10");
            var worker = Play.Find<Worker>("Worker(Clone)");
            for (int i = 0; i < 100 && !worker.isHoldingObject; i++)
            {
                p.Run("wait 0.05");
            }
            var at = worker.transform.position;
            p.Run("click Canvas/TimeMenu/Pause", $"pointer {at.x} {at.z}", "press", "wait 0.7");
            Assert.True(worker.isGrabbed);
            Assert.False(worker.isResolvingTask || worker.isHoldingObject);

            // 25 seconds at x10 are 750 ticks, more than twice the largest bladder.
            Assert.DoesNotContain("Exception", p.Run("click Canvas/TimeMenu/x10", "wait 25"));
            Assert.False(worker.isResolvingTask);
            Assert.False(Shown(p, "Puddle(Clone)"));
            p.Run("pointer 7 5", "wait 0.2", "release", "wait 0.2");
            Assert.True(Shown(p, "Puddle(Clone)"));
            Assert.Contains(Play.Find<Restroom>("Restroom(Clone)").supervisor.operateTask, worker.watchingTasks);
        }

        // A worker walled into a corner can't reach the restroom, and stays put; the restroom it asked for
        // keeps it queued, so a worker asking later is sent to the other one though it is further.
        [Fact]
        public void AWalledInWorkerStaysQueuedAndTheNextWorkerIsSentToTheOtherRestroom()
        {
            var p = Play.Depot();
            string all = p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/HumanSupport",
                $"click {List}StructureView[6]", "key RotateStructureCW", "pointer 4 4", "tap", "pointer 8 6", "tap",
                "click Canvas/BuildMenu/Categories/Conveyor", $"click {List}StructureView[0]", "pointer 1 0", "tap", "pointer 0 1", "tap",
                "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 0 0", "tap", "click Canvas/TimeMenu/x10");
            var restrooms = Object.FindObjectsOfType<Restroom>();
            var near = restrooms.Single(r => r.cell.coords == new Vector3Int(4, 0, 4)).supervisor.operateTask;
            var far = restrooms.Single(r => r.cell.coords == new Vector3Int(8, 0, 6)).supervisor.operateTask;
            var walledIn = Play.Find<Worker>("Worker(Clone)");
            for (int i = 0; i < 150 && walledIn.watchingTasks.Count == 0; i++)
            {
                all += p.Run("wait 0.1");
            }
            Assert.Equal(new[] { near }, walledIn.watchingTasks);

            all += p.Run(Hire, "pointer 4 6", "tap");
            var next = Object.FindObjectsOfType<Worker>().Single(w => w != walledIn);
            for (int i = 0; i < 150 && next.watchingTasks.Count == 0; i++)
            {
                all += p.Run("wait 0.1");
            }
            Assert.Equal(new[] { far }, next.watchingTasks);
            Assert.Equal(Vector3.zero, walledIn.transform.position);
            Assert.DoesNotContain("Exception", all);
        }

        // A new shelving at (8,3) makes a second storage zone, fed by the scanner's belt with no one to carry:
        // the item at the belt's end waits for a worker. A shelving at (8,5) merges that zone into the first,
        // and its request with it; once the item is taken away by hand, a worker put on the shelf has nothing
        // left to carry.
        [Fact]
        public void ARequestMovedByAZoneMergeIsDroppedWhenItsItemIsTakenAway()
        {
            var p = Play.Depot();
            var state = Play.Find<DepotController>("Depot").state;
            p.Run("click Canvas/PanelButtons/SuppliersButton", WiredWorld, "click Canvas/ActionsMenu/BuildToggle",
                "click Canvas/BuildMenu/Categories/Storage", $"click {List}StructureView[6]", "pointer 8 3", "tap", "key Cancel",
                "click Canvas/LayersMenu/LogisticsToggle", $"drag {Nodes}OutputNode[0] {Nodes}InputNode[0]",
                $"drag {Nodes}OutputNode[1] {Nodes}HybridNode[1]", "click Canvas/LayersMenu/LogisticsToggle",
                "click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 1 1", "tap", Hire, "pointer 1 2", "tap",
                "click Canvas/ActionsMenu/StaffToggle", "click Canvas/TimeMenu/x10");
            var first = state.zones[0].node.supervisor.transportTask;
            var second = state.zones[1].node.supervisor.transportTask;
            for (int i = 0; i < 200 && second.workerRequests.Count == 0; i++)
            {
                p.Run("wait 0.1");
            }
            var request = Assert.Single(second.workerRequests);

            p.Run("click Canvas/TimeMenu/Pause", "click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Storage",
                $"click {List}StructureView[6]", "pointer 8 5", "tap", "key Cancel", "click Canvas/ActionsMenu/BuildToggle");
            Assert.Single(state.zones);
            Assert.Equal(new[] { request }, first.workerRequests);
            var item = Play.Find<ConveyorOutput>("ConveyorOutput(Clone)").GetObjects().Single().transform.position;
            p.Run($"pointer {item.x} {item.z}", "press", "wait 0.7", "pointer 4 5", "wait 0.3", "release", "click Canvas/TimeMenu/Normal", "wait 0.6");
            Assert.DoesNotContain(request, first.workerRequests);
            Assert.DoesNotContain("Exception", p.Run("click Canvas/ActionsMenu/StaffToggle", Hire, "pointer 6 6", "tap", "wait 1"));
        }

        [Fact]
        public void DraggingFromAProducerToAReceiverConnectsThemAndARightClickDeletes()
        {
            var p = Play.Depot();
            string tree = p.Run("click Canvas/LayersMenu/LogisticsToggle", "tree Canvas/Logistics/Nodes");
            Assert.Equal(2, tree.Split('\n').Count(l => l.Contains("InputNode")));
            Assert.Equal(2, tree.Split('\n').Count(l => l.Contains("OutputNode")));
            Assert.Contains("HybridNode", tree);

            p.Run($"drag {Nodes}OutputNode[0] {Nodes}HybridNode", "wait 0.1");
            var state = Play.Find<DepotController>("Depot").state;
            var connection = Assert.Single(state.connections);
            Assert.Same(Play.Find<IncomingZone>("IncomingZone(Clone)").node, connection.output);
            Assert.True(connection.input.isHybrid);
            Assert.Matches(@"Connections \[.*UILinesRenderer\([1-9]\d* verts\)", p.Run("tree Canvas/Logistics/Connections"));
            Assert.Contains("Preview [UILinesRenderer(0 verts)]", p.Run("tree Canvas/Logistics/Preview"));

            p.Run($"rightclick {Nodes}HybridNode", "wait 0.1");
            Assert.Empty(state.connections);
            Assert.Contains("UILinesRenderer(0 verts)", p.Run("tree Canvas/Logistics/Connections"));
        }

        // A drag from a receiver makes it the input; same types, a repeat (either way round) and a drop on
        // the start node connect nothing.
        [Fact]
        public void LogisticsRefusesSameTypeAndRepeatedConnections()
        {
            var p = Play.Depot();
            p.Run("click Canvas/LayersMenu/LogisticsToggle",
                $"drag {Nodes}InputNode[0] {Nodes}OutputNode[0]",
                $"drag {Nodes}OutputNode[0] {Nodes}InputNode[0]",
                $"drag {Nodes}InputNode[0] {Nodes}InputNode[1]",
                $"drag {Nodes}OutputNode[0] {Nodes}OutputNode[1]",
                $"drag {Nodes}OutputNode[1] {Nodes}OutputNode[1]", "wait 0.1");
            var connection = Assert.Single(Play.Find<DepotController>("Depot").state.connections);
            Assert.Same(Play.Find<ConveyorInput>("ConveyorInput(Clone)").node, connection.input);
            Assert.Same(Play.Find<IncomingZone>("IncomingZone(Clone)").node, connection.output);
        }

        [Fact]
        public void AnAddedSupplierPaysItsBonusAndItsProductsArriveAndShowInStock()
        {
            var p = Play.Depot();
            string screen = p.Run("click Canvas/PanelButtons/SuppliersButton", "screen");
            Assert.Equal(7, screen.Split('\n').Count(l => l.Contains("/SupplierButton(Clone)") && l.Contains(": Add ")));
            Assert.Contains("SupplierText(Clone)[6]: Name: Wired World Fee: 5 Bonus: 1000 Daily Products: 2", screen);

            screen = p.Run(WiredWorld, "screen");
            Assert.Contains("SupplierButton(Clone)[6]/Label: Added", screen);
            Assert.Contains("Canvas/StatusBar/Money: 17,800D", screen);

            // Wired World sends one Blazer VX3000 Laptop (row 2) and one Gaming Mouse (row 9) a delivery.
            p.Run("click Canvas/PanelButtons/ProductsButton");
            Assert.Equal("Blazer VX3000 Laptop ", p.Text("Canvas/Products/Panel/Scroll/Content/ProductText(Clone)[4]"));
            Assert.Equal("0", p.Text(Stock + "[4]"));
            p.Run("wait 5");
            Assert.Equal("1", p.Text(Stock + "[4]"));
            Assert.Equal("1", p.Text(Stock + "[18]"));
            Assert.Equal(new Vector3(2, 0, 6), At("Product(Clone)[0]"));
            Assert.Equal(new Vector3(2, 0.4f, 6), At("Product(Clone)[1]"));
        }

        // The bonus is paid once; deliveries stop, and the stock with them, while the incoming zone is full
        // (5 items), and a product grabbed from it lands where it is dropped, or on the nearest free cell.
        [Fact]
        public void SuppliersPayOnceFillTheIncomingZoneOnlyAndItsProductsCanBeMoved()
        {
            var p = Play.Depot();
            p.Run("click Canvas/PanelButtons/SuppliersButton", WiredWorld, WiredWorld);
            Assert.Equal("17,800D", p.Text("Canvas/StatusBar/Money"));

            p.Run("click Canvas/TimeMenu/x10", "wait 9", "click Canvas/TimeMenu/Normal", "click Canvas/PanelButtons/ProductsButton");
            int stock = int.Parse(p.Text(Stock + "[4]")) + int.Parse(p.Text(Stock + "[18]"));
            Assert.Equal(5, stock);
            Assert.True(Shown(p, "Product(Clone)[4]"));
            Assert.False(Shown(p, "Product(Clone)[5]"));

            p.Run("pointer 2 6", "press", "wait 0.7", "pointer 4 5", "wait 0.3", "release", "wait 1.5");
            Assert.Single(Object.FindObjectsOfType<Product>(), x => x.transform.position == new Vector3(4, 0, 5));
            // Dropped back on the incoming zone, which takes nothing back: a free cell beside it takes it.
            p.Run("pointer 2 6", "press", "wait 0.7", "pointer 2 6", "wait 0.3", "release", "wait 1.5");
            Assert.Single(Object.FindObjectsOfType<Product>(), x => x.containers.Count == 1 && x.containers[0] is Cell &&
                Mathf.Abs(x.cell.coords.x - 2) + Mathf.Abs(x.cell.coords.z - 6) == 1 && x.transform.position == x.cell.floor.transform.position);
            Assert.Equal(5, int.Parse(p.Text(Stock + "[4]")) + int.Parse(p.Text(Stock + "[18]")));
        }
    }
}
