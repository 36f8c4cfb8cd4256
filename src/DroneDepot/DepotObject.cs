using System;
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Base of everything placed in a depot. It lives in containers (a cell, a belt, a shelf, a
    /// worker's hands, a drone) and finds its cell through them.
    /// </summary>
    public class DepotObject : HoverEntity, IDepotSpawnEntity
    {
        [Header("Stacking")]
        public bool canStack;
        public Transform stackPoint;

        public List<IDepotObjectContainer> containers { get; } = new List<IDepotObjectContainer>();

        public IDepotSpawnEntity prefab { get; private set; }
        public bool isSpawned { get; private set; }
        public DepotState depot { get; private set; }

        /// <summary>
        /// A step count that keeps growing; DepotGrid takes it modulo 4.
        /// </summary>
        public int rotation { get; private set; }
        public Vector3Int forward => DepotGrid.GetForward(rotation);
        public Vector3Int right => DepotGrid.GetRight(rotation);

        public Conveyable conveyable { get; private set; }
        public bool isConveyable => conveyable != null;

        public DepotObjectGrabbable grabbable => this as DepotObjectGrabbable;
        public override bool isGrabbable => grabbable != null;

        Cell lastCell;

        /// <summary>
        /// Resolved through the containers. A spawned object in no container (held by the player)
        /// has no cell; after Unspawn the last cell stays readable.
        /// </summary>
        public override Cell cell
        {
            get
            {
                var found = GetCell();
                if (found != null)
                {
                    lastCell = found;
                    return found;
                }
                return isSpawned ? null : lastCell;
            }
        }

        public Cell GetCell()
        {
            foreach (var container in containers)
            {
                if (container is Cell containerCell)
                {
                    return containerCell;
                }
                if (container is IDepotHoverEntity entity && entity.cell != null)
                {
                    return entity.cell;
                }
            }
            return null;
        }

        public override void SetupProperties()
        {
            base.SetupProperties();
            conveyable = GetComponent<Conveyable>();
        }

        /// <summary>
        /// Goes into the cell's top container (the cell, or the container standing on it). The
        /// caller places the object first; containers and floors move it from there.
        /// </summary>
        public virtual void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            this.prefab = prefab;
            lastCell = cell;
            depot = cell.grid.depot;
            isSpawned = true;

            cell.GetTopContainer().AddObject(this, direction);

            OnSpawned();
        }

        public virtual void Unspawn()
        {
            lastCell = GetCell() ?? lastCell;
            LeaveContainers();

            if (!isSpawned)
            {
                return;
            }
            isSpawned = false;
            OnUnspawned();
        }

        public virtual void SetRotation(int rotation)
        {
            this.rotation = rotation;
            transform.rotation = DepotGrid.GetQuaternion(rotation);
        }

        /// <summary>
        /// Taken out of every container that still holds it; a container that no longer lists it
        /// is only forgotten.
        /// </summary>
        protected void LeaveContainers()
        {
            foreach (var container in containers.ToArray())
            {
                var held = container.GetObjects();
                if (held != null && Array.IndexOf(held, this) >= 0)
                {
                    container.RemoveObject(this);
                }
                containers.Remove(container);
            }
        }

        protected virtual void OnSpawned()
        {
        }

        protected virtual void OnUnspawned()
        {
        }
    }
}
