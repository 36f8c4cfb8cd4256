using System;
using System.IO;
using DroneDepot.ECS;
using Shapes;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Builds the ECS world, the pools and the systems, loads the city, and drives the per-frame
    /// update and render order.
    /// </summary>
    public class Game : MonoBehaviour
    {

        const int jobBatchSize = 64;  // how much work is given to a thread at minumum
        const int pathfindingBufferInitialCapacity = 64;
        /// <summary>
        /// Also used as the capacity of the temporary id-to-entity maps below.
        /// </summary>
        public const int maxEntities = 262140;
        public const int poolCapacity = 65535;
        public const int renderBufferCapacity = 65535;

        public GameplayVariables gameplayVariables;

        public Mesh droneMesh;
        public Material droneMat;
        public Material droneMatFaded;

        public Mesh blipMesh;
        public Material blipMat;
        public Mesh blimpMesh;
        public Material blimpMat;

        public Color companyColor;

        public Entity player;

        TrajectorySystem trajectorySystem;
        MeshRenderSystem meshSystem;
        LineRenderSystem lineSystem;

        World world;
        public PathFindingSystem pathSystem { get; private set; }
        public DepotSystem depotSystem { get; private set; }
        ComponentPool<PathComponent> pathPool;
        ListComponentPool<PathNodeElement> pathListPool;
        ComponentPool<TrajectoryComponent> trajectoryPool;
        ComponentPool<PositionComponent> positionPool;
        ComponentPool<MeshRendererComponent> meshRendererPoolDrones;
        ComponentPool<MeshRendererComponent> meshRendererPoolBlimps;
        ComponentPool<RoadComponent> roadPool;
        ComponentPool<LineRendererComponent> linePoolRoads;
        ComponentPool<LineRendererComponent> linePoolRoutes;
        ComponentPool<RoadNodeComponent> nodePool;
        ComponentPool<DepotComponent> depotPool;
        ComponentPool<DroneComponent> dronePool;
        ComponentPool<CompanyComponent> companyPool;
        ComponentPool<BlimpComponent> blimpPool;
        ComponentPool<RouteComponent> routePool;
        ListComponentPool<RouteElement> routeListPool;
        ListComponentPool<BlimpElement> blimpListPool;
        ListComponentPool<DepotSquareElement> squareListPool;
        ComponentPool<MeshRendererComponent> meshRendererPoolFaded;
        ComponentPool<MeshRendererComponent> meshRendererPoolBlips;
        JobHandle interpolateHandle;
        Unity.Mathematics.Random random;

        void Awake()
        {
            world = new World(maxEntities);
         

            player = world.CreateEntity();

            // component pools have a fixed capacity, but storage blocks are only allocated when they hold components.
            // dropping below a storage block's capacity will free up the associated memory.
            roadPool = new ComponentPool<RoadComponent>(poolCapacity*2, world);
            // Roads and their line renderers get twice the normal pool capacity. The static road
            // brush below uses the same capacity.
            linePoolRoads = new ComponentPool<LineRendererComponent>(poolCapacity*2, world);
            trajectoryPool = new ComponentPool<TrajectoryComponent>(poolCapacity, world);
            positionPool = new ComponentPool<PositionComponent>(poolCapacity, world);
            meshRendererPoolDrones = new ComponentPool<MeshRendererComponent>(poolCapacity, world);
            meshRendererPoolBlimps = new ComponentPool<MeshRendererComponent>(poolCapacity, world);
            linePoolRoutes = new ComponentPool<LineRendererComponent>(poolCapacity, world);
            pathPool = new ComponentPool<PathComponent>(poolCapacity, world);
            pathListPool = new ListComponentPool<PathNodeElement>(poolCapacity, world);
            nodePool = new ComponentPool<RoadNodeComponent>(poolCapacity, world);
            depotPool = new ComponentPool<DepotComponent>(poolCapacity, world);
            blimpListPool = new ListComponentPool<BlimpElement>(poolCapacity, world);
            routeListPool = new ListComponentPool<RouteElement>(poolCapacity, world);
            squareListPool = new ListComponentPool<DepotSquareElement>(poolCapacity, world);
            dronePool = new ComponentPool<DroneComponent>(poolCapacity, world);
            companyPool = new ComponentPool<CompanyComponent>(poolCapacity, world);
            blimpPool = new ComponentPool<BlimpComponent>(poolCapacity, world);
            routePool = new ComponentPool<RouteComponent>(poolCapacity, world);
            meshRendererPoolBlips = new ComponentPool<MeshRendererComponent>(poolCapacity, world);
            meshRendererPoolFaded = new ComponentPool<MeshRendererComponent>(poolCapacity, world);
            // All pools must exist before the systems, which hold on to them.
            trajectorySystem = new TrajectorySystem(trajectoryPool, positionPool, jobBatchSize);
            meshSystem = new MeshRenderSystem(jobBatchSize, positionPool);
            meshSystem.RegisterBrush(droneMesh, droneMat, meshRendererPoolDrones, poolCapacity);
            meshSystem.RegisterBrush(droneMesh, droneMatFaded, meshRendererPoolFaded, poolCapacity);
            meshSystem.RegisterBrush(blimpMesh, blimpMat, meshRendererPoolBlimps, poolCapacity);
            meshSystem.RegisterBrush(blipMesh, blipMat, meshRendererPoolBlips, poolCapacity);

            pathSystem = new PathFindingSystem(
                jobBatchSize, trajectoryPool, nodePool, roadPool, positionPool, 
                pathPool, pathListPool
            );

            depotSystem = new DepotSystem(
                depotPool,
                positionPool,
                roadPool,
                trajectoryPool,
                meshRendererPoolDrones,
                meshRendererPoolFaded,
                meshRendererPoolBlips,
                meshRendererPoolBlimps,
                pathPool,
                pathListPool,
                dronePool,
                companyPool,
                blimpPool,
                routePool,
                blimpListPool,
                routeListPool,
                squareListPool,
                linePoolRoutes,
                gameplayVariables,
                player,
                world
            );

            // The path and depot systems reference each other, so both are built first and then
            // linked.
            pathSystem.RegisterDepotSystem(depotSystem);
            depotSystem.RegisterPathSystem(pathSystem);
            // this is used by both the green route segments and the blimp paths.
            Material routeLineMaterial = new Material(ShapesMaterialUtils.GetLineMat(LineGeometry.Billboard, LineEndCap.Square)[ShapesBlendMode.Transparent]);
            routeLineMaterial.SetInt(ShapesMaterialUtils.propZTest, (int)UnityEngine.Rendering.CompareFunction.LessEqual);
            routeLineMaterial.SetColor(ShapesMaterialUtils.propColor, companyColor);
            routeLineMaterial.SetColor(ShapesMaterialUtils.propColorEnd, companyColor);
            routeLineMaterial.SetFloat(ShapesMaterialUtils.propThickness, .5f);
            routeLineMaterial.SetInt(ShapesMaterialUtils.propAlignment, 1);
            routeLineMaterial.SetInt(ShapesMaterialUtils.propThicknessSpace, 2);
            routeLineMaterial.SetInt(ShapesMaterialUtils.propScaleMode, 0);
            // a dash size of zero is not the same as the property being false.
            routeLineMaterial.SetFloat(ShapesMaterialUtils.propDashSize, 0);

            // turns out you can't set two materials on a single draw mesh instanced call
            Material roadLineMaterial = new Material(ShapesMaterialUtils.GetLineMat(LineGeometry.Billboard, LineEndCap.Square)[ShapesBlendMode.Transparent]);
            roadLineMaterial.SetInt(ShapesMaterialUtils.propZTest, (int)UnityEngine.Rendering.CompareFunction.LessEqual);
            roadLineMaterial.SetColor(ShapesMaterialUtils.propColor, UnityEngine.Color.black);
            roadLineMaterial.SetColor(ShapesMaterialUtils.propColorEnd, UnityEngine.Color.black);
            roadLineMaterial.SetFloat(ShapesMaterialUtils.propThickness, .1f);
            roadLineMaterial.SetInt(ShapesMaterialUtils.propAlignment, 1);
            roadLineMaterial.SetInt(ShapesMaterialUtils.propThicknessSpace, 2);
            roadLineMaterial.SetInt(ShapesMaterialUtils.propScaleMode, 0);
            // a dash size of zero is not the same as the property being false.
            roadLineMaterial.SetFloat(ShapesMaterialUtils.propDashSize, 0);


            lineSystem = new LineRenderSystem(jobBatchSize);
            // two brushes, which are equivalent to shapes draw commands in that they just describe how something will be drawn.
            // one brush is for rendering the road grid, which is static.
            // the other brush is for rendering colonies, routes, and empty lots. non-static.
            lineSystem.RegisterBrush(roadLineMaterial, linePoolRoads, true, poolCapacity*2);
            lineSystem.RegisterBrush(routeLineMaterial, linePoolRoutes, false, poolCapacity);
            // Fixed seed: the same city always produces the same depot sizes, lot counts and
            // prices.
            random = new Unity.Mathematics.Random(280721);

            // initialize player and starting state
            CompanyComponent company = new CompanyComponent()
            {
                money = gameplayVariables.startingMoney,
                researching = ushort.MaxValue
            };
            // The player entity carries the company component that holds the starting money.
            companyPool.CreateComponent(company, player);

            // This is a citygen json obj with lots of lists of stuff.
            var city = ((CityGen.SerializedCity)Vodeo.SerializableState.FromJson<CityGen.SerializedCity>(File.ReadAllText(Application.streamingAssetsPath + "/SavedCities/" + "VOMPVKC" +  ".citygen")));
            // A little dict that maps the OG citygen entity IDs to the DroneDepot ECS Entity struct, which is the unique part.
            NativeHashMap<uint, Entity> entitiesNode = new NativeHashMap<uint, Entity>(maxEntities, Allocator.Temp);
            NativeHashMap<uint, Entity> entitiesRoad = new NativeHashMap<uint, Entity>(maxEntities, Allocator.Temp);
            NativeHashMap<uint, Entity> entitiesLot = new NativeHashMap<uint, Entity>(maxEntities, Allocator.Temp);
            
            //creating an entity for each of the nodes. 
            foreach (var item in city.nodes)
            {
                // NativeHashMap.Add throws on a duplicate key, so city ids must be unique within
                // each list.
                entitiesNode.Add(item.id, world.CreateEntity());
            }
            //creating an entity for each of the nodeConnections. 
            foreach (var item in city.connections)
            {
                entitiesRoad.Add(item.id, world.CreateEntity());
            }
            //creating an entity for each of the lots. 
            foreach (var item in city.lots)
            {
                entitiesLot.Add(item.id, world.CreateEntity());
            }

            
            //populating the entities with all the relevant componenets based on their type. 
            int count = 0;
            foreach (var item in city.nodes)
            {
                //taking a reference to the entity for the given node.
                Entity nodeEntity = entitiesNode[item.id];
                
                //position component gets a new value for its position as a float3
                PositionComponent nodePosition = new PositionComponent()
                {
                    position = new float3(item.position.x, 0f, item.position.y)
                };
                positionPool.CreateComponent(nodePosition, nodeEntity);
                
                //create roadgnode for some reason
                RoadNodeComponent roadNode = new RoadNodeComponent()
                {
                    roadNumber = 0
                };
                nodePool.CreateComponent(roadNode, nodeEntity);

                //in the the city obj there are many depots
                foreach (var depot in city.depots)
                {
                    // checks to see if the given node shares the location of a depot
                    if ((Vector3)new float3(depot.position.x, 0f, depot.position.y) == (Vector3)nodePosition.position){
                        // if it is a depot, based on the node it is on  (this works cause citygen puts enough depots that we can just make this 1:1)

                        // Number of squares we need come from the dice_amount or number of dice we have to roll 
                        // after that we take the dice to sub in as the square_count to rand generate a random square count within range.
                        int square_count = 0;
                        // Each die adds 1 + NextInt(dice), which is 1..dice. For example, 3 dice
                        // of 6 give a square count between 3 and 18.
                        for (int d = 0; d < gameplayVariables.squareCountDiceAmount; d++)
                        {
                            //building size (square_count) is equal  1 + random generate of type int from 1 to dice ( roll 3 d6s?)
                            square_count += 1 + random.NextInt(gameplayVariables.squareCountDice);
                        }

                        // depot componenet. when this is new 'maekd depot' might want to have a start on the process. right now, making it all.
                        DepotComponent depot_component = new DepotComponent()
                        {
                            owner = Entity.Null,
                            hasSuppliers = 0,
                            // lots in range is cut in half,then we add 0 or up to half itself in lots, plus anotehr little bit of bonus lots to make up for weird division.
                            lotsinbaserange = (ushort)(gameplayVariables.averageLotsInRange / 2 + random.NextInt(gameplayVariables.averageLotsInRange / 2) + random.NextInt(gameplayVariables.averageLotsInRange / 2)),
                            lotsinrange = (ushort)(gameplayVariables.averageLotsInRange / 2 + random.NextInt(gameplayVariables.averageLotsInRange / 2) + random.NextInt(gameplayVariables.averageLotsInRange / 2)),
                        };
                        // Price grows faster than linearly with base lots. For example, 16 lots at
                        // exponent 1.5 and 100 per lot gives 64 * 100 = 6400.
                        depot_component.price = (ushort)Mathf.RoundToInt(Mathf.Pow(depot_component.lotsinbaserange,gameplayVariables.depotCostExponential)*gameplayVariables.depotCostPerLot);

                        // Create the squares for the depot based on this process, they each need a square element. 
                        ComponentIndex<DepotSquareElement> squares = squareListPool.CreateListComponent(nodeEntity, square_count);
                        // Every depot starts with an empty route list.
                        routeListPool.CreateListComponent(nodeEntity, 0);


                        // for our size of square count 
                        for (int d = 0; d < square_count; d++)
                        {
                            //makes a list of components for the squares 

                            ListComponentAccessor<DepotSquareElement> accessor = squareListPool.GetComponents();
                            accessor.Append(squares, new DepotSquareElement()
                            {
                                level = 0,
                                type = CityProto.SquareType.Empty
                            });
                        }

                        // count runs over depots in node order. The depot at index 10 becomes a
                        // supplier depot at a multiplied price, for example 6400 * 2 = 12800.
                        if (count == 10)
                        {
                            depot_component.hasSuppliers = 1;
                            depot_component.price = (ushort)(depot_component.price * gameplayVariables.shippingDepotModifer);
                        }
                        // If count is 7, change the component of this specific Node which is a depot to be owned by the player. 
                        // In addition to this, make it have suppliers (suppliers will not apply outside of this instance, could make this a function?)
                        if (count == 7)
                        {
                            depot_component.owner = player;
                            depot_component.hasSuppliers = 1;
                            depot_component.price = (ushort)(depot_component.price * gameplayVariables.shippingDepotModifer);
                        }
                        // actually makes this the depot. 
                        depotPool.CreateComponent(depot_component, nodeEntity);
                        // count only advances on a match, so it numbers depots, not nodes.
                        count++;
                    }
                }
            }


            foreach (var item in city.connections)
            {
                //taking a reference to the entity for the given connection/road .
                Entity roadEntity = entitiesRoad[item.id];

                //taking a reference to the nodes at either end of the connection/road 
                Entity roadNodeA = entitiesNode[item.node1];
                Entity roadNodeB = entitiesNode[item.node2];

                // idk why we need an accessor really but this is how we get the whole list of road nodes I guess?
                ComponentAccessor<RoadNodeComponent> accessor = nodePool.GetComponents();
                //gets us the indices
                IndexReader<RoadNodeComponent> reader = nodePool.GetIndices();
                // two component indices from the Entitites of the nodes 
                ComponentIndex<RoadNodeComponent> indexA = reader.Read(roadNodeA);
                ComponentIndex<RoadNodeComponent> indexB = reader.Read(roadNodeB);
                //two road node components from the component indicies.
                RoadNodeComponent componentA = accessor.Read(indexA);
                RoadNodeComponent componentB = accessor.Read(indexB);

                // Roads at each node form a singly linked list through nextRoadA and nextRoadB,
                // with the node's roadHead as the newest entry. A road pointing to itself marks
                // the end of the list.
                RoadComponent roadComponent = new RoadComponent()
                {
                    nodeA = roadNodeA,
                    nodeB = roadNodeB,
                    nextRoadA = roadEntity,
                    nextRoadB = roadEntity,
                };
                // overwrite if setup roadNode with a head (seed for doing all the roads at a node probably)
                // set next road A to be this road. 
                if (componentA.roadHead != Entity.Null)
                {
                    // nextRoadA follows the list at nodeA and nextRoadB the list at nodeB, so each
                    // road sits in two lists.
                    roadComponent.nextRoadA = componentA.roadHead;
                }
                // increment the componentAs (the component of the first road node entity) roadnumber 
                // and also rewrite the roadHead for this component.
                componentA.roadNumber++;
                componentA.roadHead = roadEntity;
                // repeat with B
                if (componentB.roadHead != Entity.Null)
                {
                    roadComponent.nextRoadB = componentB.roadHead;
                }
                componentB.roadNumber++;
                componentB.roadHead = roadEntity;
                // write back bc we edited the copies basically so we need to actually eddit the components. 
                accessor.Write(indexA, componentA);
                accessor.Write(indexB, componentB);
                
                //actually have the entity we are starting with take the RoadComponent.
                roadPool.CreateComponent(roadComponent, entitiesRoad[item.id]);
    
                
                // the line renderers for the gray roads.
                ComponentAccessor<PositionComponent> positionAccessor = positionPool.GetComponents();
                IndexReader<PositionComponent> positionReader = positionPool.GetIndices();
                ComponentIndex<PositionComponent> positionIndexA = positionReader.Read(roadNodeA);
                ComponentIndex<PositionComponent> positionIndexB = positionReader.Read(roadNodeB);
                float3 positionA = positionAccessor.Read(positionIndexA).position;
                float3 positionB = positionAccessor.Read(positionIndexB).position;

                LineRendererComponent lineComponent = new LineRendererComponent()
                {
                    positionA = positionA,
                    positionB = positionB
                };
                // Road lines are drawn from node positions, so nodes must have positions before
                // this loop runs.
                linePoolRoads.CreateComponent(lineComponent, roadEntity);
            }

            // nothing, I guess its vestigial?
            foreach (var item in city.lots)
            {
                Entity lotEntity = entitiesLot[item.id];
            }
        }

        void Start()
        {
        }

        void FixedUpdate()
        {
        }

        void Update()
        {
            // job scheduling
            lineSystem.PrepareRenderJob();
            // Last frame's interpolation must finish before the depot and path systems touch
            // trajectories and positions.
            interpolateHandle.Complete();
            depotSystem.DoUpdate(Time.time);
            pathSystem.DoUpdate(Time.time);
            // Drone updates run after pathfinding so they see this frame's paths.
            depotSystem.DoDroneUpdate(Time.time);
            // this system subdivides trajectories to the required detail
            interpolateHandle = trajectorySystem.DoInterpolation(Time.time);
            // The mesh job depends on interpolation, so it reads the new positions.
            meshSystem.PrepareRenderJob(1, interpolateHandle);
            
        }
        void LateUpdate()
        {
            // done in late update so that all regular update jobs have finished. this pauses this method until jobs are completed.
            meshSystem.CompleteRender();
            lineSystem.CompleteRender();
        }

        private void OnPostRender(){
        }

        void OnDestroy()
        {
            meshSystem.Dispose();
            pathSystem.Dispose();
            lineSystem.Dispose();
            depotSystem.Dispose();
            // The world is disposed last, after the systems built on it.
            world.Dispose();
        }
    }
}
