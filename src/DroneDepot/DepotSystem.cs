using DroneDepot.CityProto;
using DroneDepot.ECS;
using DroneDepot.Utility.Native;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Keeps almost no game state of its own: depots, squares, companies, routes, blimps and drones
    /// all live in the pools passed to the constructor. Its own state is the event queue, the time
    /// of the previous DoUpdate and the generator that picks drone targets.
    /// </summary>
    public class DepotSystem {
        private ComponentPool<DepotComponent> depotPool;
        private ComponentPool<PositionComponent> positionPool;
        private ComponentPool<RoadComponent> roadPool;
        private ComponentPool<TrajectoryComponent> trajectoryPool;
        /// <summary>
        /// Drones hold a component here from spawning until they deliver; DoDroneUpdate then swaps
        /// it for one in meshPoolFaded, so being in this pool is what marks a drone as not yet
        /// delivered.
        /// </summary>
        private ComponentPool<MeshRendererComponent> meshPool;
        /// <summary>
        /// Holds drones on their way back after a delivery. Both drone removal paths check this
        /// pool and meshPool before destroying, since a drone may be in either one.
        /// </summary>
        private ComponentPool<MeshRendererComponent> meshPoolFaded;
        /// <summary>
        /// Marker entities placed at a delivery point; DoDroneUpdate removes each one 0.15 time
        /// units after it is made, together with its position and its entity.
        /// </summary>
        private ComponentPool<MeshRendererComponent> blipPool;
        /// <summary>
        /// Meshes for blimps only; every blimp removal in RemoveBlimp destroys the entry here along
        /// with the blimp, trajectory and position components.
        /// </summary>
        private ComponentPool<MeshRendererComponent> meshPoolBlimps;
        private ComponentPool<PathComponent> pathPool;
        /// <summary>
        /// Per-drone node lists; DoUpdate creates each list empty and appends the home depot as the
        /// first node before handing the drone to the path system.
        /// </summary>
        private ListComponentPool<PathNodeElement> pathListPool;
        private ComponentPool<DroneComponent> dronePool;
        private ComponentPool<CompanyComponent> companyPool;
        private ComponentPool<BlimpComponent> blimpPool;
        private ComponentPool<RouteComponent> routePool;
        /// <summary>
        /// Keyed by route entity: the blimps serving that route. CreateBlimp appends to it, so the
        /// list has to exist first, which AddRoute arranges for a new route.
        /// </summary>
        private ListComponentPool<BlimpElement> blimpListPool;
        /// <summary>
        /// Keyed by depot entity: the routes whose home is that depot. A route is listed only on
        /// its home, so a route from A to B and one from B to A are separate entries.
        /// </summary>
        private ListComponentPool<RouteElement> routeListPool;
        /// <summary>
        /// Keyed by depot entity: the build squares of that depot. A square's position in the list
        /// is the low part of the square id taken by UpgradeSquare and DestroySquare.
        /// </summary>
        private ListComponentPool<DepotSquareElement> squareListPool;
        private ComponentPool<LineRendererComponent> linePool;

        private World world;
        private GameplayVariables gameplayVariables;
        /// <summary>
        /// The company entity charged or refunded by UpgradeSquare, DestroySquare, AddBlimp,
        /// RemoveBlimp and AddRoute, and whose company DoUpdate reads for a depot whose owner has
        /// none.
        /// </summary>
        private Entity player;
        /// <summary>
        /// Stays null until RegisterPathSystem is called.
        /// </summary>
        private PathFindingSystem pathSystem;
        /// <summary>
        /// Time of the previous DoUpdate, or of construction before the first one; DoUpdate turns
        /// the gap into the deltatime that scales spawns, research and upkeep.
        /// </summary>
        private float lastTime = 0f;

        /// <summary>
        /// Pending timed events keyed by due time, for drones, blimps and blips alike;
        /// DoDroneUpdate tells them apart by which pool the entity is in.
        /// </summary>
        private NativePriorityQueue<Entity> scheduleQueue;

        /// <summary>
        /// Initial capacity handed to the queue, which is created once in the constructor.
        /// </summary>
        private readonly int queuesize = 64;

        /// <summary>
        /// Fixed seed, so the same sequence of DoUpdate calls draws the same drone targets in every
        /// run.
        /// </summary>
        private Unity.Mathematics.Random random = new Unity.Mathematics.Random(839198);

        /// <summary>
        /// Stores every pool and service as given and creates nothing in the world; the only work
        /// beyond that is starting the clock and allocating the queue.
        /// </summary>
        public DepotSystem(
            ComponentPool<DepotComponent> depotPool, 
            ComponentPool<PositionComponent> positionPool, 
            ComponentPool<RoadComponent> roadPool, 
            ComponentPool<TrajectoryComponent> trajectoryPool, 
            ComponentPool<MeshRendererComponent> meshPool,
            ComponentPool<MeshRendererComponent> meshPoolFaded,
            ComponentPool<MeshRendererComponent> blipPool,
            ComponentPool<MeshRendererComponent> meshPoolBlimps,
            ComponentPool<PathComponent> pathPool,
            ListComponentPool<PathNodeElement> pathListPool,
            ComponentPool<DroneComponent> dronePool,
            ComponentPool<CompanyComponent> companyPool,
            ComponentPool<BlimpComponent> blimpPool,
            ComponentPool<RouteComponent> routePool,
            ListComponentPool<BlimpElement> blimpListPool,
            ListComponentPool<RouteElement> routeListPool,
            ListComponentPool<DepotSquareElement> squareListPool,
            ComponentPool<LineRendererComponent> linePool,
            GameplayVariables gameplayVariables,
            Entity player,
            World world
        ) {
            this.depotPool = depotPool;
            this.positionPool = positionPool;
            this.roadPool = roadPool;
            this.trajectoryPool = trajectoryPool;
            this.meshPool = meshPool;
            this.meshPoolFaded = meshPoolFaded;
            this.blipPool = blipPool;
            this.meshPoolBlimps = meshPoolBlimps;
            this.pathPool = pathPool;
            this.pathListPool = pathListPool;
            this.dronePool = dronePool;
            this.companyPool = companyPool;
            this.blimpPool = blimpPool;
            this.routePool = routePool;
            this.blimpListPool = blimpListPool;
            this.routeListPool = routeListPool;
            this.squareListPool = squareListPool;
            this.linePool = linePool;
            this.world = world;

            this.gameplayVariables = gameplayVariables;
            this.player = player;

            // Starting the clock here makes the first DoUpdate charge upkeep and accrue spawns for
            // the time since construction, not since zero.
            lastTime = Time.time;

            // Persistent allocation lasts across frames and is released only by Dispose, which
            // must be called once this system is no longer used.
            scheduleQueue = new NativePriorityQueue<Entity>(queuesize, Allocator.Persistent);
        }
        /// <summary>
        /// Must be called before DoUpdate spawns a drone or DoDroneUpdate handles a delivery, since
        /// both call ScheduleComponent on this reference.
        /// </summary>
        public void RegisterPathSystem(PathFindingSystem pathSystem) {
            this.pathSystem = pathSystem;
        }

        /// <summary>
        /// Frees the native queue; ScheduleDroneUpdate and DoDroneUpdate must not be called after
        /// this.
        /// </summary>
        public void Dispose() {
            scheduleQueue.Dispose();
        }

        /// <summary>
        /// The deadline uses the same clock as the time later passed to DoDroneUpdate, which acts
        /// on the entity only once the deadline is strictly earlier than that time.
        /// </summary>
        public void ScheduleDroneUpdate(Entity drone, float deadline) {
            scheduleQueue.Push(drone, deadline);
        }

        /// <summary>
        /// Sells the depot at component index id to buyer when buyer's company can pay. Money equal
        /// to the price is enough, so a company holding exactly the price ends at zero. On failure
        /// only a log line is written and nothing is changed.
        /// </summary>
        public void BuyDepot(int id, Entity buyer) {
            ComponentAccessor<DepotComponent> depotAccess = depotPool.GetComponents();

            // id is the depot's component index, the same value PopulateData reports as
            // DepotData.id.
            DepotComponent depotData = depotAccess.Read(new ComponentIndex<DepotComponent>(id));

            IndexReader<CompanyComponent> companyIndices = companyPool.GetIndices();

            ComponentIndex<CompanyComponent> buyerIndex = companyIndices.Read(buyer);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            CompanyComponent company = companyAccess.Read(buyerIndex);

            // Example: price 500 and money 620 pass and leave 120; money 499 fails and both
            // components stay as they were.
            if (company.money >= depotData.price)
            {
                depotData.owner = buyer;

                depotAccess.Write(new ComponentIndex<DepotComponent>(id), depotData);

                company.money -= depotData.price;
                companyAccess.Write(buyerIndex, company);
            }
            else 
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Raises one square of a depot by a level, paid by the player's company, costing the build
        /// price of the square's type again for each level. A square can only go as high as the
        /// company's researched level for its type, so finishing research is what unlocks the next
        /// upgrade.
        /// </summary>
        public void UpgradeSquare(int id) {
            ListComponentAccessor<DepotSquareElement> access = squareListPool.GetComponents();

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentIndex<CompanyComponent> playerIndex = companyPool.GetIndices().Read(player);

            // Square ids are depot index times 128 plus the square's list position, as
            // PopulateData builds them; for example id 385 decodes to list 3, position 1. The
            // upper part is used directly as the square list's component index.
            ComponentIndex<DepotSquareElement> depotCompIndex = new ComponentIndex<DepotSquareElement>(id / 128);

            int depotElemIndex = id % 128;

            DepotSquareElement elem = access.Read(depotCompIndex, depotElemIndex);

            CompanyComponent companyComponent = companyAccess.Read(playerIndex);

            // Each type checks the level cap first and money second, so a capped square logs the
            // cap message even when the company could not pay either.
            switch (elem.type) {
                case SquareType.Empty:
                    Debug.Log("Cannot upgrade empty square");
                    break;
                case SquareType.Dps:
                    // Example: with dpsLevel 2 a square at level 1 may go to 2; at level 2 the
                    // check fails and the square keeps its level.
                    if (elem.level < companyComponent.dpsLevel)
                    {
                        if (companyComponent.money >= gameplayVariables.dpsGeneratorPrice)
                        {
                            elem.level++;
                            companyComponent.money -= gameplayVariables.dpsGeneratorPrice;
                        }
                        else
                        {
                            Debug.Log("Not enough money");
                        }
                    }
                    else 
                    {
                        Debug.Log("Already at max level allowed by technologgy");
                    }
                    break;
                case SquareType.BlimpDps:
                    // Blimp squares are capped by bpsLevel and priced by blimpBpsGeneratorPrice,
                    // the counterparts of the DPS pair above.
                    if (elem.level < companyComponent.bpsLevel)
                    {
                        if (companyComponent.money >= gameplayVariables.blimpBpsGeneratorPrice)
                        {
                            elem.level++;
                            companyComponent.money -= gameplayVariables.blimpBpsGeneratorPrice;
                        }
                        else
                        {
                            Debug.Log("Not enough money");
                        }
                    }
                    else
                    {
                        Debug.Log("Already at max level allowed by technologgy");
                    }
                    break;
                case SquareType.Research:
                    if (elem.level < companyComponent.researchLevel)
                    {
                        if (companyComponent.money >= gameplayVariables.researchGeneratorPrice)
                        {
                            elem.level++;
                            companyComponent.money -= gameplayVariables.researchGeneratorPrice;
                        }
                        else
                        {
                            Debug.Log("Not enough money");
                        }
                    }
                    else
                    {
                        Debug.Log("Already at max level allowed by technologgy");
                    }
                    break;
            }

            // Both writes run on every path, including the empty and failure cases, where they
            // store the values unchanged.
            access.Write(depotCompIndex, depotElemIndex, elem);

            companyAccess.Write(playerIndex, companyComponent);
        }
        /// <summary>
        /// Turns one square of a depot back to empty, decoding id the same way as UpgradeSquare.
        /// The refund goes to the player's company whoever owns the depot.
        /// </summary>
        public void DestroySquare(int id) {
            ListComponentAccessor<DepotSquareElement> access = squareListPool.GetComponents();

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentIndex<CompanyComponent> playerIndex = companyPool.GetIndices().Read(player);

            ComponentIndex<DepotSquareElement> depotCompIndex = new ComponentIndex<DepotSquareElement>(id / 128);

            int depotElemIndex = id % 128;

            DepotSquareElement elem = access.Read(depotCompIndex, depotElemIndex);

            CompanyComponent companyComponent = companyAccess.Read(playerIndex);

            switch (elem.type) {
                case SquareType.Empty:
                    Debug.Log("Cannot destroy empty square");
                    break;
                case SquareType.Dps:
                case SquareType.BlimpDps:
                case SquareType.Research:
                    // Destroying a generator refunds the price of its type.
                    companyComponent.money += elem.type == SquareType.BlimpDps ? gameplayVariables.blimpBpsGeneratorPrice : elem.type == SquareType.Research ? gameplayVariables.researchGeneratorPrice : gameplayVariables.dpsGeneratorPrice;
                    // Levels bought through UpgradeSquare are not paid back; the square returns to
                    // the empty state that the Build methods look for.
                    elem.type = SquareType.Empty;
                    elem.level = 0;
                    break;
            }

            access.Write(depotCompIndex, depotElemIndex, elem);

            companyAccess.Write(playerIndex, companyComponent);
        }
        /// <summary>
        /// Places a DPS generator in the first empty square of the depot at index id, paid by the
        /// depot's owner rather than the player. The same id serves as the depot's component index
        /// and as its square list's index.
        /// </summary>
        public void BuildDPS(int id) {
            ListComponentAccessor<DepotSquareElement> access = squareListPool.GetComponents();

            ComponentAccessor<DepotComponent> depotAccess = depotPool.GetComponents();

            ComponentIndex<DepotComponent> depotIndex = new ComponentIndex<DepotComponent>(id);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentIndex<DepotSquareElement> depotCompIndex = new ComponentIndex<DepotSquareElement>(id);

            DepotComponent depotData = depotAccess.Read(depotIndex);

            ComponentIndex<CompanyComponent> buyerIndex = companyPool.GetIndices().Read(depotData.owner);

            CompanyComponent company = companyAccess.Read(buyerIndex);

            // The money check comes before the search, so a company with enough money but no empty
            // square buys nothing and is not charged.
            if (gameplayVariables.dpsGeneratorPrice <= company.money)
            {
                // Scanning from position 0 fills the lowest free slot, and break stops after one
                // placement, so at most one generator is built per call.
                for (int i = 0; i < access.GetListLength(depotCompIndex); i++) 
                {
                    if (access.Read(depotCompIndex, i).type == SquareType.Empty) {
                        access.Write(depotCompIndex, i, new DepotSquareElement() {
                            level = 0, type = SquareType.Dps
                        });

                        company.money -= gameplayVariables.dpsGeneratorPrice;

                        companyAccess.Write(buyerIndex, company);

                        break;
                    }
                }

                // The depot component itself is not changed here; it is written back as it was
                // read.
                depotAccess.Write(depotIndex, depotData);
            }
            else
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Same flow as BuildDPS, placing a BlimpDps square priced at blimpBpsGeneratorPrice in the
        /// first empty slot and charging the depot's owner.
        /// </summary>
        public void BuildBPS(int id) {
            ListComponentAccessor<DepotSquareElement> access = squareListPool.GetComponents();

            ComponentAccessor<DepotComponent> depotAccess = depotPool.GetComponents();

            ComponentIndex<DepotComponent> depotIndex = new ComponentIndex<DepotComponent>(id);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentIndex<DepotSquareElement> depotCompIndex = new ComponentIndex<DepotSquareElement>(id);

            DepotComponent depotData = depotAccess.Read(depotIndex);

            ComponentIndex<CompanyComponent> buyerIndex = companyPool.GetIndices().Read(depotData.owner);

            CompanyComponent company = companyAccess.Read(buyerIndex);

            if (gameplayVariables.blimpBpsGeneratorPrice <= company.money)
            {
                for (int i = 0; i < access.GetListLength(depotCompIndex); i++)
                {
                    DepotSquareElement e = access.Read(depotCompIndex, i);
                    if (e.type == SquareType.Empty)
                    {
                        access.Write(depotCompIndex, i, new DepotSquareElement()
                        {
                            level = 0,
                            type = SquareType.BlimpDps
                        });

                        company.money -= gameplayVariables.blimpBpsGeneratorPrice;

                        companyAccess.Write(buyerIndex, company);

                        break;
                    }
                }

                depotAccess.Write(depotIndex, depotData);
            }
            else
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Same flow as BuildDPS for a Research square priced at researchGeneratorPrice.
        /// </summary>
        public void BuildResearch(int id) {
            ListComponentAccessor<DepotSquareElement> access = squareListPool.GetComponents();

            ComponentAccessor<DepotComponent> depotAccess = depotPool.GetComponents();

            ComponentIndex<DepotComponent> depotIndex = new ComponentIndex<DepotComponent>(id);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentIndex<DepotSquareElement> depotCompIndex = new ComponentIndex<DepotSquareElement>(id);

            DepotComponent depotData = depotAccess.Read(depotIndex);

            ComponentIndex<CompanyComponent> buyerIndex = companyPool.GetIndices().Read(depotData.owner);

            CompanyComponent company = companyAccess.Read(buyerIndex);

            if (gameplayVariables.researchGeneratorPrice <= company.money)
            {
                for (int i = 0; i < access.GetListLength(depotCompIndex); i++)
                {
                    if (access.Read(depotCompIndex, i).type == SquareType.Empty)
                    {
                        access.Write(depotCompIndex, i, new DepotSquareElement()
                        {
                            level = 0,
                            type = SquareType.Research
                        });

                        company.money -= gameplayVariables.researchGeneratorPrice;

                        companyAccess.Write(buyerIndex, company);

                        break;
                    }
                }

                depotAccess.Write(depotIndex, depotData);
            }
            else
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Buys one more blimp for an existing route, paid by the player. route is the route
        /// entity's ID as PopulateData reports it, and CreateBlimp parks the new blimp at the
        /// route's home.
        /// </summary>
        public void AddBlimp(int route) {
            ComponentIndex<CompanyComponent> playerIndex = companyPool.GetIndices().Read(this.player);

            ComponentAccessor<CompanyComponent> company = companyPool.GetComponents();

            CompanyComponent player = company.Read(playerIndex);

            if (gameplayVariables.blimpPrice <= player.money)
            {
                Entity route_entity = new Entity(route);

                // The blimp is created before the money is taken; both happen only when the price
                // check passes.
                CreateBlimp(route_entity, Time.time);

                player.money -= gameplayVariables.blimpPrice;
                company.Write(playerIndex, player);
            }
            else
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Sells one blimp off a route, refunding blimpPrice to the player before anything is
        /// removed. With one blimp left the whole route goes with it; otherwise a single blimp is
        /// chosen and destroyed, preferring blimps whose outgoing is 0.
        /// </summary>
        public void RemoveBlimp(int route) {
            Entity route_entity = new Entity(route);

            ComponentIndex<RouteComponent> route_index = routePool.GetIndices().Read(route_entity);

            ComponentAccessor<RouteComponent> routeaccess = routePool.GetComponents();

            RouteComponent route_component = routeaccess.Read(route_index);

            ComponentIndex<BlimpElement> blimpelemindex = blimpListPool.GetIndices().Read(route_entity);

            // Routes are listed on their home depot, so the home's list is where the route's entry
            // has to be removed.
            ComponentIndex<RouteElement> routeelemindex = routeListPool.GetIndices().Read(route_component.home);

            ListComponentAccessor<BlimpElement> blimps = blimpListPool.GetComponents();

            ListComponentAccessor<RouteElement> routes = routeListPool.GetComponents();

            ComponentIndex<CompanyComponent> playerindex = companyPool.GetIndices().Read(player);

            ComponentAccessor<CompanyComponent> company = companyPool.GetComponents();

            CompanyComponent player_component = company.Read(playerindex);

            int numblimps = blimps.GetListLength(blimpelemindex);

            player_component.money += gameplayVariables.blimpPrice;

            company.Write(playerindex, player_component);

            // Selling the last blimp also deletes the route: its entry in the home list, its blimp
            // list, its route and line components and the route entity.
            if (numblimps <= 1)
            {
                for (int i = 0; i < routes.GetListLength(routeelemindex); i++)
                {
                    if (routes.Read(routeelemindex, i).entity == route_entity)
                    {
                        routes.RemoveElement(routeelemindex, i);

                        break;
                    }
                }

                // Any deliveries aboard this blimp are lost with it; they were already taken from
                // the home depot's stock when DoUpdate loaded them.
                Entity blimp = blimps.Read(blimpelemindex, 0).entity;

                blimpPool.DestroyComponent(blimp);
                meshPoolBlimps.DestroyComponent(blimp);
                trajectoryPool.DestroyComponent(blimp);
                positionPool.DestroyComponent(blimp);

                blimpListPool.DestroyListComponent(route_entity);
                routePool.DestroyComponent(route_entity);
                linePool.DestroyComponent(route_entity);
                world.DestroyEntity(route_entity);
            }
            else 
            {
                int n = blimps.GetListLength(blimpelemindex);
                ComponentAccessor<BlimpComponent> blimpaccessor = blimpPool.GetComponents();
                for (int i = 0; i < n; i++) {
                    Entity entity = blimps.Read(blimpelemindex, i).entity;

                    ComponentIndex<BlimpComponent> idx = blimpPool.GetIndices().Read(entity);

                    BlimpComponent blimpcomp = blimpaccessor.Read(idx);

                    // An idle blimp is removed first: one that is at home with nothing aboard.
                    // Next comes any blimp that is not outgoing, and otherwise the first in the
                    // list that is not the loading blimp.
                    if (blimpcomp.outgoing == 0 && blimpcomp.loadedDeliveries == 0) {
                        // Within this class outgoing drops to 0 only when a blimp unloads at the
                        // destination in DoDroneUpdate, which also sets its cargo to 0, so a match
                        // here is a blimp on its return leg.
                        blimps.RemoveElement(blimpelemindex, i);

                        blimpPool.DestroyComponent(entity);
                        meshPoolBlimps.DestroyComponent(entity);
                        trajectoryPool.DestroyComponent(entity);
                        positionPool.DestroyComponent(entity);

                        return;
                    }
                }

                // Second pass takes the first blimp whose outgoing is 0, whatever its cargo.
                for (int i = 0; i < n; i++)
                {
                    Entity entity = blimps.Read(blimpelemindex, i).entity;

                    ComponentIndex<BlimpComponent> idx = blimpPool.GetIndices().Read(entity);

                    BlimpComponent blimpcomp = blimpaccessor.Read(idx);

                    if (blimpcomp.outgoing == 0)
                    {
                        blimps.RemoveElement(blimpelemindex, i);

                        blimpPool.DestroyComponent(entity);
                        meshPoolBlimps.DestroyComponent(entity);
                        trajectoryPool.DestroyComponent(entity);
                        positionPool.DestroyComponent(entity);

                        return;
                    }
                }

                // The loading blimp is kept, so the route never holds a removed loader.
                int first = blimps.Read(blimpelemindex, 0).entity == route_component.loadingBlimp ? 1 : 0;

                // This branch runs with two or more blimps, so position 1 always exists when the
                // loader at position 0 is skipped.
                Entity blimp = blimps.Read(blimpelemindex, first).entity;

                // The removed blimp may still have a queue entry pending; DoDroneUpdate acts on an
                // entry only when its entity still has a drone, blimp or blip component.
                blimps.RemoveElement(blimpelemindex, first);

                blimpPool.DestroyComponent(blimp);
                meshPoolBlimps.DestroyComponent(blimp);
                trajectoryPool.DestroyComponent(blimp);
                positionPool.DestroyComponent(blimp);
            }
        }
        /// <summary>
        /// Buys a blimp for the route from depot home to depot destination, both given as depot
        /// component indices and both owned by the player. The route is created on first use; later
        /// calls for the same pair only add a blimp. Either way the cost is one blimpPrice, and a
        /// failed check changes nothing.
        /// </summary>
        public void AddRoute(int home, int destination) {
            ComponentIndex<CompanyComponent> playerIndex = companyPool.GetIndices().Read(this.player);

            ComponentAccessor<CompanyComponent> company = companyPool.GetComponents();

            CompanyComponent player = company.Read(playerIndex);

            if (gameplayVariables.blimpPrice <= player.money)
            {
                ComponentAccessor<DepotComponent> depots = depotPool.GetComponents();

                ListComponentAccessor<RouteElement> route_list = routeListPool.GetComponents();

                ComponentIndex<DepotComponent> home_idx = new ComponentIndex<DepotComponent>(home);

                ComponentIndex<DepotComponent> dest_idx = new ComponentIndex<DepotComponent>(destination);

                DepotComponent home_depot = depots.Read(home_idx);

                DepotComponent dest_depot = depots.Read(dest_idx);

                Entity home_entity = depotPool.GetEntities().Read(home_idx);

                ComponentIndex<RouteElement> route_list_idx = routeListPool.GetIndices().Read(home_entity);

                // Both depots must be the player's. When the route already exists, another blimp
                // is added to it.
                if (home_depot.owner == this.player && dest_depot.owner == this.player)
                {
                    // Money is taken before the route is found or made; the blimp itself is added
                    // at the end of this branch.
                    player.money -= gameplayVariables.blimpPrice;

                    company.Write(playerIndex, player);

                    Entity dest_entity = depotPool.GetEntities().Read(dest_idx);

                    bool found_already = false;

                    Entity current_route = Entity.Null;

                    // A route with the same destination is reused; routes are directed, so one
                    // running from destination back to home is not a match.
                    for (int i = 0; i < route_list.GetListLength(route_list_idx); i++)
                    {
                        current_route = route_list.Read(route_list_idx, i).entity;
                        ComponentAccessor<RouteComponent> routes = routePool.GetComponents();

                        ComponentIndex<RouteComponent> route_c_idx = routePool.GetIndices().Read(current_route);

                        RouteComponent route = routes.Read(route_c_idx);

                        if (route.destination == dest_entity)
                        {
                            found_already = true;

                            break;
                        }
                    }

                    // With no match, current_route still holds the last route examined and is
                    // replaced here by a new entity.
                    if (!found_already)
                    {
                        current_route = world.CreateEntity();

                        ComponentAccessor<PositionComponent> positions = positionPool.GetComponents();

                        IndexReader<PositionComponent> positionIndices = positionPool.GetIndices();

                        PositionComponent a = positions.Read(positionIndices.Read(home_entity));
                        PositionComponent b = positions.Read(positionIndices.Read(dest_entity));

                        // distance is the straight-line distance between the two depot positions;
                        // blimp travel time is this distance over blimpSpeed, and PopulateData
                        // shows it times 0.01.
                        RouteComponent route_component = new RouteComponent()
                        {
                            home = home_entity,
                            destination = dest_entity,
                            distance = math.distance(a.position, b.position)
                        };

                        LineRendererComponent line_component = new LineRendererComponent()
                        {
                            positionA = a.position,
                            positionB = b.position
                        };

                        routePool.CreateComponent(route_component, current_route);
                        linePool.CreateComponent(line_component, current_route);
                        // The blimp list must exist before CreateBlimp, which appends the route's
                        // first blimp to it.
                        blimpListPool.CreateListComponent(current_route, 0);

                        route_list.Append(route_list_idx, new RouteElement()
                        {
                            entity = current_route
                        });

                        // home_depot is written back as read; the new route is recorded in the
                        // home's route list, not in the depot component.
                        depots.Write(home_idx, home_depot);
                    }

                    // Runs for new and existing routes alike; the blimp becomes the route's loader
                    // when the route has none.
                    CreateBlimp(current_route, Time.time);
                }
                else
                {
                    Debug.Log("Invalid route: Depot not owned");
                }
            }
            else
            {
                Debug.Log("Not enough money");
            }
        }
        /// <summary>
        /// Sets a company's active research field. Ids 0 to 4 match the fields of
        /// PopulateCompanyData and the cases DoUpdate advances, and ushort.MaxValue means none. Any
        /// other value counts as researching for the header and for research square upkeep, yet no
        /// field advances.
        /// </summary>
        public void ChooseResearch(ushort id, Entity company) {
            ComponentAccessor<CompanyComponent> access = companyPool.GetComponents();

            ComponentIndex<CompanyComponent> idx = companyPool.GetIndices().Read(company);

            CompanyComponent component = access.Read(idx);

            component.researching = id;

            access.Write(idx, component);
        }
        /// <summary>
        /// Fills the header and the research panel for one company. Research values use the
        /// company's levels with the same formulas DoUpdate applies, and the per-second totals are
        /// sums over that company's depots as DoUpdate last left them.
        /// </summary>
        public void PopulateCompanyData(out CityHeaderData header, out ResearchData research, Entity player) {
            ComponentIndex<CompanyComponent> companyIndex = companyPool.GetIndices().Read(player);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            CompanyComponent company = companyAccess.Read(companyIndex);

            // The array is indexed by research id 0 to 4, the ids ChooseResearch stores and
            // DoUpdate switches on; the fields are filled out of order below, but each sits at its
            // own id.
            research = new ResearchData()
            {
                fields = new ResearchFieldData[5]
                {
                    new ResearchFieldData(),
                    new ResearchFieldData(),
                    new ResearchFieldData(),
                    new ResearchFieldData(),
                    new ResearchFieldData()
                }
            };

            research.fields[3].id = 3;
            research.fields[3].name = "Increase Drone Range";
            // Range is kept in world units and shown times 0.01 as km. Example: baseDroneRange
            // 500, droneRangePerLevel 100 and level 2 give 700, shown as 7km, and the next level
            // shows 8km.
            research.fields[3].curValue = ((company.droneRangeLevel * gameplayVariables.droneRangePerLevel + gameplayVariables.baseDroneRange) * 0.01f) + "km";
            research.fields[3].nextValue = (((company.droneRangeLevel + 1) * gameplayVariables.droneRangePerLevel + gameplayVariables.baseDroneRange) * 0.01f) + "km";
            research.fields[3].curResearch = company.droneRangeResearch;
            // Research cost grows geometrically with level. Example: base 60 and exponent 1.5 at
            // level 2 give 60 × 2.25 = 135.
            research.fields[3].goalResearch = gameplayVariables.baseRangeResearchTime * math.pow(gameplayVariables.rangeResearchExponent, company.droneRangeLevel);
            research.fields[3].isActive = company.researching == 3;
            
            research.fields[0].id = 0;
            research.fields[0].name = "Increase DPS Generator Max";
            // Shows the output of a DPS square at the highest level the company allows, since
            // UpgradeSquare lets a square reach dpsLevel. Example: baseDPS 2, DPSPerLevel 1 and
            // dpsLevel 3 give 5 now and 6 after the next level.
            research.fields[0].curValue = (company.dpsLevel * gameplayVariables.DPSPerLevel + gameplayVariables.baseDPS) + "";
            research.fields[0].nextValue = ((1 + company.dpsLevel )* gameplayVariables.DPSPerLevel + gameplayVariables.baseDPS) + "";
            research.fields[0].curResearch = company.dpsResearch;
            research.fields[0].goalResearch = gameplayVariables.baseDPSResearchTime * math.pow(gameplayVariables.dpsResearchExponent, company.dpsLevel);
            research.fields[0].isActive = company.researching == 0;

            research.fields[1].id = 1;
            research.fields[1].name = "Increase Blimp DPS Generator Max";
            research.fields[1].curValue = (company.bpsLevel * gameplayVariables.BlimpDPSPerLevel + gameplayVariables.baseBlimpDPS) + "";
            research.fields[1].nextValue = ((1 + company.bpsLevel) * gameplayVariables.BlimpDPSPerLevel + gameplayVariables.baseBlimpDPS) + "";
            research.fields[1].curResearch = company.bpsResearch;
            research.fields[1].goalResearch = gameplayVariables.baseBpsResearchTime * math.pow(gameplayVariables.bpsResearchExponent, company.bpsLevel);
            research.fields[1].isActive = company.researching == 1;

            research.fields[2].id = 2;
            research.fields[2].name = "Increase Research Generator Max";
            research.fields[2].curValue = (company.researchLevel * gameplayVariables.researchSpeedPerLevel + gameplayVariables.baseResearchSpeed) + "";
            research.fields[2].nextValue = ((company.researchLevel + 1) * gameplayVariables.researchSpeedPerLevel + gameplayVariables.baseResearchSpeed) + "";
            research.fields[2].curResearch = company.researchResearch;
            research.fields[2].goalResearch = gameplayVariables.baseRpsResearchTime * math.pow(gameplayVariables.rpsResearchExponent, company.researchLevel);
            research.fields[2].isActive = company.researching == 2;

            research.fields[4].id = 4;
            research.fields[4].name = "Increase Blimp Capacity";
            research.fields[4].curValue = (company.blimpCapacityLevel * gameplayVariables.blimpCapacityPerLevel + gameplayVariables.baseBlimpCapacity) + "";
            research.fields[4].nextValue = ((1 + company.blimpCapacityLevel) * gameplayVariables.blimpCapacityPerLevel + gameplayVariables.baseBlimpCapacity) + "";
            research.fields[4].curResearch = company.blimpCapacityResearch;
            research.fields[4].goalResearch = gameplayVariables.baseCapacityResearchTime * math.pow(gameplayVariables.capacityResearchExponent, company.blimpCapacityLevel);
            research.fields[4].isActive = company.researching == 4;

            // Totals cover only depots whose owner is this company entity; each depot's figures
            // are those DoUpdate computed on its last pass, including the zeroing of localDps for
            // a depot with neither suppliers nor stock.
            float dps = 0, bps = 0, rps = 0, upkeep = 0;

            ComponentAccessor<DepotComponent> depots = depotPool.GetComponents();

            foreach (DepotComponent depot in depots) {
                if (depot.owner == player) {
                    dps += depot.localDps;
                    bps += depot.bps;
                    rps += depot.rps;
                    upkeep += depot.upkeep;
                }
            }

            // Progress is the active field's research over that field's current goal, and stays 0
            // when nothing, or an id outside 0 to 4, is being researched.
            float progress = 0.0f;

            switch (company.researching) {
                case 3:
                    progress = company.droneRangeResearch / (gameplayVariables.baseRangeResearchTime * math.pow(gameplayVariables.rangeResearchExponent, company.droneRangeLevel));
                    break;
                case 0:
                    progress = company.dpsResearch / (gameplayVariables.baseDPSResearchTime * math.pow(gameplayVariables.dpsResearchExponent, company.dpsLevel));
                    break;
                case 1:
                    progress = company.bpsResearch / (gameplayVariables.baseBpsResearchTime * math.pow(gameplayVariables.bpsResearchExponent, company.bpsLevel));
                    break;
                case 2:
                    progress = company.researchResearch / (gameplayVariables.baseRpsResearchTime * math.pow(gameplayVariables.rpsResearchExponent, company.researchLevel));
                    break;
                case 4:
                    progress = company.blimpCapacityResearch / (gameplayVariables.baseCapacityResearchTime * math.pow(gameplayVariables.capacityResearchExponent, company.blimpCapacityLevel));
                    break;
            }

            // money is truncated toward zero for the header, so 12.9 shows as 12. profitPerSec is
            // drones per second minus upkeep because DoDroneUpdate pays 1 money for each delivered
            // drone.
            header = new CityHeaderData()
            {
                money = (int)company.money,
                isResearching = company.researching < ushort.MaxValue,
                profitPerSec = dps - upkeep,
                dronesPerSec = dps,
                researchPerSec = rps,
                researchProgress = progress
            };
        }
        /// <summary>
        /// Builds one DepotData per depot, placed at the depot's component index, with its squares
        /// and routes. The ids written here are the ones the action methods take: depot index for
        /// BuyDepot, the Build methods and AddRoute, square id for UpgradeSquare and DestroySquare,
        /// route entity ID for AddBlimp and RemoveBlimp.
        /// </summary>
        public void PopulateData(out DepotData[] depotData, Entity player) {
            // Sized by the pool's length and indexed by each depot's index value, so every depot
            // index has to be below that length.
            depotData = new DepotData[depotPool.Length];

            ComponentIndex<CompanyComponent> companyIndex = companyPool.GetIndices().Read(player);

            ComponentAccessor<CompanyComponent> companyAccess = companyPool.GetComponents();

            ComponentAccessor<BlimpComponent> blimpAccess = blimpPool.GetComponents();

            CompanyComponent company = companyAccess.Read(companyIndex);

            foreach (ComponentIndex<DepotComponent> depotIndex in depotPool)
            {
                Entity depotEntity = depotPool.GetEntities().Read(depotIndex);

                ComponentIndex<PositionComponent> posIndex = positionPool.GetIndices().Read(depotEntity);

                ComponentAccessor<DepotComponent> access = depotPool.GetComponents();

                PositionComponent pos = positionPool.GetComponents().Read(posIndex);

                DepotComponent depot = access.Read(depotIndex);

                ComponentIndex<DepotSquareElement> squareListIndex = squareListPool.GetIndices().Read(depotEntity);

                depotData[depotIndex.value] = new DepotData();
                depotData[depotIndex.value].id = (uint)depotIndex.value;
                depotData[depotIndex.value].name = "Depot #" + depotIndex.value;
                depotData[depotIndex.value].isOwned = depot.owner == player;
                depotData[depotIndex.value].hasSuppliers = depot.hasSuppliers > 0;
                depotData[depotIndex.value].lotsInRange = depot.lotsinrange;
                depotData[depotIndex.value].squares = new SquareData[squareListIndex.value];
                depotData[depotIndex.value].price = depot.price;
                // x and z of the world position are taken, giving a position on the ground plane.
                depotData[depotIndex.value].position = new Vector2(pos.position.x, pos.position.z);
                depotData[depotIndex.value].availableDps = depot.availableDeliveries;
                depotData[depotIndex.value].generatedDps = depot.generatedDps;
                // Demand is the cap DoUpdate puts on localDps: lots in range times demandPerLot.
                depotData[depotIndex.value].demandDps = depot.lotsinrange * gameplayVariables.demandPerLot;
                depotData[depotIndex.value].localDps = depot.localDps;
                depotData[depotIndex.value].blimpDps = depot.bps;
                depotData[depotIndex.value].rps = depot.rps;
                depotData[depotIndex.value].upkeep = depot.upkeep;

                ListComponentAccessor<DepotSquareElement> squares = squareListPool.GetComponents();

                int numSquares = squares.GetListLength(squareListIndex);

                depotData[depotIndex.value].squares = new SquareData[numSquares];

                for (int i = 0; i < numSquares; ++i)
                {
                    DepotSquareElement elem = squares.Read(squareListIndex, i);

                    // The square id encoding read back by UpgradeSquare and DestroySquare; it
                    // round-trips only while a depot has fewer than 128 squares. Example: depot 3,
                    // square 5 gives 389.
                    depotData[depotIndex.value].squares[i].id = (uint)(depotIndex.value * 128 + i);
                    depotData[depotIndex.value].squares[i].type = elem.type;

                    switch (elem.type)
                    {
                        case SquareType.Empty:
                            break;
                        case SquareType.Dps:
                            // Power is the square's own output at its level, the same amount
                            // DoUpdate adds for it.
                            depotData[depotIndex.value].squares[i].power = gameplayVariables.baseDPS + elem.level * gameplayVariables.DPSPerLevel;
                            break;
                        case SquareType.BlimpDps:
                            depotData[depotIndex.value].squares[i].power = gameplayVariables.baseBlimpDPS + elem.level * gameplayVariables.BlimpDPSPerLevel;
                            break;
                        case SquareType.Research:
                            depotData[depotIndex.value].squares[i].power = gameplayVariables.baseResearchSpeed + elem.level * gameplayVariables.researchSpeedPerLevel;
                            break;
                    }
                }

                ComponentIndex<RouteElement> routeIndex = routeListPool.GetIndices().Read(depotEntity);

                ListComponentAccessor<RouteElement> routes = routeListPool.GetComponents();

                ListComponentAccessor<BlimpElement> blimpsList = blimpListPool.GetComponents();

                IndexReader<BlimpElement> blimpElementIndices = blimpListPool.GetIndices();

                int n = routes.GetListLength(routeIndex);

                depotData[depotIndex.value].routes = new RouteData[n];

                for (int i = 0; i < n; i++) {
                    Entity route = routes.Read(routeIndex, i).entity;

                    ComponentIndex<RouteComponent> routeCompIndex = routePool.GetIndices().Read(route);

                    RouteComponent routeComponent = routePool.GetComponents().Read(routeCompIndex);

                    IndexReader<BlimpComponent> blimpIndices = blimpPool.GetIndices();

                    float loaded = 0;

                    int numDocked = 0;

                    // Cargo shown for a route is the loader's, and the loader counts as docked
                    // only while the home depot's bps is above 0, which DoUpdate sets to 0 for a
                    // depot with neither suppliers nor stock.
                    if (blimpIndices.HasComponent(routeComponent.loadingBlimp))
                    {
                        ComponentIndex<BlimpComponent> loadingIdx = blimpIndices.Read(routeComponent.loadingBlimp);

                        loaded = blimpPool.GetComponents().Read(loadingIdx).loadedDeliveries;

                        if (depot.bps > 0){
                            numDocked++;
                        }
                    }

                    ComponentIndex<BlimpElement> blimpElemIndex = blimpElementIndices.Read(route);

                    for (int k = 0; k < blimpsList.GetListLength(blimpElemIndex); k++)
                    {
                        Entity blimp = blimpsList.Read(blimpElemIndex, k).entity;

                        ComponentIndex<BlimpComponent> idx = blimpIndices.Read(blimp);

                        BlimpComponent component = blimpAccess.Read(idx);

                        // Outgoing with nothing aboard is how DoUpdate recognises a blimp waiting
                        // at home, the same test it uses to pick the next loader.
                        if (component.outgoing > 0 && component.loadedDeliveries == 0)
                        {
                            numDocked++;
                        }
                    }

                    // The route entity's ID, as AddBlimp and RemoveBlimp expect; destinationId is
                    // the destination's depot index, as AddRoute expects.
                    depotData[depotIndex.value].routes[i].id = (uint)routeListPool.GetComponents().Read(routeIndex, i).entity.ID;
                    depotData[depotIndex.value].routes[i].destinationId = (uint)depotPool.GetIndices().Read(routeComponent.destination).value;
                    depotData[depotIndex.value].routes[i].destinationName = "Depot #" + depotPool.GetIndices().Read(routeComponent.destination).value;
                    depotData[depotIndex.value].routes[i].currentlyLoaded = loaded;
                    // Capacity follows the viewing company's level, by the same formula DoUpdate
                    // compares a loader's cargo against for the depot's owner.
                    depotData[depotIndex.value].routes[i].maxCapacity = gameplayVariables.baseBlimpCapacity + company.blimpCapacityLevel * gameplayVariables.blimpCapacityPerLevel;
                    // Distance is shown times 0.01, the same scale as the km figure for drone
                    // range.
                    depotData[depotIndex.value].routes[i].distance = routeComponent.distance * 0.01f;
                    depotData[depotIndex.value].routes[i].numBlimps = blimpListPool.GetComponents().GetListLength(blimpElemIndex);
                    depotData[depotIndex.value].routes[i].numDockedBlimps = numDocked;
                }
            }
        }
        /// <summary>
        /// Handles every queued event that is due, dispatching on which pool the entity belongs to:
        /// drones first, then blimps, then blips. An entity found in none of them is popped and
        /// dropped.
        /// </summary>
        public void DoDroneUpdate(float time) {
            // Entries are popped while the top deadline is strictly before time, so one due
            // exactly at time waits for a later call. Drone and blip events pushed inside this
            // loop lie 1.0 or 0.15 after time, so they are not picked up again in the same call.
            while (scheduleQueue.Length > 0 && scheduleQueue.TopPriority() < time)
            {
                Entity entity = scheduleQueue.Pop();

                // A drone goes through up to three events: it first holds in place for one time
                // unit, then delivers and turns home, and it is removed when a later event finds
                // its path pointing at its home.
                if (dronePool.GetIndices().HasComponent(entity))
                {
                    ComponentIndex<DroneComponent> droneIndex = dronePool.GetIndices().Read(entity);
                    ComponentIndex<PathComponent> pathCompIndex = pathPool.GetIndices().Read(entity);

                    ComponentAccessor<DroneComponent> droneAccess = dronePool.GetComponents();
                    DroneComponent drone = droneAccess.Read(droneIndex);

                    ComponentAccessor<PathComponent> pathAccess = pathPool.GetComponents();
                    PathComponent path = pathPool.GetComponents().Read(pathCompIndex);

                    // A path destination equal to home means the drone was sent back after
                    // delivering, or was sent to its own depot because no road node lay in range;
                    // either way it is removed here without pay.
                    if (drone.home == path.destination)
                    {
                        pathListPool.DestroyListComponent(entity);
                        dronePool.DestroyComponent(entity);
                        pathPool.DestroyComponent(entity);

                        if (meshPoolFaded.GetIndices().HasComponent(entity))
                            meshPoolFaded.DestroyComponent(entity);
                        if (meshPool.GetIndices().HasComponent(entity))
                            meshPool.DestroyComponent(entity);

                        positionPool.DestroyComponent(entity);
                        trajectoryPool.DestroyComponent(entity);

                        world.DestroyEntity(entity);
                    }
                    else 
                    {
                        // First event at the target: mark landing and hold for one unit before the
                        // delivery counts.
                        if (drone.landing == 0)
                        {
                            drone.landing = 1;

                            droneAccess.Write(droneIndex, drone);

                            ScheduleDroneUpdate(entity, time + 1.0f);

                            ComponentAccessor<TrajectoryComponent> trajectoryAccess = trajectoryPool.GetComponents();

                            ComponentIndex<TrajectoryComponent> trajectoryIndex = trajectoryPool.GetIndices().Read(entity);

                            TrajectoryComponent trajectory = trajectoryAccess.Read(trajectoryIndex);

                            // start takes the old end, and end keeps the same position one unit
                            // later, so the trajectory stands still over that unit.
                            trajectory.start = trajectory.end;
                            trajectory.end.w++;

                            trajectoryAccess.Write(trajectoryIndex, trajectory);
                        }
                        else if (meshPool.GetIndices().HasComponent(entity))
                        {
                            // Second event while still in meshPool, so not yet delivered: the
                            // owner of the drone's home depot earns 1 and the drone is turned
                            // around.
                            ComponentIndex<DepotComponent> depotidx = depotPool.GetIndices().Read(drone.home);

                            ComponentAccessor<DepotComponent> depotcomp = depotPool.GetComponents();

                            Entity owner = depotcomp.Read(depotidx).owner;

                            ComponentAccessor<CompanyComponent> accesstoowner = companyPool.GetComponents();

                            ComponentIndex<CompanyComponent> idxcompanyowner = companyPool.GetIndices().Read(owner);

                            CompanyComponent companyowner = accesstoowner.Read(idxcompanyowner);

                            companyowner.money += 1f;

                            accesstoowner.Write(idxcompanyowner, companyowner);

                            // Pointing the path at home and rescheduling it with the path system
                            // sends the drone back; the next event for it then takes the removal
                            // branch above.
                            path.destination = drone.home;

                            pathAccess.Write(pathCompIndex, path);

                            pathSystem.ScheduleComponent(entity, time);

                            // Moving the mesh from meshPool to meshPoolFaded marks the drone as
                            // delivered, so no later event can pay for it twice.
                            meshPool.DestroyComponent(entity);

                            meshPoolFaded.CreateComponent(new MeshRendererComponent(), entity);

                            ComponentIndex<PositionComponent> posIndex = positionPool.GetIndices().Read(entity);

                            PositionComponent posComponent = positionPool.GetComponents().Read(posIndex);

                            MeshRendererComponent mesh = new MeshRendererComponent();

                            // A blip entity is made at the drone's current position and removed by
                            // its own queue event 0.15 later.
                            Entity blip = world.CreateEntity();

                            blipPool.CreateComponent(mesh, blip);
                            positionPool.CreateComponent(posComponent, blip);

                            ScheduleDroneUpdate(blip, time + 0.15f);
                        }
                        else
                        {
                            // Reached when the drone has already landed, is not in meshPool and
                            // its path does not point home; it is removed without pay.
                            pathListPool.DestroyListComponent(entity);
                            dronePool.DestroyComponent(entity);
                            pathPool.DestroyComponent(entity);

                            if (meshPoolFaded.GetIndices().HasComponent(entity))
                                meshPoolFaded.DestroyComponent(entity);

                            if (meshPool.GetIndices().HasComponent(entity))
                                meshPool.DestroyComponent(entity);

                            positionPool.DestroyComponent(entity);
                            trajectoryPool.DestroyComponent(entity);
                            world.DestroyEntity(entity);
                        }
                    }
                }
                else if (blimpPool.GetIndices().HasComponent(entity))
                {
                    // A blimp event marks either arrival at the destination while outgoing, or
                    // arrival back home.
                    ComponentAccessor<BlimpComponent> blimpAccess = blimpPool.GetComponents();

                    ComponentAccessor<TrajectoryComponent> trajAccess = trajectoryPool.GetComponents();

                    ComponentAccessor<RouteComponent> routeAccess = routePool.GetComponents();

                    ComponentIndex<BlimpComponent> blimpCompIndex = blimpPool.GetIndices().Read(entity);

                    ComponentIndex<TrajectoryComponent> trajCompIndex = trajectoryPool.GetIndices().Read(entity);

                    BlimpComponent blimp = blimpAccess.Read(blimpCompIndex);

                    TrajectoryComponent trajectoryComponent = trajAccess.Read(trajCompIndex);

                    ComponentIndex<RouteComponent> routeCompIndex = routePool.GetIndices().Read(blimp.route);

                    RouteComponent routeComp = routePool.GetComponents().Read(routeCompIndex);

                    // Arrival at the destination: the leg is reversed, the cargo goes into the
                    // destination's stock and the return arrival is scheduled.
                    if (blimp.outgoing > 0)
                    {
                        float4 previousEnd = trajectoryComponent.end;

                        // The new leg runs from the old end (the destination, at its planned
                        // arrival time) back to the old start position (home), arriving distance
                        // over blimpSpeed after the current time.
                        trajectoryComponent.end = trajectoryComponent.start;

                        trajectoryComponent.end.w = time + routeComp.distance / gameplayVariables.blimpSpeed;

                        trajectoryComponent.start = previousEnd;

                        // The route's destination depot receives the cargo.
                        ComponentIndex<DepotComponent> destinationIdx = depotPool.GetIndices().Read(routeComp.destination);

                        ComponentAccessor<DepotComponent> depotAccess = depotPool.GetComponents();

                        DepotComponent depotComponent = depotAccess.Read(destinationIdx);

                        // Delivered cargo lands in availableDeliveries, the stock a depot without
                        // suppliers needs before it can spawn drones.
                        depotComponent.availableDeliveries += blimp.loadedDeliveries;

                        depotAccess = depotPool.GetComponents();

                        depotAccess.Write(destinationIdx, depotComponent);

                        blimp.loadedDeliveries = 0;

                        blimp.outgoing = 0;

                        ScheduleDroneUpdate(entity, time + routeComp.distance / gameplayVariables.blimpSpeed);
                    }
                    else
                    {
                        // Back home: outgoing again with an empty hold and the trajectory parked
                        // at home with no end time, which is the waiting state DoUpdate picks
                        // loaders from.
                        blimp.outgoing = 1;

                        trajectoryComponent.start = trajectoryComponent.end;

                        trajectoryComponent.end.w = float.MaxValue;

                        // A route whose loader left while no blimp was waiting gets this one;
                        // otherwise it waits until DoUpdate chooses it after the current loader
                        // departs.
                        if (routeComp.loadingBlimp == Entity.Null)
                        {
                            routeComp.loadingBlimp = entity;
                        }

                        routeAccess.Write(routeCompIndex, routeComp);
                    }

                    trajAccess.Write(trajCompIndex, trajectoryComponent);

                    blimpAccess.Write(blimpCompIndex, blimp);
                }
                else if (blipPool.GetIndices().HasComponent(entity))
                {
                    // A blip is created with only a mesh and a position, so those and the entity
                    // are all there is to remove.
                    blipPool.DestroyComponent(entity);
                    positionPool.DestroyComponent(entity);

                    world.DestroyEntity(entity);
                }
            }
        }
        /// <summary>
        /// Advances the economy by the time since the previous call, depot by depot. Each pass
        /// reads the depot and its owner's company, rebuilds the depot's output and upkeep from its
        /// routes and squares, spends upkeep, loads blimps, spawns drones and adds research, then
        /// writes both back. Because the company is read again for every depot, several depots of
        /// one owner add up in the same company.
        /// </summary>
        public void DoUpdate(float currentTime) {
            // Example: calls at 10.0 and 10.5 give deltatime 0.5; the first call measures from
            // construction.
            float deltatime = currentTime - lastTime;

            lastTime = currentTime;

            ComponentAccessor<DepotComponent> depots = depotPool.GetComponents();
            ComponentAccessor<CompanyComponent> company = companyPool.GetComponents();
            ComponentAccessor<PositionComponent> positions = positionPool.GetComponents();
            ComponentAccessor<BlimpComponent> blimps = blimpPool.GetComponents();
            ComponentAccessor<RouteComponent> routes = routePool.GetComponents();
            ListComponentAccessor<BlimpElement> blimpLists = blimpListPool.GetComponents();
            ListComponentAccessor<RouteElement> routelists = routeListPool.GetComponents();
            ListComponentAccessor<DepotSquareElement> squareLists = squareListPool.GetComponents();

            ComponentIndex<CompanyComponent> playerIndex = companyPool.GetIndices().Read(player);

            IndexReader<PositionComponent> positionIndex = positionPool.GetIndices();
            IndexReader<BlimpComponent> blimpIndex = blimpPool.GetIndices();
            IndexReader<BlimpElement> blimpElemIndex = blimpListPool.GetIndices();
            IndexReader<RouteElement> routeElemIndex = routeListPool.GetIndices();
            IndexReader<DepotSquareElement> squareElemIndex = squareListPool.GetIndices();
            IndexReader<RouteComponent> routeIndex = routePool.GetIndices();

            foreach (ComponentIndex<DepotComponent> depot_index in depotPool)
            {
                DepotComponent depot = depots.Read(depot_index);
                // The depot's owner's company is read and written back below; a depot without one
                // reads the player's, for its figures only.
                CompanyComponent companyComponent = company.Read(companyPool.GetIndices().HasComponent(depot.owner) ? companyPool.GetIndices().Read(depot.owner) : playerIndex);

                Entity entity = depotPool.GetEntities().Read(depot_index);

                ComponentIndex<PositionComponent> posIndex = positionIndex.Read(entity);

                PositionComponent positionComponent = positions.Read(posIndex);

                ComponentIndex<RouteElement> routeListIndex = routeElemIndex.Read(entity);

                ComponentIndex<DepotSquareElement> squareListIndex = squareElemIndex.Read(entity);

                // Rates are rebuilt from zero on every pass rather than kept up to date by the
                // build and upgrade methods; upkeep starts at the flat per-depot charge.
                depot.generatedDps = 0;
                depot.bps = 0;
                depot.rps = 0;
                depot.upkeep = gameplayVariables.depotUpkeep;

                // Each blimp on each of this depot's routes adds blimpUpkeep; routes are listed
                // only on their home depot, so only the home pays for them.
                for (int i = 0; i < routelists.GetListLength(routeListIndex); i++)
                {
                    Entity routeEntity = routelists.Read(routeListIndex, i).entity;

                    ComponentIndex<BlimpElement> blimpListIndex = blimpElemIndex.Read(routeEntity);

                    depot.upkeep += blimpLists.GetListLength(blimpListIndex) * gameplayVariables.blimpUpkeep;
                }

                for (int i = 0; i < squareLists.GetListLength(squareListIndex); i++)
                {
                    DepotSquareElement elem = squareLists.Read(squareListIndex, i);
                    switch (elem.type)
                    {
                        case SquareType.Empty:
                            break;
                        case SquareType.Dps:
                            depot.generatedDps += gameplayVariables.baseDPS + elem.level * gameplayVariables.DPSPerLevel;
                            // Upkeep grows by one step per level, with one step already at level
                            // 0. Example: dpsUpkeep 0.2 at level 2 adds 0.6.
                            depot.upkeep += gameplayVariables.dpsUpkeep * (1 + elem.level);
                            break;
                        case SquareType.BlimpDps:
                            depot.bps += gameplayVariables.baseBlimpDPS + elem.level * gameplayVariables.BlimpDPSPerLevel;
                            depot.upkeep += gameplayVariables.bpsUpkeep * (1 + elem.level);
                            break;
                        case SquareType.Research:
                            depot.rps += gameplayVariables.baseResearchSpeed + elem.level * gameplayVariables.researchSpeedPerLevel;
                            // Research squares cost upkeep only while a research field is active,
                            // yet add to rps either way.
                            if (companyComponent.researching < ushort.MaxValue)
                                depot.upkeep += gameplayVariables.rpsUpkeep * (1 + elem.level);
                            break;
                    }
                }

                // Lots in range grow with the square of the range ratio, the 2π factors
                // cancelling. Example: base range 500, 100 per level and level 2 give (700/500)² =
                // 1.96, so 10 base lots become 19.6, stored as 19 after the ushort cast.
                depot.lotsinrange = (ushort)(depot.lotsinbaserange * (2 * math.PI * (companyComponent.droneRangeLevel * gameplayVariables.droneRangePerLevel + gameplayVariables.baseDroneRange) * (companyComponent.droneRangeLevel * gameplayVariables.droneRangePerLevel + gameplayVariables.baseDroneRange) /
                    (2 * math.PI * gameplayVariables.baseDroneRange * gameplayVariables.baseDroneRange)));

                // Output is clamped between 0 and demand. Example: generated 5 with 19 lots and
                // demandPerLot 0.2 gives demand 3.8, so localDps is 3.8.
                depot.localDps = math.min(math.max(depot.generatedDps, 0.0f), depot.lotsinrange * gameplayVariables.demandPerLot);
                // Seconds between drones at this rate, used to start each new drone's trajectory
                // one interval back; with localDps 0 the float division gives positive infinity.
                float spawnTime = 1 / depot.localDps;

                // A depot with suppliers spawns at its full rate; one without is limited by its
                // delivered stock. Example: localDps 3.8, deltatime 0.5 and stock 1 add min(1.9,
                // 1) = 1.
                if (depot.hasSuppliers > 0)
                {
                    depot.droneSpawns += depot.localDps * deltatime;
                }
                else
                {
                    depot.droneSpawns += math.min(depot.localDps * deltatime, depot.availableDeliveries);

                    // An empty stock also stops blimp loading for this pass, since bps feeds
                    // blimpSpawns below, and PopulateData and the header then show 0 for this
                    // depot.
                    if (depot.availableDeliveries <= 0)
                    {
                        depot.localDps = 0;
                        depot.bps = 0;
                    }
                }

                // Add research
                float rpsdelta = depot.rps * deltatime;

                // Add upkeep
                depot.upkeep = depot.upkeep * (1.0f / math.pow(gameplayVariables.upKeepLogarithmPerLevel, companyComponent.upkeepLevel));
                // The rate was divided by upKeepLogarithmPerLevel to the power upkeepLevel and
                // stored scaled. Example: raw 2.9 with factor 2 and level 1 gives 1.45, so 0.5
                // seconds cost 0.725 money.
                float upkeepdelta = depot.upkeep * deltatime;
                companyComponent.money -= upkeepdelta;

                // Loading needs at least one route. Each whole unit of blimpSpawns puts one
                // delivery on a loader and the fraction carries over. Example: bps 2 over 0.75
                // seconds adds 1.5, so one delivery is loaded and 0.5 remains.
                if (routelists.GetListLength(routeListIndex) > 0)
                {
                    depot.blimpSpawns += depot.bps * deltatime;
                    while (depot.blimpSpawns > 1) {
                        // Routes are tried round-robin starting after the last one served. A full
                        // lap that finds no loading blimp ends the loop. The last one served is
                        // wrapped first, since routes may have been removed since.
                        depot.loadingRoute %= (ushort)routelists.GetListLength(routeListIndex);
                        // Example with three routes and loadingRoute 1: routes 2, 0 and 1 are
                        // tried, in that order.
                        int first_attempt = depot.loadingRoute;
                        bool loaded = false;
                        do {
                            depot.loadingRoute++;
                            depot.loadingRoute %= (ushort)routelists.GetListLength(routeListIndex);

                            Entity route_entity = routelists.Read(routeListIndex, depot.loadingRoute).entity;

                            ComponentIndex<RouteComponent> route_index = routeIndex.Read(route_entity);

                            RouteComponent route = routes.Read(route_index);

                            // A route whose loader departed while no blimp was waiting is skipped
                            // until a blimp returns home.
                            if (route.loadingBlimp != Entity.Null) {
                                ComponentIndex<BlimpComponent> loading_index = blimpIndex.Read(route.loadingBlimp);

                                BlimpComponent lb = blimps.Read(loading_index);
                                
                                // Each load takes one unit from the home depot's stock, the same
                                // stock drone spawning draws on.
                                depot.blimpSpawns -= 1;
                                loaded = true;
                                lb.loadedDeliveries += 1;
                                depot.availableDeliveries -= 1;

                                // Capacity uses the depot owner's level; the load that reaches it
                                // sends the blimp off at once.
                                if (lb.loadedDeliveries >= companyComponent.blimpCapacityLevel * gameplayVariables.blimpCapacityPerLevel + gameplayVariables.baseBlimpCapacity)
                                {
                                    lb.outgoing = 1;

                                    blimps.Write(loading_index, lb);

                                    ComponentIndex<PositionComponent> homeIdx = positionIndex.Read(route.home);

                                    ComponentIndex<PositionComponent> destIdx = positionIndex.Read(route.destination);

                                    PositionComponent home = positions.Read(homeIdx);
                                    PositionComponent dest = positions.Read(destIdx);

                                    // The outbound leg runs from home at currentTime to the
                                    // destination after distance over blimpSpeed, and the arrival
                                    // event is queued for that end time.
                                    TrajectoryComponent trajectory = new TrajectoryComponent()
                                    {
                                        start = new float4(home.position.x, home.position.y, home.position.z, currentTime),
                                        end = new float4(dest.position.x, dest.position.y, dest.position.z, currentTime + route.distance / gameplayVariables.blimpSpeed)
                                    };

                                    IndexReader<TrajectoryComponent> trajectoryIndex = trajectoryPool.GetIndices();

                                    ComponentIndex<TrajectoryComponent> trajecIndex = trajectoryIndex.Read(route.loadingBlimp);

                                    ComponentAccessor<TrajectoryComponent> trajecAccess = trajectoryPool.GetComponents();

                                    trajecAccess.Write(trajecIndex, trajectory);

                                    ScheduleDroneUpdate(route.loadingBlimp, trajectory.end.w);

                                    // The next loader is the first blimp in the route's list that
                                    // waits at home empty; the one just sent has cargo and is
                                    // never picked. If none is found the route has no loader for
                                    // now.
                                    route.loadingBlimp = Entity.Null;

                                    ComponentIndex<BlimpElement> bindex = blimpElemIndex.Read(route_entity);

                                    for (int i = 0; i < blimpLists.GetListLength(bindex); i++) {
                                        Entity b = blimpLists.Read(bindex, i).entity;

                                        ComponentIndex<BlimpComponent> bIdx = blimpIndex.Read(b);

                                        BlimpComponent bcomponent = blimps.Read(bIdx);

                                        if (bcomponent.outgoing > 0 && bcomponent.loadedDeliveries == 0) {
                                            route.loadingBlimp = b;
                                            break;
                                        }
                                    }

                                    routes.Write(route_index, route);
                                    break;
                                }
                                else
                                {
                                    // Not full yet: only the loader's cargo changes, and break
                                    // moves on to the next spawn, which goes to the next route in
                                    // turn.
                                    blimps.Write(loading_index, lb);
                                    break;
                                }
                            }
                        } while (depot.loadingRoute != first_attempt);
                        // A full lap with no loading blimp discards the leftover spawns; after a
                        // load the next spawn is tried.
                        if (!loaded) {
                            depot.blimpSpawns = 0;
                            break;
                        }
                    }
                }

                // Each whole unit of droneSpawns makes one drone while stock or suppliers allow,
                // and the fraction carries to the next pass. Example: 2.3 with suppliers makes two
                // drones and leaves 0.3.
                while (depot.droneSpawns > 1 && (depot.availableDeliveries >= 1 || depot.hasSuppliers > 0)) {
                    depot.droneSpawns -= 1;

                    // Only a depot without suppliers spends stock on drones.
                    if (depot.hasSuppliers == 0)
                        depot.availableDeliveries--;

                    Entity drone_entity = world.CreateEntity();

                    Entity target;

                    float dist;

                    // Random road nodes are drawn until one falls within drone range of the depot,
                    // at most sixteen draws a road. With none in range the drone is sent to the
                    // depot's own node, where it is removed on arrival without a delivery.
                    int draws = 16 * roadPool.GetComponents().Length;
                    do { 
                        // Example: with 4 roads up to 64 draws are made, and the first one within
                        // range ends the loop. Only each road's nodeA end is ever drawn.
                        ComponentIndex<RoadComponent> roadIndex = new ComponentIndex<RoadComponent>(random.NextInt(roadPool.GetComponents().Length));

                        target = roadPool.GetComponents().Read(roadIndex).nodeA;

                        ComponentIndex<PositionComponent> targetIndex = positionIndex.Read(target);

                        dist = math.distance(positionComponent.position, positions.Read(targetIndex).position);
                    }while(dist > gameplayVariables.baseDroneRange + companyComponent.droneRangeLevel * gameplayVariables.droneRangePerLevel && --draws > 0);
                    // draws reaches 0 only when the last permitted draw was also out of range; a
                    // hit on that draw leaves it at 1.
                    if (draws == 0)
                        target = entity;

                    DroneComponent droneComponent = new DroneComponent()
                    {
                        home = entity
                    };

                    // The trajectory starts and ends at the depot, spanning the one spawn interval
                    // before currentTime.
                    TrajectoryComponent trajectoryComponent = new TrajectoryComponent()
                    {
                        start = new float4(positionComponent.position, currentTime - spawnTime),
                        end = new float4(positionComponent.position, currentTime)
                    };

                    PositionComponent posComponent = new PositionComponent();

                    MeshRendererComponent meshComponent = new MeshRendererComponent();

                    trajectoryPool.CreateComponent(trajectoryComponent, drone_entity);
                    positionPool.CreateComponent(posComponent, drone_entity);
                    meshPool.CreateComponent(meshComponent, drone_entity);
                    dronePool.CreateComponent(droneComponent, drone_entity);

                    // range is the same drone range used in the target test above.
                    PathComponent pathComponent = new PathComponent()
                    {
                        step = 0,
                        destination = target,
                        range = gameplayVariables.baseDroneRange + companyComponent.droneRangeLevel * gameplayVariables.droneRangePerLevel
                    };

                    // The path list holds the home depot as its one node before the path system
                    // first sees the drone.
                    ComponentIndex<PathNodeElement> pathIndex = pathListPool.CreateListComponent(drone_entity, 0);

                    ListComponentAccessor<PathNodeElement> tmpaccess = pathListPool.GetComponents();

                    tmpaccess.Append(pathIndex, new PathNodeElement() { node = entity });

                    pathPool.CreateComponent(pathComponent, drone_entity);

                    pathSystem.ScheduleComponent(drone_entity, currentTime);
                }

                // Research goes only into the active field, and an id outside 0 to 4 adds nothing.
                // At most one level is gained per pass and the excess carries. Example: goal 100,
                // research 95 and rpsdelta 10 give 105, so 5 remains and the level rises.
                switch (companyComponent.researching)
                {
                    case 3:
                        companyComponent.droneRangeResearch += rpsdelta;
                        // The goal uses the same formula as goalResearch in PopulateCompanyData,
                        // so the two must change together.
                        if (companyComponent.droneRangeResearch > gameplayVariables.baseRangeResearchTime * math.pow(gameplayVariables.rangeResearchExponent, companyComponent.droneRangeLevel))
                        {
                            companyComponent.droneRangeResearch -= gameplayVariables.baseRangeResearchTime * math.pow(gameplayVariables.rangeResearchExponent, companyComponent.droneRangeLevel);
                            companyComponent.droneRangeLevel++;
                        }
                        break;
                    case 0:
                        companyComponent.dpsResearch += rpsdelta;
                        if (companyComponent.dpsResearch > gameplayVariables.baseDPSResearchTime * math.pow(gameplayVariables.dpsResearchExponent, companyComponent.dpsLevel))
                        {
                            companyComponent.dpsResearch -= gameplayVariables.baseDPSResearchTime * math.pow(gameplayVariables.dpsResearchExponent, companyComponent.dpsLevel);
                            companyComponent.dpsLevel++;
                        }
                        break;
                    case 1:
                        companyComponent.bpsResearch += rpsdelta;
                        if (companyComponent.bpsResearch > gameplayVariables.baseBpsResearchTime * math.pow(gameplayVariables.bpsResearchExponent, companyComponent.bpsLevel))
                        {
                            companyComponent.bpsResearch -= gameplayVariables.baseBpsResearchTime * math.pow(gameplayVariables.bpsResearchExponent, companyComponent.bpsLevel);
                            companyComponent.bpsLevel++;
                        }
                        break;
                    case 2:
                        companyComponent.researchResearch += rpsdelta;
                        if (companyComponent.researchResearch > gameplayVariables.baseRpsResearchTime * math.pow(gameplayVariables.rpsResearchExponent, companyComponent.researchLevel))
                        {
                            companyComponent.researchResearch -= gameplayVariables.baseRpsResearchTime * math.pow(gameplayVariables.rpsResearchExponent, companyComponent.researchLevel);
                            companyComponent.researchLevel++;
                        }
                        break;
                    case 4:
                        companyComponent.blimpCapacityResearch += rpsdelta;
                        if (companyComponent.blimpCapacityResearch > gameplayVariables.baseCapacityResearchTime * math.pow(gameplayVariables.capacityResearchExponent, companyComponent.blimpCapacityLevel))
                        {
                            companyComponent.blimpCapacityResearch -= gameplayVariables.baseCapacityResearchTime * math.pow(gameplayVariables.capacityResearchExponent, companyComponent.blimpCapacityLevel);
                            companyComponent.blimpCapacityLevel++;
                        }
                        break;
                }

                // For a depot whose owner has no company, its figures are kept in the depot only;
                // the player's company read for it is not written.
                if (companyPool.GetIndices().HasComponent(depot.owner))
                {
                    ComponentIndex<CompanyComponent> ind = companyPool.GetIndices().Read(depot.owner);
                    company.Write(ind, companyComponent);
                }

                depots.Write(depot_index, depot);
            }
        }

        /// <summary>
        /// Adds a blimp to a route whose blimp list already exists, parked at the route's home. It
        /// starts outgoing with no cargo, the waiting state, and becomes the route's loader when
        /// the route has none.
        /// </summary>
        private void CreateBlimp(Entity route, float time) {
            ComponentAccessor<RouteComponent> routes = routePool.GetComponents();

            ComponentIndex<RouteComponent> route_index = routePool.GetIndices().Read(route);

            RouteComponent rt = routes.Read(route_index);

            ComponentAccessor<PositionComponent> positions = positionPool.GetComponents();

            ComponentIndex<PositionComponent> home_index = positionPool.GetIndices().Read(rt.home);

            PositionComponent home_position = positions.Read(home_index);

            // End time float.MaxValue keeps the blimp at home with no deadline; DoUpdate replaces
            // the trajectory when the blimp leaves full.
            TrajectoryComponent trajectory = new TrajectoryComponent()
            {
                start = new float4(home_position.position.x, home_position.position.y, home_position.position.z, time),
                end = new float4(home_position.position.x, home_position.position.y, home_position.position.z, float.MaxValue)
            };

            MeshRendererComponent mesh = new MeshRendererComponent();

            BlimpComponent blimp = new BlimpComponent()
            {
                loadedDeliveries = 0,
                route = route,
                outgoing = 1
            };

            Entity entity = world.CreateEntity();

            // The new blimp starts at the home depot's position.
            positionPool.CreateComponent(home_position, entity);
            trajectoryPool.CreateComponent(trajectory, entity);
            meshPoolBlimps.CreateComponent(mesh, entity);
            blimpPool.CreateComponent(blimp, entity);

            IndexReader<BlimpElement> blimpIndex = blimpListPool.GetIndices();
            ComponentIndex<BlimpElement> rtidx = blimpIndex.Read(route);

            ListComponentAccessor<BlimpElement> list = blimpListPool.GetComponents();

            list.Append(rtidx, new BlimpElement()
                {
                    entity = entity
                });

            if (rt.loadingBlimp == Entity.Null)
            {
                rt.loadingBlimp = entity;
            }

            routes.Write(route_index, rt);
        }
    }
}
