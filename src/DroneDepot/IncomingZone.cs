/*
 * Products arrive at this structure and stack up until transport workers carry them away.
 * ReceiveProduct brings them in, either on a timer when autoSpawn is set or when called from
 * outside. Each product is instantiated and spawned on this zone's cell, and AddObject stacks it
 * and asks the supervisor for a transport worker. Spawn and Unspawn register and unregister the
 * zone with the depot and the supervisor. GetOutputTarget hands the zone and its worker slot to
 * transport tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class IncomingZone : Structure, IDepotObjectContainer, ITransportTaskOutput
    {
        public List<Product> spawnPrefabs;
        public Transform spawnSpot;
        public WorkerSlot slot;
        public bool autoSpawn;
        public float spawnRate = 1f;
        public int maxObjects = 5;

        public ConnectionNode connectionNode;

        private float timeToSpawn;
        private List<DepotObject> depotObjects = new List<DepotObject>();
        public WorkerSupervisor supervisor;
        /// <summary>
        /// Holds the product being created only during ReceiveProduct; it is the one object
        /// CanAddObject accepts.
        /// </summary>
        private DepotObject spawningObject;

        public Action<DepotObject> onObjectAdded { get; set; }
        public Action<DepotObject> onObjectRemoved { get; set; }

        public bool isEmpty => depotObjects.Count == 0;
        /// <summary>
        /// At most maxObjects objects in the stack, and nothing goes on top of an object that can't stack.
        /// </summary>
        public bool isFull => depotObjects.Count >= maxObjects || (topObject != null && !topObject.canStack);
        /// <summary>
        /// The last list entry is the top of the stack; null when the list is empty.
        /// </summary>
        public DepotObject topObject
        {
            get
            {
                if(depotObjects.Count > 0)
                    return depotObjects[depotObjects.Count - 1];
                return null;
            }
        }
        public ConnectionNode node => connectionNode;

        protected override void Awake()
        {
            base.Awake();
            // Halving the delay brings the first automatic spawn sooner. With spawnRate 1, the
            // first product appears after 0.5 seconds of spawned time, then one arrives per
            // second.
            timeToSpawn = spawnRate * 0.5f;
        }

        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            base.Spawn(prefab, cell, direction);
            cell.grid.depot.incomingZones.Add(this);
            supervisor.SetDepot(depot);
            supervisor.SetOutput(this);
        }
        public override void Unspawn()
        {
            base.Unspawn();
            cell.grid.depot.incomingZones.Remove(this);
            supervisor.ClearDepot();
            supervisor.ClearOutput();
        }

        void Update()
        {
            if (!isSpawned)
                return;
            
            if (autoSpawn)
            {
                timeToSpawn -= Time.deltaTime;
                if (timeToSpawn <= 0)
                {
                    // Timed spawns pass a null product state.
                    ReceiveProduct(null);
                    timeToSpawn = spawnRate;
                }
            }
        }

        public void ReceiveProduct(ProductState productState)
        {
            // A full zone drops the arrival and creates nothing.
            if (isFull)
                return;
            
            Product prefab = VoHelp.PickRandom(spawnPrefabs);
            
            // SetupProperties runs on the chosen prefab before it is cloned.
            prefab.SetupProperties();

            // spawningObject is set before Spawn so this zone accepts the new product as it is
            // placed on the cell. It is cleared afterwards so no other object is accepted later.
            // The product state is assigned only after Spawn has run.
            spawningObject = Instantiate(prefab);
            spawningObject.Spawn(prefab, cell, Vector3Int.zero);
            (spawningObject as Product).state = productState;
            spawningObject = null;
        }

        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            return depotObject == spawningObject;
        }
        public void AddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            if (!CanAddObject(depotObject, Vector3Int.zero))
            {
                Debug.LogError("Cannot add object! Worker is full.");
            }

            // The new object sits on the top object's stack point, or on the zone itself when the
            // stack is empty.
            depotObject.transform.position = GetTopPosition();
            
            depotObjects.Add(depotObject);
            depotObject.containers.Add(this);
            onObjectAdded?.Invoke(depotObject);

            // The condition is evaluated whenever the lambda is called, so it holds for as long as
            // the zone still has any object.
            TaskData taskData = new TaskData(() => !isEmpty);
            supervisor.RequestTransportWorker(taskData, depotObject);
        }
        public void RemoveObject(DepotObject depotObject)
        {
            if (!depotObjects.Contains(depotObject))
            {
                Debug.LogError("Trying to remove object that is not present!");
            }
            
            depotObjects.Remove(depotObject);
            // After a removal, the rest are restacked: the first object goes to the zone's
            // position and each later one onto the stack point of the one below it. Removing the
            // middle of three moves the old third onto the first.
            for(int i = 0; i < depotObjects.Count; i++)
            {
                if (i == 0)
                {
                    depotObjects[i].transform.position = transform.position;
                }
                else
                {
                    depotObjects[i].transform.position = depotObjects[i - 1].stackPoint.position;
                }
            }
            
            depotObject.containers.Remove(this);
            onObjectRemoved?.Invoke(depotObject);
        }
        
        public DepotObject[] GetObjects()
        {
            return depotObjects.ToArray();
        }
        
        Vector3 GetTopPosition()
        {
            if (depotObjects.Count == 0)
                return transform.position;
            
            return topObject.stackPoint.position;
        }
        
        public TransportTarget GetOutputTarget(TransportTask task, TaskData taskData)
        {
            // Transport tasks take objects out of this zone through the given worker slot.
            return new TransportTarget()
            {
                container = this,
                slot = slot,
            };
        }
    }
}
