// The depot scene's prefab assets (blank art): the floors, the storage zone, the structures (one of each
// Structure class, named as the layout files name them), the worker, the product, package, crate and puddle,
// and the delivery drone. A structure stands on its cell's centre; its worker slots are children whose local x/z
// are the cell offsets (x right, z forward); its box collider is on layer 8, the layer DepotView selects.
using System.Collections.Generic;
using DroneDepot;
using Outlines;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using static SceneKit;

public static partial class DepotScene
{
    /// <summary>
    /// Builds the depot scene's prefab assets in code and returns them together in a DepotPrefabs
    /// record for the other scene builders. BuildPrefabs makes the floors, the zone, the grabbable
    /// objects and the drone first, then the worker, and structures last. That order matters
    /// because the worker takes the puddle, and the stations and sources hold the package, drone,
    /// product and crate. Shared helpers give each piece a named empty mesh, a Standard-shader
    /// material cached by name, and a box collider on the selection layer. Each NewStructure call
    /// appends to p.structures, so that list follows the build order below.
    /// </summary>
    const int SelectLayer = 8;
    /// <summary>
    /// Belt curves, belt models and the item source's spawn spot all use this y, so changing it
    /// moves them together.
    /// </summary>
    const float BeltHeight = 0.3f;

    // The prefabs other builders need.
    sealed class DepotPrefabs
    {
        public DepotFloor floor, outsideFloor;
        public GameObject zone;
        public Product product;
        public Package package;
        public DepotObjectGrabbable crate, puddle;
        public DeliveryDrone drone;
        public Worker worker;
        public List<Structure> structures = new List<Structure>();
    }

    /// <summary>
    /// Shared by every call and keyed by name, so models with the same mesh name share one
    /// material: all the "Belt" models of the conveyor prefabs get the single "Belt" material.
    /// </summary>
    static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

    static Material Mat(string name)
    {
        // Unity objects that have been destroyed compare equal to null, so a cached material
        // destroyed since caching is rebuilt under the same key instead of being returned.
        if (!materials.TryGetValue(name, out Material m) || m == null)
        {
            materials[name] = m = new Material(Shader.Find("Standard")) { name = name };
        }
        return m;
    }

    // A blank model: a child "Model" with an empty mesh and a material.
    static MeshRenderer Model(Component parent, string mesh, string name = "Model", float y = 0f)
    {
        var go = Go(name, parent);
        go.transform.localPosition = new Vector3(0, y, 0);
        // The mesh has no geometry; only its name carries the mesh argument.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = mesh };
        var r = go.AddComponent<MeshRenderer>();
        // The material is keyed by the mesh argument, not the object name: Model(worker, "Worker",
        // "WorkerModel") uses the "Worker" material.
        r.sharedMaterial = Mat(mesh);
        return r;
    }

    /// <summary>
    /// Moves the whole GameObject to SelectLayer, then sizes the box so it spans local y 0 to
    /// height with width on x and z: Box(worker, 1f, 0.5f) gives centre (0, 0.5, 0) and size (0.5,
    /// 1, 0.5).
    /// </summary>
    static BoxCollider Box(Component c, float height, float width = 0.9f)
    {
        c.gameObject.layer = SelectLayer;
        var box = c.Add<BoxCollider>();
        box.center = new Vector3(0, height / 2, 0);
        box.size = new Vector3(width, height, width);
        return box;
    }

    // The outline a hover shows; off until then.
    static void NoOutline(Component c)
    {
        // Requires an Outline already on the object; with none, GetComponent returns null and this
        // line throws.
        c.GetComponent<Outline>().enabled = false;
    }

    static Transform Point(Component parent, string name, float x, float y, float z)
    {
        var t = Go(name, parent).transform;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    static BezierCurve Curve(Component parent, string name, params Vector3[] points)
    {
        var curve = Go<BezierCurve>(name, parent);
        // The params array is copied into a new list in the given order, which is the curve's
        // point order.
        curve.points = new List<Vector3>(points);
        return curve;
    }

    static DepotPrefabs BuildPrefabs()
    {
        var p = new DepotPrefabs();
        p.floor = Prefab<DepotFloor>("Floor");
        // The two floor prefabs differ only in name, mesh and this floorType.
        p.floor.floorType = FloorType.tile;
        Model(p.floor, "Floor");
        p.outsideFloor = Prefab<DepotFloor>("OutsideFloor");
        p.outsideFloor.floorType = FloorType.outside;
        Model(p.outsideFloor, "OutsideFloor");

        // The cell view is its own prefab asset; the zone only points to it through the "Cells"
        // pool below.
        var cell = Prefab<DepotZoneCellView>("ZoneCell");
        Model(cell, "ZoneCell");
        var zone = Prefab<DepotZoneController>("Zone");
        // The zone gets a view and a supervisor with empty slot lists; the view's cellViewPool is
        // the "Cells" child pool whose prefab is the cell.
        zone.view = zone.Add<DepotZoneView>();
        zone.supervisor = Supervisor(zone);
        var cells = Go<PrefabPool>("Cells", zone);
        cells.prefab = cell.gameObject;
        zone.view.cellViewPool = cells;
        p.zone = zone.gameObject;

        // Products are 0.4 units, so their collider spans y 0 to 0.4 and the stack point at y 0.4
        // sits on the top face, where the next stacked product rests.
        p.product = Grabbable<Product>("Product", 0.4f);
        p.product.canStack = true;
        p.product.stackPoint = Point(p.product, "StackPoint", 0, 0.4f, 0);
        // useRenderer is the product's own model renderer; orderedMaterial is a separate cached
        // "Ordered" material.
        p.product.useRenderer = Model(p.product, "Product");
        p.product.orderedMaterial = Mat("Ordered");
        // The grab points sit at x ±0.2 and half height, on the left and right faces of the 0.4
        // box; they are not stored in any field.
        Point(p.product, "GrabPointLeft", -0.2f, 0.2f, 0);
        Point(p.product, "GrabPointRight", 0.2f, 0.2f, 0);
        p.package = Grabbable<Package>("Package", 0.5f);
        // Starts as an empty list rather than null.
        p.package.productIDs = new List<string>();
        Model(p.package, "Package");
        // Crate and puddle share the base grabbable type and differ here only in name and mesh.
        p.crate = Grabbable<DepotObjectGrabbable>("Crate", 0.4f);
        Model(p.crate, "Crate");
        p.puddle = Grabbable<DepotObjectGrabbable>("Puddle", 0.4f);
        Model(p.puddle, "Puddle");

        // The drone is not made with Grabbable, so it has no Conveyable and no box collider; its
        // model is a child "Visuals", kept as a GameObject.
        p.drone = Prefab<DeliveryDrone>("Drone");
        NoOutline(p.drone);
        p.drone.visuals = Model(p.drone, "Drone", "Visuals").gameObject;
        // 0.3 below the drone's origin, so a carried package hangs underneath.
        p.drone.packagePoint = Point(p.drone, "PackagePoint", 0, -0.3f, 0);

        // The puddle must exist before this call because it becomes the worker's accident prefab.
        p.worker = BuildWorker(p.puddle);
        // Last, because stations, pads and sources reference the package, drone, product and crate
        // built above.
        BuildStructures(p);
        return p;
    }

    // A product-like object: grabbable, carried on belts and shelves (Conveyable of that size).
    static T Grabbable<T>(string name, float size) where T : DepotObjectGrabbable
    {
        var obj = Prefab<T>(name);
        NoOutline(obj);
        // The Conveyable size and the collider's height and width are the same value, so a 0.5
        // package is a 0.5 cube to both.
        obj.Add<Conveyable>().size = size;
        Box(obj, size, size);
        return obj;
    }

    // The worker: WorkerModel (Animator "move"/"work") with ArmRig (Rig, two arms each with an IK target),
    // and the point a carried object hangs from.
    static Worker BuildWorker(DepotObject accident)
    {
        var worker = Prefab<Worker>("Worker");
        NoOutline(worker);
        // A narrow, tall box: 0.5 wide, 1 high.
        Box(worker, 1f, 0.5f);
        worker.speed = 2f;
        worker.accidentPrefab = accident;
        var model = Model(worker, "Worker", "WorkerModel");
        // The Animator sits on the model child, not on the Worker root.
        worker.animator = model.Add<Animator>();
        var rig = Go<Rig>("ArmRig", model);
        // With weight 0 the rig starts with no effect on the pose.
        rig.weight = 0f;
        // Each IK target is a child of its arm object, which is a child of the rig under the
        // model; no constraint components are added here.
        Go("RightArmIK", Go("RightArm", rig).transform);
        Go("LeftArmIK", Go("LeftArm", rig).transform);
        // At y 0.8 and 0.3 forward on z, in front of the worker's body.
        worker.attachPoint = Point(worker, "AttachPoint", 0, 0.8f, 0.3f);
        return worker;
    }

    /// <summary>
    /// Defaults: Inside only, no power draw, a 0.6-high collider. The model's mesh and material
    /// take the prefab name, e.g. "ConveyorLeft", and every structure made here is appended to
    /// p.structures.
    /// </summary>
    static T NewStructure<T>(DepotPrefabs p, string name, StructureCategory category, string displayName, int cost,
        StructureValidLocation location = StructureValidLocation.Inside, int power = 0, float height = 0.6f) where T : Structure
    {
        var s = Prefab<T>(name);
        NoOutline(s);
        s.category = category;
        s.displayName = displayName;
        s.cost = cost;
        s.validLocation = location;
        s.powerUsagePerTick = power;
        Box(s, height);
        Model(s, name);
        p.structures.Add(s);
        return s;
    }

    static WorkerSupervisor Supervisor(Component c)
    {
        var sup = c.Add<WorkerSupervisor>();
        // Both lists start empty; callers add each slot to one of them, transport or operate.
        sup.transportSlots = new List<WorkerSlot>();
        sup.operateSlots = new List<WorkerSlot>();
        return sup;
    }

    // A worker slot on the cell at (x right, z forward) of the structure; active, as slots must be in prefabs.
    static WorkerSlot Slot(Structure s, string name, int x, int z, bool canAssign)
    {
        var go = Go(name, s);
        // x and z are whole cell offsets at floor height: (-1, 0) is the cell to the left, (0, -1)
        // the cell behind, (0, 1) the cell in front.
        go.transform.localPosition = new Vector3(x, 0, z);
        go.AddComponent<Animator>();
        var slot = go.AddComponent<WorkerSlot>();
        slot.canAssignWorker = canAssign;
        Model(slot, "Slot");
        return slot;
    }

    static ConnectionNode Node(Structure s, ConnectionNode.NodeType type)
    {
        var node = Go<ConnectionNode>("Node", s);
        // The node sits 0.5 above the cell centre.
        node.transform.localPosition = new Vector3(0, 0.5f, 0);
        node.nodeType = type;
        return node;
    }

    // A belt along the cell from back to front (or turning to a side: -1 left, 1 right).
    static T Belt<T>(T c, int turn = 0) where T : Conveyor
    {
        // Straight: two points from the back edge (z -0.5) to the front edge (z 0.5). Turning:
        // back, centre, then the side edge at x 0.5 × turn, so turn -1 ends at (-0.5, 0.3, 0).
        // Only -1 and 1 end on the cell's edge.
        var back = new Vector3(0, BeltHeight, -0.5f);
        var mid = new Vector3(0, BeltHeight, 0);
        c.conveyLine = turn == 0 ? Curve(c, "Line", back, new Vector3(0, BeltHeight, 0.5f))
            : Curve(c, "Line", back, mid, new Vector3(0.5f * turn, BeltHeight, 0));
        // Only the sign of turn picks the direction: 0 forward, negative left, positive right.
        c.turnAngle = turn == 0 ? Conveyor.direction.forward : turn < 0 ? Conveyor.direction.left : Conveyor.direction.right;
        // The belt model is raised to the line's height, and its ScrollTexture goes on that model,
        // not on the structure root.
        var belt = Model(c, "Belt", "Belt", BeltHeight);
        c.belt = belt.Add<ScrollTexture>();
        return c;
    }

    static void BuildStructures(DepotPrefabs p)
    {
        // Conveyors: belts, their worker ends, motors and pushers.
        Belt(NewStructure<Conveyor>(p, "Conveyor", StructureCategory.Conveyor, "Conveyor", 50, StructureValidLocation.Any, 0, 0.4f));
        // The turning belts cost 60 against 50 for the straight one; all three have 0.4-high
        // colliders and can be placed anywhere.
        Belt(NewStructure<Conveyor>(p, "ConveyorLeft", StructureCategory.Conveyor, "Conveyor Left", 60, StructureValidLocation.Any, 0, 0.4f), -1);
        Belt(NewStructure<Conveyor>(p, "ConveyorRight", StructureCategory.Conveyor, "Conveyor Right", 60, StructureValidLocation.Any, 0, 0.4f), 1);

        var input = Belt(NewStructure<ConveyorInput>(p, "ConveyorInput", StructureCategory.Conveyor, "Conveyor Input", 100, StructureValidLocation.Any, 0, 0.4f));
        // The slot is on the cell to the left and accepts assigned workers; it is registered as a
        // transport slot.
        input.slot = Slot(input, "Slot", -1, 0, true);
        input.connectionNode = Node(input, ConnectionNode.NodeType.Input);
        input.supervisor = Supervisor(input);
        input.supervisor.transportSlots.Add(input.slot);

        // Workers take from the output side, where items stop; nobody is assigned there.
        var output = Belt(NewStructure<ConveyorOutput>(p, "ConveyorOutput", StructureCategory.Conveyor, "Conveyor Output", 100, StructureValidLocation.Any, 0, 0.4f));
        output.slot = Slot(output, "Slot", -1, 0, false);
        output.connectionNode = Node(output, ConnectionNode.NodeType.Output);
        output.supervisor = Supervisor(output);
        output.supervisor.transportSlots.Add(output.slot);
        output.stopObjects = true;

        // Default height and no power draw; the Driver has no belt.
        var driver = NewStructure<Driver>(p, "Driver", StructureCategory.Conveyor, "Driver", 200, StructureValidLocation.Any);
        // Three light materials in green, yellow, red order; the light model 0.6 up gets two
        // materials of its own, the second of them red.
        driver.materials = new[] { Mat("LightGreen"), Mat("LightYellow"), Mat("LightRed") };
        driver.stressLight = Model(driver, "DriverLight", "Light", 0.6f);
        driver.stressLight.materials = new[] { Mat("DriverLight"), Mat("LightRed") };

        // Draws 1 power per tick and has a cooldown of 1.
        var pusher = NewStructure<Pusher>(p, "Pusher", StructureCategory.Conveyor, "Pusher", 250, StructureValidLocation.Any, 1);
        pusher.animator = pusher.Add<Animator>();
        pusher.cooldown = 1;

        // Stations; the belt ones hold their item (stopObjects) and pass it on themselves.
        var scanner = Belt(NewStructure<ScanningStation>(p, "ScanningStation", StructureCategory.Stations, "Scanning Station", 600, StructureValidLocation.Inside, 2));
        // Same left-cell slot as the input, but registered as an operate slot.
        scanner.workerSlot = Slot(scanner, "Slot", -1, 0, true);
        scanner.supervisor = Supervisor(scanner);
        scanner.supervisor.operateSlots.Add(scanner.workerSlot);
        scanner.stopObjects = true;

        var station = NewStructure<PackageStation>(p, "PackageStation", StructureCategory.Stations, "Package Station", 600, StructureValidLocation.Inside, 2);
        // Packaging on the cell to the right (operate), transport on the cell behind (transport).
        // Only this package station gets a connection node, not the belt version.
        station.workerSlotPackaging = Slot(station, "PackagingSlot", 1, 0, true);
        station.workerSlotTransport = Slot(station, "TransportSlot", 0, -1, true);
        station.connectionNode = Node(station, ConnectionNode.NodeType.Input);
        station.supervisor = Supervisor(station);
        station.supervisor.operateSlots.Add(station.workerSlotPackaging);
        station.supervisor.transportSlots.Add(station.workerSlotTransport);
        station.packagePrefab = p.package;
        // The smoke model sits 1 up and starts inactive.
        station.smokeEffect = Model(station, "Smoke", "Smoke", 1f).gameObject;
        station.smokeEffect.SetActive(false);

        var beltStation = Belt(NewStructure<PackageStationConveyor>(p, "PackageStationConveyor", StructureCategory.Stations, "Package Belt", 700, StructureValidLocation.Inside, 2));
        beltStation.workerSlot = Slot(beltStation, "Slot", -1, 0, true);
        beltStation.supervisor = Supervisor(beltStation);
        beltStation.supervisor.operateSlots.Add(beltStation.workerSlot);
        beltStation.stopObjects = true;
        // Both package stations make the same package prefab.
        beltStation.packagePrefab = p.package;

        // The only Outside-only structure here; its collider is 0.2 high and the drone waits 0.5
        // above the cell.
        var pad = NewStructure<DronePad>(p, "DronePad", StructureCategory.Stations, "Drone Pad", 800, StructureValidLocation.Outside, 1, 0.2f);
        pad.dronePrefab = p.drone;
        pad.droneSpot = Point(pad, "DroneSpot", 0, 0.5f, 0);

        // Storage: the shelving makes a storage zone; the incoming zone is where deliveries land.
        var shelving = NewStructure<Shelving>(p, "Shelving", StructureCategory.Storage, "Shelving", 300, StructureValidLocation.Inside, 0, 1.2f);
        // Two shelves running across the cell's width (x -0.45 to 0.45) at heights 0.3 and 0.8,
        // both inside the 1.2-high collider.
        shelving.storageCurves = new[]
        {
            Curve(shelving, "Shelf0", new Vector3(-0.45f, 0.3f, 0), new Vector3(0.45f, 0.3f, 0)),
            Curve(shelving, "Shelf1", new Vector3(-0.45f, 0.8f, 0), new Vector3(0.45f, 0.8f, 0)),
        };
        // Its slot is on the cell behind; unlike the other slotted structures it gets no
        // supervisor.
        shelving.slot = Slot(shelving, "Slot", 0, -1, true);

        // In the Static category; it spawns products 1 above the cell, and its slot behind is not
        // assignable.
        var incoming = NewStructure<IncomingZone>(p, "IncomingZone", StructureCategory.Static, "Incoming Zone", 500, StructureValidLocation.Any, 0, 0.1f);
        incoming.spawnPrefabs = new List<Product> { p.product };
        incoming.spawnSpot = Point(incoming, "SpawnSpot", 0, 1f, 0);
        incoming.slot = Slot(incoming, "Slot", 0, -1, false);
        incoming.connectionNode = Node(incoming, ConnectionNode.NodeType.Output);
        incoming.supervisor = Supervisor(incoming);
        incoming.supervisor.transportSlots.Add(incoming.slot);

        // Human support.
        var restroom = NewStructure<Restroom>(p, "Restroom", StructureCategory.HumanSupport, "Restroom", 800, StructureValidLocation.Inside, 1, 1f);
        // The restroom's slot is on the cell in front, is not assignable, and counts as an operate
        // slot.
        restroom.workerSlotRestroom = Slot(restroom, "Slot", 0, 1, false);
        restroom.supervisor = Supervisor(restroom);
        restroom.supervisor.operateSlots.Add(restroom.workerSlotRestroom);

        // Technology: a source that makes crates and a sink that takes anything.
        var source = NewStructure<Structure>(p, "ItemSource", StructureCategory.Technology, "Item Source", 300, StructureValidLocation.Any, 1);
        var maker = source.Add<ObjectSource>();
        maker.spawnPrefabs = new List<DepotObject> { p.crate };
        maker.spawnRate = 2f;
        // At belt height on the front edge (z 0.5), which is where a straight belt on the cell in
        // front starts its line (its z -0.5).
        maker.spawnSpot = Point(source, "SpawnSpot", 0, BeltHeight, 0.5f);

        var sink = NewStructure<ObjectSink>(p, "ObjectSink", StructureCategory.Technology, "Object Sink", 200, StructureValidLocation.Any, 0, 0.3f);
        // 0.5 below the cell centre, under the floor.
        sink.sinkTarget = Point(sink, "SinkTarget", 0, -0.5f, 0);
    }
}
