// The depot's building jobs, played from the main menu: entering the depot, building from the build menu,
// rotating, cancelling, deleting, storage zones, hover outlines, and saving and loading the layout.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace DroneDepot.Tests
{
    /// <summary>
    /// Each test starts from a fresh depot built by Play.Depot and checks what the game printed.
    /// Run takes input commands and returns their output: "tree" dumps objects as name, components
    /// and grid position, "screen" lists "path: text" lines, and played sounds appear as "[audio]"
    /// lines. Text reads one label and returns null when that label is absent.
    /// </summary>
    public class DepotBuildingTests
    {
        /// <summary>
        /// The status bar money label, which shows amounts like "16,800D" with comma grouping and a
        /// trailing D.
        /// </summary>
        const string Money = "Canvas/StatusBar/Money";
        /// <summary>
        /// Ends in a slash so that "StructureView[n]" can be appended to reach a listed structure's
        /// view and its Name and Cost labels.
        /// </summary>
        const string List = "Canvas/BuildMenu/StructureList/Content/";

        /// <summary>
        /// Escaping is needed because parts like "[DepotFloor]" would otherwise be read as a regex
        /// character class and match single letters. The result counts non-overlapping literal
        /// occurrences.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        // The build menu open on the Storage category, with the Shelving picked.
        static Play PickShelving()
        {
            // Nothing has been spent at this point, so callers can expect the start money of
            // 16,800D until they build.
            var p = Play.Depot();
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Storage",
                "click " + List + "StructureView[6]");
            return p;
        }

        [Fact]
        public void EnteringTheDepotShowsTheGridTheStartLayoutAndTheStatusBar()
        {
            var p = Play.Depot();
            string grid = p.Run("tree Depot/Grid");
            // Counting "[DepotFloor]" in the Grid subtree gives one per floor cell, so the grid
            // holds 100 cells.
            Assert.Equal(100, Count(grid, "[DepotFloor]"));
            // At x 4, row 8 is indoor tile and row 9 is outside; later tests use (4, 9) as a free
            // outdoor cell.
            Assert.Equal(FloorType.tile, Play.Find<DepotFloor>("Depot/Grid/Floor_4_8").floorType);
            Assert.Equal(FloorType.outside, Play.Find<DepotFloor>("Depot/Grid/Floor_4_9").floorType);

            string world = p.Run("tree");
            // Each entry must match a whole tree line: the component list in order and the grid
            // position. "Outline(disabled)" means the structure is not hovered. Only some
            // structures carry a WorkerSupervisor.
            foreach (string placed in new[] { "IncomingZone(Clone) [Outline(disabled), IncomingZone, BoxCollider, WorkerSupervisor] (2, 0, 6)",
                "ConveyorInput(Clone) [Outline(disabled), ConveyorInput, BoxCollider, WorkerSupervisor] (2, 0, 1)",
                "ScanningStation(Clone) [Outline(disabled), ScanningStation, BoxCollider, WorkerSupervisor] (2, 0, 2)",
                "ConveyorOutput(Clone) [Outline(disabled), ConveyorOutput, BoxCollider, WorkerSupervisor] (2, 0, 3)",
                "Driver(Clone) [Outline(disabled), Driver, BoxCollider] (3, 0, 2)",
                "Shelving(Clone) [Outline(disabled), Shelving, BoxCollider] (6, 0, 7)",
                "PackageStation(Clone) [Outline(disabled), PackageStation, BoxCollider, WorkerSupervisor] (6, 0, 2)",
                "DronePad(Clone) [Outline(disabled), DronePad, BoxCollider, BezierCurve] (6, 0, 3)" })
            {
                Assert.Contains(placed, world);
            }

            // 20,000D less the start layout's 3,200D; a tick is a game hour, four a second.
            Assert.Equal("16,800D", p.Text(Money));
            Assert.Equal("0%", p.Text("Canvas/StatusBar/Market"));
            // The time label reads like "8:00 January 1st, 10BR", and the pattern pins both the
            // on-the-hour format and the start date.
            string before = p.Text("Canvas/StatusBar/Time");
            Assert.Matches(@"^\d+:00 January 1st, 10BR$", before);
            p.Run("wait 1");
            // Takes the digits before the colon, so "8:00 ..." gives 8; after one second of
            // waiting, four ticks make it 12.
            int Hour(string time) => int.Parse(time.Substring(0, time.IndexOf(':')));
            Assert.Equal(Hour(before) + 4, Hour(p.Text("Canvas/StatusBar/Time")));
        }

        [Fact]
        public void TheBuildMenuListsCategoriesAndBuildsWhereThePointerTapsOrDrags()
        {
            var p = Play.Depot();
            // Opening the build menu lists the Conveyor category's structures, so StructureView[0]
            // is the conveyor.
            string menu = p.Run("click Canvas/ActionsMenu/BuildToggle", "screen");
            foreach (string category in new[] { "Conveyor", "Stations", "Storage", "HumanSupport", "Technology", "Other" })
            {
                Assert.Contains($"Canvas/BuildMenu/Categories/{category}/Label: {category}", menu);
            }
            Assert.Contains(List + "StructureView[0]/Name: Conveyor", menu);
            Assert.Contains(List + "StructureView[0]/Cost: 50", menu);
            string storage = p.Run("click Canvas/BuildMenu/Categories/Storage", "screen");
            Assert.Contains(List + "StructureView[6]/Name: Shelving", storage);
            Assert.Contains(List + "StructureView[6]/Cost: 300", storage);
            // Switching category replaces the list instead of adding to it.
            Assert.DoesNotContain("Name: Conveyor", storage);

            // The preview follows the pointer; a tap builds there.
            string preview = p.Run("click " + List + "StructureView[6]", "pointer 3 4", "tree Depot/GridCursor");
            Assert.Contains("Depot/GridCursor [] (3, 0, 4)", preview);
            // The preview's Outline is enabled, unlike placed structures.
            Assert.Contains("Shelving(Clone) [Outline, Shelving, BoxCollider] (3, 0, 4)", preview);
            Assert.Contains("[audio] PlaceStructure", p.Run("tap"));
            // 16,800D less the shelving's 300 is 16,500D.
            Assert.Equal("16,500D", p.Text(Money));
            Assert.Contains("TextStamps/Stamp[8]: -300D", p.Run("screen"));
            // Build mode stays on after a tap. Moving the pointer away unhovers the new shelving,
            // whose "[1]" suffix tells it apart from the start layout's shelving at (6, 0, 7).
            Assert.Contains("Shelving(Clone)[1] [Outline(disabled), Shelving, BoxCollider] (3, 0, 4)", p.Run("pointer 3 6", "tree"));

            // Dragging a conveyor over three free cells builds three.
            p.Run("click Canvas/BuildMenu/Categories/Conveyor", "click " + List + "StructureView[0]");
            // Between press and release, each cell the pointer enters gets a conveyor: three cells
            // at 50 each take 16,500D down to 16,350D.
            string drag = p.Run("pointer 5 5", "press", "pointer 6 5", "pointer 7 5", "release");
            Assert.Equal(3, Count(drag, "[audio] PlaceStructure"));
            Assert.Equal("16,350D", p.Text(Money));
            // Moving the pointer to (4, 8) clears hover outlines so every conveyor shows
            // Outline(disabled).
            string world = p.Run("pointer 4 8", "tree");
            foreach (int x in new[] { 5, 6, 7 })
            {
                Assert.Contains($"[Outline(disabled), Conveyor, BoxCollider] ({x}, 0, 5)", world);
            }
        }

        [Fact]
        public void BuildingIsRefusedOnAnOccupiedCellOutsideTheGridOnTheWrongFloorOrWithTooLittleMoney()
        {
            var p = PickShelving();
            // (2, 2) holds the scanning station, (4, 9) is outdoor floor and (20, 4) lies off the
            // grid.
            string occupied = p.Run("pointer 2 2", "tap");
            string outside = p.Run("pointer 4 9", "tap");
            string offGrid = p.Run("pointer 20 4", "tap");
            Assert.Contains("[audio] InvalidPlacement", occupied);
            Assert.Contains("[audio] InvalidPlacement", outside);
            // Off the grid nothing happens at all: no sound and no message.
            Assert.DoesNotContain("[audio]", offGrid);
            string screen = p.Run("screen");
            Assert.Contains(": Can't fit here!", screen);
            Assert.Contains(": Can't be outside!", screen);
            // Money is unchanged, since refused builds are not charged.
            Assert.Equal("16,800D", p.Text(Money));

            // A drone pad goes only outside.
            p.Run("click Canvas/BuildMenu/Categories/Stations");
            // In the Stations category the drone pad's view is StructureView[6].
            Assert.Contains(List + "StructureView[6]/Name: Drone Pad", p.Run("screen"));
            p.Run("click " + List + "StructureView[6]", "pointer 4 7", "tap");
            // (4, 7) is indoor floor, which the pad refuses.
            Assert.Contains("Can't be inside!", p.Run("screen"));

            // Money is set straight on the company state to 700, below the pad's price. (4, 9) is
            // outdoor and still free, so only the money check can fail there.
            Play.Find<CompanyController>("Company").state.money.SetAmount(700);
            Assert.Contains("[audio] InvalidPlacement", p.Run("pointer 4 9", "tap"));
            Assert.Contains("Can't afford!", p.Run("screen"));
            Assert.Equal("700D", p.Text(Money));
            // The start layout's pad is "DronePad(Clone)", so a "[1]" suffix would mean a second
            // pad got built.
            Assert.DoesNotContain("DronePad(Clone)[1]", p.Run("tree"));
        }

        [Fact]
        public void RotateTurnsThePreviewAndAPlacedStructure()
        {
            var p = PickShelving();
            // The shelving's worker slot is the cell behind it, then the one to its left.
            Assert.Contains("Slot [Animator, WorkerSlot] (3, 0, 3)", p.Run("pointer 3 4", "tree Depot/GridCursor"));
            Assert.Contains("[audio] Rotate", p.Run("key RotateStructureCW"));
            // After one clockwise turn the slot moves one cell back in x, to (2, 0, 4).
            Assert.Contains("Slot [Animator, WorkerSlot] (2, 0, 4)", p.Run("tree Depot/GridCursor"));
            // The tap places the shelving with the preview's turn. Cancel leaves build mode, so
            // the next rotate key turns the hovered placed shelving instead of a preview.
            p.Run("tap", "key Cancel");
            var placed = Play.Find<Shelving>("Shelving(Clone)[1]");
            Assert.Equal(1, placed.rotation);

            string turned = p.Run("key RotateStructureCW", "tree Shelving(Clone)[1]");
            Assert.Equal(2, placed.rotation);
            // A second turn puts the slot one cell forward in z, at (3, 0, 5).
            Assert.Contains("Slot [Animator, WorkerSlot] (3, 0, 5)", turned);
            // The grid cell at the new slot position refers to the very same slot object, so
            // turning moves the slot in the grid as well as on screen.
            Assert.Same(placed.slot, Play.Find<DepotController>("Depot").state.grid.GetCell(new Vector3Int(3, 0, 5)).slot);
        }

        [Fact]
        public void CancelRightClickClosingOrSwitchingCategoryDropsThePreview()
        {
            var p = PickShelving();
            // Moves the pointer to the free cell (4, 5) and dumps the cursor, where any preview
            // would appear.
            string Preview() => p.Run("pointer 4 5", "tree Depot/GridCursor");
            Assert.Contains("Shelving(Clone)", Preview());
            p.Run("key Cancel");
            Assert.DoesNotContain("Shelving(Clone)", Preview());

            p.Run("click " + List + "StructureView[6]");
            Assert.Contains("Shelving(Clone)", Preview());
            // A right tap on the empty cell (4, 5) only drops the preview; it neither deletes nor
            // charges anything.
            p.Run("tap right");
            Assert.DoesNotContain("Shelving(Clone)", Preview());
            Assert.Equal("16,800D", p.Text(Money));

            // Picking Shelving and then switching to Conveyor also drops the shelving preview.
            p.Run("click " + List + "StructureView[6]", "click Canvas/BuildMenu/Categories/Conveyor");
            Assert.DoesNotContain("Shelving(Clone)", Preview());

            p.Run("click " + List + "StructureView[0]");
            Assert.Contains("Conveyor(Clone)", Preview());
            // The toggle closes the build menu. After the wait, the preview is gone and the list's
            // name label no longer exists, so Text returns null.
            p.Run("click Canvas/ActionsMenu/BuildToggle", "wait 0.5");
            Assert.DoesNotContain("Conveyor(Clone)", Preview());
            Assert.Null(p.Text(List + "StructureView[0]/Name"));
        }

        [Fact]
        public void RightClickDeletesAStructureWithARefundButLeavesAStaticOne()
        {
            var p = Play.Depot();
            // (2, 1) holds the conveyor input; deleting it refunds 100, giving 16,900D.
            Assert.Contains("[audio] Delete", p.Run("pointer 2 1", "tap right"));
            Assert.Equal("16,900D", p.Text(Money));
            Assert.Contains("TextStamps/Stamp[8]: +100D", p.Run("screen"));
            Assert.Contains("no object at ConveyorInput(Clone)", p.Run("tree ConveyorInput(Clone)"));
            // The grid cell is cleared as well, so the cell can be built on again.
            Assert.Null(Play.Find<DepotController>("Depot").state.grid.GetCell(new Vector3Int(2, 0, 1)).structure);

            // The incoming zone is static.
            Assert.DoesNotContain("[audio]", p.Run("pointer 2 6", "tap right"));
            Assert.Equal("16,900D", p.Text(Money));
            Assert.Contains("IncomingZone(Clone) [", p.Run("tree IncomingZone(Clone)"));
        }

        [Fact]
        public void DeletingAConnectedStructureTakesItsConnectionsAway()
        {
            var p = Play.Depot();
            // With the Logistics layer shown, dragging the first output node onto the first input
            // node makes one connection; the layer is then hidden again.
            p.Run("click Canvas/LayersMenu/LogisticsToggle", "drag Canvas/Logistics/Nodes/OutputNode[0] Canvas/Logistics/Nodes/InputNode[0]",
                "click Canvas/LayersMenu/LogisticsToggle");
            Assert.Single(Play.Find<DepotController>("Depot").state.connections);
            // Deletes the conveyor input at (2, 1), one end of that connection.
            p.Run("pointer 2 1", "tap right");
            Assert.Empty(Play.Find<DepotController>("Depot").state.connections);
            // Reopening the layer redraws the connections; "0 verts" means no line is drawn for
            // the removed connection.
            string shown = p.Run("click Canvas/LayersMenu/LogisticsToggle", "wait 0.1", "tree Canvas/Logistics/Connections");
            Assert.DoesNotContain("Exception", shown);
            Assert.Contains("UILinesRenderer(0 verts)", shown);
        }

        [Fact]
        public void DeletingTheDronePadTakesItsDroneAway()
        {
            var p = Play.Depot();
            string deleted = p.Run("pointer 6 3", "tap right", "wait 0.1");
            Assert.Contains("[audio] Delete", deleted);
            Assert.DoesNotContain("Exception", deleted);
            // The refund is 800, since 16,800D grows to 17,600D.
            Assert.Equal("17,600D", p.Text(Money));
            // The pad's drone goes with it.
            Assert.Contains("no object at Drone(Clone)", p.Run("tree Drone(Clone)"));
            Assert.Contains("no object at DronePad(Clone)", p.Run("tree DronePad(Clone)"));
        }

        [Fact]
        public void AShelvingMakesAStorageZoneAroundItAndTouchingZonesMerge()
        {
            var p = PickShelving();
            var state = Play.Find<DepotController>("Depot").state;
            // The new shelving at (8, 3) gets its own zone beside the start shelving's, making
            // two.
            p.Run("pointer 8 3", "tap");
            string two = p.Run("tree Depot/Zones");
            Assert.Equal(2, Count(two, "[DepotZoneController"));
            // The shelving's own cell is one of its zone cells.
            Assert.Contains("ZoneCell[8] [DepotZoneCellView] (8, 0, 3)", two);
            Assert.Equal(2, state.zones.Count);

            // The next shelving's zone touches both: they become one.
            p.Run("pointer 8 5", "tap");
            string one = p.Run("tree Depot/Zones");
            Assert.Equal(1, Count(one, "[DepotZoneController"));
            Assert.Equal(23, Count(one, "[DepotZoneCellView]"));
            Assert.Single(state.zones);
            // The merged zone's cell coordinates match the 23 cell views drawn.
            Assert.Equal(23, state.zones[0].cellCoords.Count());
        }

        // An item source at (8, 5) puts a crate on the floor at (8, 6).
        static Play WithALooseCrate()
        {
            var p = Play.Depot();
            // Technology's StructureView[5] is the item source. Cancel leaves build mode, and the
            // wait gives the source time to put its crate down.
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Technology",
                "click " + List + "StructureView[5]", "pointer 8 5", "tap", "key Cancel", "wait 2.5");
            return p;
        }

        [Fact]
        public void PointingAtAStructureOrAnObjectOutlinesIt()
        {
            var p = WithALooseCrate();
            // Pointing at (8, 6) enables the crate's outline.
            Assert.Contains("Crate(Clone) [Outline, DepotObjectGrabbable", p.Run("pointer 8 6", "tree Crate(Clone)"));
            Assert.Contains("ScanningStation(Clone) [Outline, ScanningStation", p.Run("pointer 2 2", "tree ScanningStation(Clone)"));
            // Once the pointer moves to the scanning station at (2, 2), the crate's outline is
            // disabled again.
            Assert.Contains("Crate(Clone) [Outline(disabled), DepotObjectGrabbable", p.Run("tree Crate(Clone)"));
            // The empty cell (4, 5) leaves nothing outlined.
            Assert.Contains("ScanningStation(Clone) [Outline(disabled), ScanningStation", p.Run("pointer 4 5", "tree ScanningStation(Clone)"));
        }

        [Fact]
        public void AShelvingBuiltOverALooseCrateShelvesIt()
        {
            var p = WithALooseCrate();
            // Turned once, the shelving's slot is beside it rather than on the item source.
            string built = p.Run("click Canvas/BuildMenu/Categories/Storage", "click " + List + "StructureView[6]",
                "pointer 8 6", "key RotateStructureCW", "tap", "key Cancel");
            Assert.DoesNotContain("Exception", built);
            Assert.Contains("[audio] PlaceStructure", built);
            // Two builds of 300 each, the item source and the shelving, take 16,800D to 16,200D.
            Assert.Equal("16,200D", p.Text(Money));
            var shelving = Play.Find<Shelving>("Shelving(Clone)[1]");
            var crate = Play.Find<DepotObjectGrabbable>("Crate(Clone)");
            Assert.Contains(crate, shelving.GetObjects());
            // The crate is now held by the shelving and shares its cell.
            Assert.Same(shelving.cell, crate.cell);
            // The crate is lifted onto the shelf; its height is compared to two decimal places.
            Assert.Equal(0.3f, crate.transform.position.y, 2);
        }

        [Fact]
        public void SaveKeysWriteTheLayoutAndWorkersAndLoadKeysBuildThemBack()
        {
            var p = Play.Depot();
            // The conveyor goes to (4, 5). A hired worker is then placed at (7, 2).
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click " + List + "StructureView[0]", "pointer 4 5", "tap", "key Cancel",
                "click Canvas/ActionsMenu/StaffToggle", "click Canvas/StaffMenu/Hires/Content/HireView/HireButton", "pointer 7 2", "tap");
            Assert.Contains("Saving...", p.Run("key Save1"));
            p.Run("key Save2");
            string data = Path.Combine(Application.streamingAssetsPath, "SaveData");
            foreach (string n in new[] { "1", "2" })
            {
                // Carriage returns are stripped and trailing newlines trimmed to one, so line
                // endings don't matter. The layout holds only the built conveyor, as name, x, z
                // and turn; the start layout is not written.
                Assert.Equal("Conveyor\n4\n5\n0\n", File.ReadAllText(Path.Combine(data, $"layout{n}.txt")).Replace("\r", "").TrimEnd('\n') + "\n");
                // The worker file holds the worker's x and z.
                Assert.Equal("7\n2\n", File.ReadAllText(Path.Combine(data, $"workers{n}.txt")).Replace("\r", "").TrimEnd('\n') + "\n");
            }

            p.Run("click Canvas/ActionsMenu/BuildToggle", "pointer 4 5", "tap right");
            Assert.Contains("no object at Conveyor(Clone)", p.Run("tree Conveyor(Clone)"));
            // Money after the conveyor's refund, the base for checking what the load charges.
            string money = p.Text(Money);

            // The pointer moves to (4, 8) so the rebuilt conveyor is not hovered and shows
            // Outline(disabled).
            p.Run("pointer 4 8", "key Load1", "wait 0.2");
            Assert.Contains("Conveyor(Clone) [Outline(disabled), Conveyor, BoxCollider] (4, 0, 5)", p.Run("tree Conveyor(Clone)"));
            // Strips the D and commas to compare numbers: loading charges the conveyor's 50 again.
            Assert.Equal(int.Parse(money.TrimEnd('D').Replace(",", "")) - 50, int.Parse(p.Text(Money).TrimEnd('D').Replace(",", "")));
            // The loaded worker comes in addition to the hired one, hence the "[1]" suffix.
            var worker = Play.Find<Worker>("Worker(Clone)[1]");
            Assert.Equal(new Vector3Int(7, 0, 2), worker.cell.coords);
            Assert.Equal("(Monthly Profits: ~0D | Monthy Expenses: -1000D)", p.Text("Canvas/StatusBar/Info"));

            // After deleting the conveyor again, slot 2 restores it at the same place and adds a
            // third worker.
            p.Run("pointer 4 5", "tap right", "pointer 4 8", "key Load2", "wait 0.2");
            Assert.Contains("(4, 0, 5)", p.Run("tree Conveyor(Clone)"));
            Assert.NotNull(Play.Find<Worker>("Worker(Clone)[2]"));
        }

        [Fact]
        public void ASaveKeepsDeletionsTurnsAndMovesAndALoadBuildsNothingTwice()
        {
            var p = Play.Depot();
            // A shelving turned where it stands, a conveyor built and deleted, a hire moved to another slot.
            p.Run("click Canvas/ActionsMenu/BuildToggle", "click Canvas/BuildMenu/Categories/Storage", "click " + List + "StructureView[6]",
                "pointer 3 4", "tap", "key Cancel", "key RotateStructureCW",
                "click Canvas/BuildMenu/Categories/Conveyor", "click " + List + "StructureView[0]", "pointer 5 6", "tap", "key Cancel", "tap right",
                "click Canvas/ActionsMenu/StaffToggle", "click Canvas/StaffMenu/Hires/Content/HireView/HireButton", "pointer 7 2", "tap", "wait 0.5",
                "press", "wait 0.7", "pointer 1 2", "wait 0.3", "release", "wait 0.2", "key Save1");
            string Saved(string name) => File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "SaveData", name)).Replace("\r", "").TrimEnd('\n') + "\n";
            // The saved turn is 1, and the deleted conveyor is not written.
            Assert.Equal("Shelving\n3\n4\n1\n", Saved("layout1.txt"));
            // The hire was pressed, held and dragged from (7, 2) to (1, 2); the saved position is
            // where it ended up.
            Assert.Equal("1\n2\n", Saved("workers1.txt"));

            // The shelving is deleted before loading, so the load must rebuild it with its saved
            // turn.
            p.Run("click Canvas/ActionsMenu/BuildToggle", "pointer 3 4", "tap right", "pointer 4 8", "key Load1", "wait 0.2");
            Assert.Equal(1, Play.Find<Shelving>("Shelving(Clone)[1]").rotation);
            Assert.Equal("16,475D", p.Text(Money));
            Assert.Equal("(Monthly Profits: ~0D | Monthy Expenses: -1000D)", p.Text("Canvas/StatusBar/Info"));

            // Loading the same save again, with the shelving already standing, builds no second
            // one, throws nothing and charges nothing.
            string again = p.Run("key Load1", "wait 0.2", "tree");
            Assert.DoesNotContain("Exception", again);
            Assert.DoesNotContain("Shelving(Clone)[2]", again);
            Assert.Equal("16,475D", p.Text(Money));
        }
    }
}
