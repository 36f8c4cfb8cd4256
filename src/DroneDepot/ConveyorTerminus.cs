/*
 * A conveyor end that carries a connection node, a worker slot and a supervisor. It gives the
 * supervisor the depot while spawned and holds at most one object at a time.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Vodeo;

namespace DroneDepot
{
    public class ConveyorTerminus : Conveyor
    {
        public ConnectionNode connectionNode;
        public ConnectionNode node => connectionNode;
        public WorkerSlot slot;
        public WorkerSupervisor supervisor;


        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            base.Spawn(prefab, cell, direction);
            supervisor.SetDepot(this.depot);
        }

        public override void Unspawn()
        {
            supervisor.ClearDepot();
            base.Unspawn();
        }

        protected override bool IsSpotAvailable(float min, float max)
        {
            if (!base.IsSpotAvailable(min, max)) return false;

            // Beyond the overlap test, any object already on the belt blocks a new one, so the two
            // subclasses built on this inherit the single-object limit.
            return depotObjects.Count == 0;
        }
    }
}
