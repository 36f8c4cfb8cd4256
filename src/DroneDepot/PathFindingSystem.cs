using DroneDepot.ECS;
using DroneDepot.Utility.Native;
using Unity.Collections;
using Unity.Mathematics;

namespace DroneDepot
{
    /// <summary>
    /// Plans drone paths over the road graph and flies them node to node. A drone's path list runs
    /// from the node it stands on to PathComponent.destination; step is the list index of the node
    /// its current leg starts from. When the last leg starts, the drone is handed back to
    /// DepotSystem with ScheduleDroneUpdate, due when that leg ends.
    /// </summary>
    public class PathFindingSystem
    {
        /// <summary>
        /// Distance units per second, the units of node positions and drone range.
        /// </summary>
        const float droneSpeed = 50f;

        struct PathEvent
        {
            public Entity entity;
            // 1: plan a new path from the last node of the list; 0: the drone reached path[step + 1].
            public byte plan;
        }

        private ComponentPool<TrajectoryComponent> trajectoryPool;
        private ComponentPool<RoadNodeComponent> nodePool;
        private ComponentPool<RoadComponent> roadPool;
        private ComponentPool<PositionComponent> positionPool;
        private ComponentPool<PathComponent> pathPool;
        private ListComponentPool<PathNodeElement> pathListPool;
        private DepotSystem depotSystem;

        // Requests and leg arrivals, by due time.
        private NativePriorityQueue<PathEvent> events;

        // Search buffers, indexed by node slot in nodePool (road nodes are never destroyed). A
        // slot's cost and from are valid when seen holds the current stamp; closed marks settled
        // slots the same way, so the buffers are never cleared.
        private NativePriorityQueue<int> frontier;
        private NativeArray<float> cost;
        private NativeArray<int> from;
        private NativeArray<int> seen;
        private NativeArray<int> closed;
        private int bufferLength = 0;
        private int stamp = 0;

        /// <summary>
        /// Searches run one at a time on the main thread inside DoUpdate, so jobBatchSize is unused.
        /// </summary>
        public PathFindingSystem(
            int jobBatchSize,
            ComponentPool<TrajectoryComponent> trajectoryPool,
            ComponentPool<RoadNodeComponent> nodePool,
            ComponentPool<RoadComponent> roadPool,
            ComponentPool<PositionComponent> positionPool,
            ComponentPool<PathComponent> pathPool,
            ListComponentPool<PathNodeElement> pathListPool
        )
        {
            this.trajectoryPool = trajectoryPool;
            this.nodePool = nodePool;
            this.roadPool = roadPool;
            this.positionPool = positionPool;
            this.pathPool = pathPool;
            this.pathListPool = pathListPool;

            events = new NativePriorityQueue<PathEvent>(64, Allocator.Persistent);
            frontier = new NativePriorityQueue<int>(64, Allocator.Persistent);
        }

        public void RegisterDepotSystem(DepotSystem depotSystem)
        {
            this.depotSystem = depotSystem;
        }

        /// <summary>
        /// Plans a path for the entity from the last node of its path list to its destination; the
        /// first leg starts at time.
        /// </summary>
        public void ScheduleComponent(Entity entity, float time)
        {
            events.Push(new PathEvent() { entity = entity, plan = 1 }, time);
        }

        public void DoUpdate(float time)
        {
            ComponentAccessor<TrajectoryComponent> trajectories = trajectoryPool.GetComponents();
            IndexReader<TrajectoryComponent> trajectoryIndices = trajectoryPool.GetIndices();
            ComponentAccessor<PathComponent> paths = pathPool.GetComponents();
            IndexReader<PathComponent> pathIndices = pathPool.GetIndices();
            ListComponentAccessor<PathNodeElement> pathLists = pathListPool.GetComponents();
            IndexReader<PathNodeElement> pathListIndices = pathListPool.GetIndices();

            if (bufferLength < nodePool.Length)
                Allocate(nodePool.Length);

            // Due events run in time order. A leg that also ends by now is followed at once, so a
            // drone never lags behind its trajectory.
            while (events.Length > 0 && events.TopPriority() <= time)
            {
                float eventTime = events.TopPriority();
                PathEvent e = events.Pop();

                // Drones are torn down only after their hand-off, but an ID may have been reused.
                if (!pathIndices.HasComponent(e.entity) || !pathListIndices.HasComponent(e.entity))
                    continue;

                ComponentIndex<PathComponent> pathIndex = pathIndices.Read(e.entity);
                PathComponent path = paths.Read(pathIndex);
                ComponentIndex<PathNodeElement> listIndex = pathListIndices.Read(e.entity);

                if (e.plan > 0)
                {
                    // The drone stands on the list's last node: home for a new drone, the old
                    // destination on the way back.
                    Entity start = pathLists.Read(listIndex, pathLists.GetListLength(listIndex) - 1).node;
                    pathLists.ClearList(listIndex);
                    Plan(start, path.destination, listIndex, pathLists);
                    path.step = 0;
                }
                else
                {
                    path.step++;
                }

                int count = pathLists.GetListLength(listIndex);
                float3 a = Position(pathLists.Read(listIndex, path.step).node);

                // Legs between nodes at the same place take no time and are skipped.
                while (path.step + 1 < count && math.distance(a, Position(pathLists.Read(listIndex, path.step + 1).node)) == 0f)
                    path.step++;

                if (path.step + 1 >= count)
                {
                    // Already at the destination.
                    depotSystem.ScheduleDroneUpdate(e.entity, eventTime);
                }
                else
                {
                    float3 b = Position(pathLists.Read(listIndex, path.step + 1).node);
                    float arrival = eventTime + math.distance(a, b) / droneSpeed;

                    trajectories.Write(trajectoryIndices.Read(e.entity), new TrajectoryComponent()
                    {
                        start = new float4(a, eventTime),
                        end = new float4(b, arrival)
                    });

                    if (path.step + 2 >= count)
                        depotSystem.ScheduleDroneUpdate(e.entity, arrival);
                    else
                        events.Push(new PathEvent() { entity = e.entity, plan = 0 }, arrival);
                }

                paths.Write(pathIndex, path);
            }
        }

        public void Dispose()
        {
            events.Dispose();
            frontier.Dispose();
            if (bufferLength > 0)
            {
                cost.Dispose();
                from.Dispose();
                seen.Dispose();
                closed.Dispose();
            }
        }

        /// <summary>
        /// A* over the roads, edges as long as the straight line between their nodes. Appends the
        /// nodes from start to destination, both included, to the list. Without a road path the
        /// drone flies straight from start to destination.
        /// </summary>
        void Plan(Entity start, Entity destination, ComponentIndex<PathNodeElement> listIndex, ListComponentAccessor<PathNodeElement> pathLists)
        {
            ComponentAccessor<RoadNodeComponent> nodes = nodePool.GetComponents();
            IndexReader<RoadNodeComponent> nodeIndices = nodePool.GetIndices();
            EntityReader<RoadNodeComponent> nodeEntities = nodePool.GetEntities();
            ComponentAccessor<RoadComponent> roads = roadPool.GetComponents();
            IndexReader<RoadComponent> roadIndices = roadPool.GetIndices();

            if (!nodeIndices.HasComponent(start) || !nodeIndices.HasComponent(destination))
            {
                pathLists.Append(listIndex, new PathNodeElement() { node = start });
                if (start != destination)
                    pathLists.Append(listIndex, new PathNodeElement() { node = destination });
                return;
            }

            int first = nodeIndices.Read(start).value;
            int goal = nodeIndices.Read(destination).value;
            float3 goalPosition = Position(destination);

            stamp++;
            seen[first] = stamp;
            cost[first] = 0f;
            from[first] = -1;
            frontier.Push(first, math.distance(Position(start), goalPosition));

            while (frontier.Length > 0)
            {
                int slot = frontier.Pop();
                if (closed[slot] == stamp)
                    continue;
                closed[slot] = stamp;
                if (slot == goal)
                    break;

                Entity node = nodeEntities.ReadByInt(slot);
                float3 position = Position(node);
                Entity road = nodes.ReadByInt(slot).roadHead;
                if (road == Entity.Null)
                    continue;

                // The node's roads form a list through nextRoadA/nextRoadB, on whichever end is
                // this node; a road that points to itself ends it.
                while (true)
                {
                    RoadComponent roadComponent = roads.Read(roadIndices.Read(road));
                    bool atA = roadComponent.nodeA == node;
                    Entity other = atA ? roadComponent.nodeB : roadComponent.nodeA;
                    int otherSlot = nodeIndices.Read(other).value;
                    float3 otherPosition = Position(other);
                    float otherCost = cost[slot] + math.distance(position, otherPosition);

                    if (closed[otherSlot] != stamp && (seen[otherSlot] != stamp || otherCost < cost[otherSlot]))
                    {
                        seen[otherSlot] = stamp;
                        cost[otherSlot] = otherCost;
                        from[otherSlot] = slot;
                        frontier.Push(otherSlot, otherCost + math.distance(otherPosition, goalPosition));
                    }

                    Entity next = atA ? roadComponent.nextRoadA : roadComponent.nextRoadB;
                    if (next == road)
                        break;
                    road = next;
                }
            }

            while (frontier.Length > 0)
                frontier.Pop();

            if (closed[goal] != stamp)
            {
                pathLists.Append(listIndex, new PathNodeElement() { node = start });
                if (start != destination)
                    pathLists.Append(listIndex, new PathNodeElement() { node = destination });
                return;
            }

            // The chain of from slots runs backwards: count it, make room, then fill from the end.
            int length = 0;
            for (int s = goal; s != -1; s = from[s])
                length++;
            for (int i = 0; i < length; i++)
                pathLists.Append(listIndex, new PathNodeElement() { node = start });
            int index = length - 1;
            for (int s = goal; s != -1; s = from[s])
                pathLists.Write(listIndex, index--, new PathNodeElement() { node = nodeEntities.ReadByInt(s) });
        }

        float3 Position(Entity entity)
        {
            return positionPool.GetComponents().Read(positionPool.GetIndices().Read(entity)).position;
        }

        void Allocate(int length)
        {
            if (bufferLength > 0)
            {
                cost.Dispose();
                from.Dispose();
                seen.Dispose();
                closed.Dispose();
            }
            cost = new NativeArray<float>(length, Allocator.Persistent);
            from = new NativeArray<int>(length, Allocator.Persistent);
            seen = new NativeArray<int>(length, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            closed = new NativeArray<int>(length, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            bufferLength = length;
        }
    }
}
