/*
 * Runs the depot grid. It owns the DepotState, turns the view's build, delete, rotate and grab
 * events into grid changes and money, keeps pooled zone controllers in step with the state's
 * zones, and bills monthly power. Every build and worker assignment adds a text record to
 * buildList or workerRecords. The Save actions write these records to numbered files under
 * StreamingAssets/SaveData, and startup and the Load actions read them back by building the same
 * structures and hiring workers again. Awake must create the state before OnEnable subscribes to
 * it, which Unity's call order provides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DepotController : MonoBehaviour
    {
        public Action onCancelBuild;
        public Action<IDepotGrabEntity> onGrabObject;
        public Action<IDepotGrabEntity, Cell> onDropObject;

        [Header("Tweaks")]
        public int depotWidth = 10;
        public int depotDepth = 10;
        public int depotFloors = 1;

        [Header("Views")]
        public DepotView view;
        public DepotGridView gridView;

        [Header("Controllers")]
        public CompanyController company;
        public DepotMenuController menu;
        public DepotCamera depotCamera;
        public PrefabPool zonePool;

        [Header("Money")]
        public float costPerPower = 0.1f;

        public DepotState state { get; private set; }
        public IDepotGrabEntity unspawnedGrabEntity { get; private set; }
        public IDepotGrabEntity pendingDropPrefab { get; private set; }
        public bool isBuilding => view.isBuilding;
        public bool isGrabbing => view.isGrabbing;
        public IDepotGrabEntity grabbedEntity => view.grabEntity;
        public bool canHighlight => !menu.layersMenu.isDraggingLogistics;
        
        /// <summary>
        /// Concatenated four-line records, one per built structure, in the format StructureRecord
        /// writes and LoadLayout reads. It is null after startup, which string concatenation treats
        /// as empty.
        /// </summary>
        private string buildList = "";
        /// <summary>
        /// Two-line x/z records, rebuilt from workerRecords each time a worker is assigned and
        /// saved alongside the layout.
        /// </summary>
        private string workerList = "";
        private string connectionList = "";
        // One placement record a worker, so moving a worker to another slot replaces its record.
        private Dictionary<Worker, string> workerRecords = new Dictionary<Worker, string>();
        public List<DepotZoneController> zones { get; private set; }

        private AudioManager audioManager;

        private void Awake()
        {
            // The static structure list starts empty for each depot that wakes.
            Structure.allStructures = new List<Structure>();
            // Created here because OnEnable, which Unity runs after Awake, subscribes to the
            // state's events and reads its grid.
            state = new DepotState(depotWidth, depotDepth, depotFloors);
            audioManager = FindObjectOfType<AudioManager>();
        }

        private void OnEnable()
        {
            view.onTryBuild += OnTryBuild;
            view.onCancelBuild += OnCancelBuild;
            view.onDeleteCell += OnDeleteCell;
            view.onRotateCell += OnRotateCell;
            view.onGrabStart += OnGrabStart;
            view.onGrabTick += OnGrabTick;
            view.onGrabEnd += OnGrabEnd;

            state.onAddZone += OnAddZone;
            state.onRemoveZone += OnRemoveZone;

            company.onTick += OnTick;
            company.onMonth += OnMonth;

            gridView.ShowGrid(state.grid);
            view.ShowDepot(this);

            zones = new List<DepotZoneController>();
            // Zones already in the state were added before the subscription, so they are replayed
            // through OnAddZone; the list must exist first.
            foreach (var zone in state.zones)
            {
                OnAddZone(zone);
            }
            
            // The starting layout is built through the same loader that reads a save slot.
            LoadLayout(Application.streamingAssetsPath + "/SaveData/startlayout.txt");
            // Clearing the record here leaves the starting layout out of saves, so a saved file
            // lists only structures built after startup.
            buildList = null;
        }
        private void OnDisable()
        {
            view.onTryBuild -= OnTryBuild;
            view.onCancelBuild -= OnCancelBuild;
            view.onDeleteCell -= OnDeleteCell;
            view.onRotateCell -= OnRotateCell;
            view.onGrabStart -= OnGrabStart;
            view.onGrabTick -= OnGrabTick;
            view.onGrabEnd -= OnGrabEnd;

            state.onAddZone -= OnAddZone;
            state.onRemoveZone -= OnRemoveZone;

            company.onTick -= OnTick;
            company.onMonth -= OnMonth;
        }

        // For a simple save/load function
        private void Update()
        {
            string layoutPath = Application.streamingAssetsPath + "/SaveData/layout.txt";
            string workersPath = Application.streamingAssetsPath + "/SaveData/workers.txt";
            string connectionsPath = Application.streamingAssetsPath + "/SaveData/connections.txt";
            // Save1 is checked before Save2, so if both fire in one frame, slot 1 is written.
            if (VodeoInput.I.IsActionTriggered("Save1") || VodeoInput.I.IsActionTriggered("Save2"))
            {
                if (VodeoInput.I.IsActionTriggered("Save1"))
                {
                    layoutPath = Application.streamingAssetsPath + "/SaveData/layout1.txt";
                    workersPath = Application.streamingAssetsPath + "/SaveData/workers1.txt";
                    connectionsPath = Application.streamingAssetsPath + "/SaveData/connections1.txt";
                }
                else if (VodeoInput.I.IsActionTriggered("Save2"))
                {
                    layoutPath = Application.streamingAssetsPath + "/SaveData/layout2.txt";
                    workersPath = Application.streamingAssetsPath + "/SaveData/workers2.txt";
                    connectionsPath = Application.streamingAssetsPath + "/SaveData/connections2.txt";
                }
                Debug.Log("Saving...");
                Debug.Log(buildList);
                // Each save overwrites the slot's layout and worker files rather than appending to
                // them.
                StreamWriter layoutWriter = new StreamWriter(layoutPath, false);
                // WriteLine adds a newline after the record's own final newline, leaving a blank
                // last line that LoadLayout's null check stops on.
                layoutWriter.WriteLine(buildList);
                layoutWriter.Flush();
                layoutWriter.Close();
                StreamWriter workersWriter = new StreamWriter(workersPath, false);
                workersWriter.WriteLine(workerList);
                workersWriter.Flush();
                workersWriter.Close();

            }
            if (VodeoInput.I.IsActionTriggered("Load1") || VodeoInput.I.IsActionTriggered("Load2"))
            {
                if (VodeoInput.I.IsActionTriggered("Load1"))
                {
                    layoutPath = Application.streamingAssetsPath + "/SaveData/layout1.txt";
                    workersPath = Application.streamingAssetsPath + "/SaveData/workers1.txt";
                    connectionsPath = Application.streamingAssetsPath + "/SaveData/connections1.txt";
                }
                else if (VodeoInput.I.IsActionTriggered("Load2"))
                {
                    layoutPath = Application.streamingAssetsPath + "/SaveData/layout2.txt";
                    workersPath = Application.streamingAssetsPath + "/SaveData/workers2.txt";
                    connectionsPath = Application.streamingAssetsPath + "/SaveData/connections2.txt";
                }
                // A slot that was never saved has nothing to load.
                if (!File.Exists(layoutPath)) return;
                LoadLayout(layoutPath);
                // Workers are read from the same slot's worker file, which a save writes together
                // with the layout.
                LoadWorkers(workersPath);

            }
        }
        private void LoadLayout(string path)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                // A record is four lines: name, x, z and rotation. Reading past the end returns
                // null, so a missing rotation marks a partial or blank trailing record and ends
                // the loop.
                while (!sr.EndOfStream)
                {
                    string structureName = sr.ReadLine();
                    string posCoordX = sr.ReadLine();
                    string posCoordZ = sr.ReadLine();
                    string rotation = sr.ReadLine();
                    if (rotation == null) break;
                    
                    // The name is matched against the build menu's available structures, the same
                    // prefab name that LogBuildStructure writes.
                    Structure prefabStructure = menu.actionsMenu.buildMenu.availableStructures.Find(structure => structure.name == structureName);
                    PendingStructure pendingStructure;
                    pendingStructure = default;
                    pendingStructure.prefab = prefabStructure;
                    pendingStructure.rotation = int.Parse(rotation);
                    // Saved coordinates hold only x and z; y is always 0.
                    pendingStructure.cell = gridView.grid.GetCell(new Vector3Int(int.Parse(posCoordX), 0, int.Parse(posCoordZ)));
                    // A record whose place is taken is skipped, as a player's build there would be
                    // refused, so loading onto a depot that has it already builds no second copy.
                    if (!gridView.grid.CanBuild(pendingStructure)) continue;
                    // BuildStructure is called without isFree, so each loaded structure is charged
                    // its cost like a bought one. It is also logged, so a later save keeps it.
                    LogBuildStructure(pendingStructure);
                    BuildStructure(pendingStructure);
                }
            }
        }
        private void LoadWorkers(string path)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                // Each worker record is an x line and a z line; a missing z ends the loop.
                while (!sr.EndOfStream)
                {
                    string posCoordX = sr.ReadLine();
                    string posCoordZ = sr.ReadLine();
                    if (posCoordZ == null) break;
                    Cell cell = gridView.grid.GetCell(new Vector3Int(int.Parse(posCoordX), 0, int.Parse(posCoordZ)));
                    // Each record hires a new worker with a fixed name and a wage of 1000 through
                    // the staff menu; only the position comes from the file.
                    HumanState hire = new HumanState();
                    hire.name = "LoadedWalter";
                    hire.wage = 1000;
                    menu.actionsMenu.staffMenu.OnHireWorker(hire);
                    // The view's last valid cell is set to the saved cell before
                    // UngrabObject(true), so the ungrab works from that cell.
                    view.lastValidCell = cell;
                    view.UngrabObject(true);
                }
            }
        }

        private void OnTick()
        {
            foreach (var structure in state.GetStructures())
            {
                // Each structure's per-tick draw adds up across the month until OnMonth bills it
                // and resets it.
                structure.powerUsageThisMonth += structure.powerUsagePerTick;
            }
        }

        private void OnMonth()
        {
            float powerUsage = 0;

            foreach (var structure in state.GetStructures())
            {
                powerUsage += structure.powerUsageThisMonth;
                structure.powerUsageThisMonth = 0;
            }

            // Total draw times costPerPower, rounded: 1234.5 wH at 0.1 gives 123.45, charged as
            // 123D.
            int totalCost = Mathf.RoundToInt(powerUsage * costPerPower);
            company.state.money.Lose(totalCost);
            Debug.Log($"Monthly Expense: Depot Power (-{totalCost}D / {powerUsage}wH)");
        }

        #region Button Control Handling
        private void OnTryBuild(PendingStructure pendingStructure)
        {
            var cell = pendingStructure.cell;
            // A cell that already has a structure can't be built on.
            if (cell.structure != null)
            {
                return;
            }
            if (pendingStructure.gameObject.GetComponent<Multiblock>())
            {
                // Each substructure's world position is mapped to a grid cell, and a structure or
                // object on any of those cells refuses the whole build.
                foreach (Structure structure in pendingStructure.gameObject.GetComponent<Multiblock>().substructures)
                {
                    Cell cellToCheck = pendingStructure.cell.grid.GetCell(pendingStructure.cell.grid.WorldToCoords(structure.transform.position, 0));
                    if (cellToCheck.structure != null)
                    {
                        return;
                    }
                    if (cellToCheck.depotObject != null)
                    {
                        return;
                    }
                }
            }

            var depotObject = cell.depotObject;
            
            // An empty cell is built on and recorded straight away.
            if (depotObject == null)
            {
                BuildStructure(pendingStructure);
                LogBuildStructure(pendingStructure);
                return;
            }

            //Structure is addable:
            if (pendingStructure.gameObject.GetComponent<Structure>() is IDepotObjectContainer container && container.CanAddObject(cell.depotObject, Vector3Int.zero))
            {
                cell.RemoveObject(depotObject);
                var newStructure = BuildStructure(pendingStructure) as IDepotObjectContainer;
                newStructure.AddObject(depotObject, Vector3Int.zero);
                LogBuildStructure(pendingStructure);
            }
        }

        private void OnCancelBuild()
        {
            onCancelBuild?.Invoke();
        }

        private void OnDeleteCell(Cell cell)
        {
            if (cell.structure == null) return;
            var structure = cell.structure;
            // Static structures can't be deleted.
            if (structure.category == StructureCategory.Static) return;

            if (audioManager != null)
            {
                audioManager.Play("Delete");
            }

            // Deleting a substructure hands the deletion to its parent and stops here.
            if (structure.GetComponent<Substructure>())
            {
                structure.GetComponent<Substructure>().UnspawnParent();
                return;
            }
            if (structure.GetComponent<Multiblock>())
            {
                // A multiblock's substructures are unspawned before the multiblock itself.
                structure.GetComponent<Multiblock>().UnspawnSubstructures();
            }

            structure.Unspawn();

            // Structures that own a connection node also remove that node from the state.
            if (structure is IConnectionNodeController)
            {
                ConnectionNode structureNode = (structure as IConnectionNodeController).GetNode();
                state.RemoveConnectionNode(structureNode);
            }
            
            // Taken out of the build record, so a save no longer lists it.
            buildList = buildList?.Replace(StructureRecord((structure.prefab as Structure).name, cell.coords, structure.rotation), "");
            // The structure's full cost is refunded and shown as a warning stamp.
            view.ShowWarningStamp(string.Format("+{0}D", structure.cost), cell.coords);
            company.state.money.Gain(structure.cost);
            Destroy(structure.gameObject);
        }

        private void OnRotateCell(Cell cell)
        {
            if (cell.structure == null) return;
            // The old rotation is read before rotating because it is needed to find the record
            // being replaced.
            int rotation = cell.structure.rotation;
            cell.structure.RotateClockwise();
            // The build record takes the new rotation, so a save loads the structure as it stands.
            buildList = buildList?.Replace(StructureRecord((cell.structure.prefab as Structure).name, cell.coords, rotation), StructureRecord((cell.structure.prefab as Structure).name, cell.coords, cell.structure.rotation));
        }
        #endregion

        #region Grabbing
        private void OnGrabStart(IDepotGrabEntity grabEntity, Vector2 screenPos)
        {
            grabEntity.Grab();

            // Do some fun camera stuff, apply a spring constraint
            depotCamera.grabSpring.grabEntity = grabEntity;
            depotCamera.grabSpring.SetScreenPosition(screenPos);

            onGrabObject?.Invoke(grabEntity);
        }

        private void OnGrabTick(IDepotGrabEntity grabEntity, Vector2 screenPos)
        {
            depotCamera.grabSpring.SetScreenPosition(screenPos);
        }

        private void OnGrabEnd(IDepotGrabEntity grabEntity, Cell lastValidCell)
        {
            depotCamera.grabSpring.grabEntity = null;
            grabEntity.Release(lastValidCell);

            // An entity made by CreateGrabEntity is not spawned yet; it is spawned on the drop
            // cell from the prefab remembered then.
            if (!grabEntity.isSpawned)
            {
                grabEntity.Spawn(pendingDropPrefab, lastValidCell, Vector3Int.zero);
            }

            // A worker dropped on a cell whose slot is a WorkerSlot that can take a worker is
            // recorded and assigned through that slot's supervisor. A slot with no supervisor only
            // logs a warning.
            if (grabEntity is Worker && lastValidCell.slot != null)
            {
                var slot = lastValidCell.slot as WorkerSlot;
                if (slot != null)
                {
                    if (slot.canAssignWorker)
                    {
                        if (slot.supervisor == null)
                        {
                            Debug.LogWarning("Trying to assign a worker, but the slot has no supervisor? slot is " + slot);
                        }
                        else
                        {
                            LogAssignWorker(grabEntity as Worker, lastValidCell);
                            slot.supervisor.AssignWorker(grabEntity as Worker, slot);
                        }
                    }
                }
            }
            
            onDropObject?.Invoke(grabEntity, lastValidCell);
        }
        #endregion

        private void OnAddZone(DepotZone zone)
        {
            var zoneController = zonePool.Spawn<DepotZoneController>();
            zoneController.SetZone(zone, state.grid);
        
            zones.Add(zoneController);
        }

        private void OnRemoveZone(DepotZone zone)
        {
            // Single throws unless exactly one controller holds the zone, so each zone must have
            // been added exactly once.
            var zoneController = zones.Single(zc => zc.zone == zone);
            zoneController.ClearZone();
            zones.Remove(zoneController);

            // The controller returns to the pool only after its zone is cleared.
            zonePool.Despawn(zoneController.gameObject);
        }
        
        public void LogBuildStructure(PendingStructure pendingStructure)
        {
            // OnDeleteCell and OnRotateCell find this record again by rebuilding the same string
            // from name, cell and rotation.
            buildList += StructureRecord(pendingStructure.prefab.name, pendingStructure.cell.coords, pendingStructure.rotation);
        }
        public void LogAssignWorker(Worker worker, Cell cell)
        {
            // Reassigning a worker overwrites its entry, and the whole list is rebuilt from the
            // dictionary's values.
            workerRecords[worker] = cell.coords.x + "\n" + cell.coords.z + "\n";
            workerList = string.Concat(workerRecords.Values);
        }

        /// <summary>
        /// A structure's build record: name, x, z and rotation, a line each, as LoadLayout reads it.
        /// </summary>
        private string StructureRecord(string name, Vector3Int coords, int rotation)
        {
            return name + "\n" + coords.x + "\n" + coords.z + "\n" + rotation + "\n";
        }

        public Structure BuildStructure(PendingStructure pendingStructure, bool isFree = false)
        {
            
            // Free builds skip both the stamp and the charge. Paid builds always show the stamp
            // but take money only when the company has a state.
            if (!isFree)
            {
                view.ShowStamp(string.Format("-{0}D", pendingStructure.prefab.cost), pendingStructure.cell.coords);
                if (company.state != null)
                {
                    company.state.money.Lose(pendingStructure.prefab.cost);
                }
            }
            var structure = Instantiate(pendingStructure.prefab);
            // The instance is placed on the cell's floor and rotated before Spawn is called with
            // the prefab and cell.
            structure.transform.position = pendingStructure.cell.floor.transform.position;
            structure.SetRotation(pendingStructure.rotation);
            structure.Spawn(pendingStructure.prefab, pendingStructure.cell, Vector3Int.zero);

            if (structure.zoneType != DepotZone.Type.None)
            {
                var zoneCoords = structure.zoneCoords;

                //Rotate zone coords
                for (int i = 0; i < pendingStructure.rotation; i++)
                {
                    for (int ii = 0; ii < zoneCoords.Length; ii++)
                    {
                        zoneCoords[ii] = new Vector3Int(-zoneCoords[ii].z, zoneCoords[ii].y, zoneCoords[ii].x);
                    }
                }

                foreach (var direction in zoneCoords)
                {
                    // Each rotated offset is added to the structure's cell, and the state assigns
                    // the resulting cell to the structure's zone type.
                    state.AssignZone(structure.cell.coords + direction, structure.zoneType);
                }
            }

            return structure;
        }

        public virtual void SetPendingStructure(Structure prefab)
        {
            view.SetPendingStructure(prefab);
        }

        public IDepotGrabEntity CreateGrabEntity(IDepotGrabEntity prefab)
        {
            // The new instance is grabbed at once and its prefab is kept, so OnGrabEnd can spawn
            // it from that prefab when it is dropped.
            unspawnedGrabEntity = Instantiate(prefab as MonoBehaviour) as IDepotGrabEntity;
            pendingDropPrefab = prefab;
            // Its hover object moves to the IgnoreRaycast layer so default raycasts pass through
            // it.
            VoHelp.SetLayerRecursive(unspawnedGrabEntity.hoverGameObject, (int)GameLayer.IgnoreRaycast, (int)GameLayer.None);

            view.GrabObject(unspawnedGrabEntity, true);

            return unspawnedGrabEntity;
        }

        public void DestroyGrabEntity()
        {
            // Cancels a grab started by CreateGrabEntity: the spring lets go, the hover object is
            // destroyed and the remembered prefab is cleared.
            depotCamera.grabSpring.grabEntity = null;
            Destroy(unspawnedGrabEntity.hoverGameObject);
            pendingDropPrefab = null;
            view.UngrabObject(false);
        }

        #region Debug

        [ContextMenu("Receive Product")]
        public void ReceiveProduct(ProductState product)
        {
            // Does nothing outside play mode.
            if (!Application.isPlaying) return;

            state.ReceiveProduct(product);
        }

        #endregion
    }
}
