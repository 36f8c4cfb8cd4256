using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    /// <summary>
    /// A depot object the player can pick up and drop on another cell. It stays spawned while held.
    /// </summary>
    public class DepotObjectGrabbable : DepotObject, IDepotGrabEntity
    {
        public bool canGrab { get; set; } = true;

        IDepotObjectContainer grabbedFrom;

        /// <summary>
        /// Leaves its containers and goes to the Ignore Raycast layer, so what lies under it can be
        /// seen while it is carried.
        /// </summary>
        public void Grab()
        {
            grabbedFrom = containers.Count > 0 ? containers[0] : null;
            LeaveContainers();
            gameObject.SetLayerRecursive((int)GameLayer.IgnoreRaycast);
        }

        /// <summary>
        /// Goes into the top container of the cell, or back where it came from, or else onto the
        /// nearest cell that takes it.
        /// </summary>
        public void Release(Cell onCell)
        {
            gameObject.SetLayerRecursive((int)GameLayer.HoverEntity);

            var container = onCell.GetTopContainer();
            if (!container.CanAddObject(this, Vector3Int.zero))
            {
                var canGoBack = grabbedFrom != null && grabbedFrom.CanAddObject(this, Vector3Int.zero);
                container = canGoBack ? grabbedFrom : FindNearestContainer(onCell);
            }
            grabbedFrom = null;

            if (container == null)
            {
                Debug.LogWarning($"{name}: no place in the depot takes it.");
                return;
            }
            container.AddObject(this, Vector3Int.zero);
        }

        /// <summary>
        /// Breadth-first over the grid from the given cell.
        /// </summary>
        IDepotObjectContainer FindNearestContainer(Cell fromCell)
        {
            var seen = new HashSet<Cell> { fromCell };
            var queue = new Queue<Cell>(seen);
            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                var container = next.GetTopContainer();
                if (container.CanAddObject(this, Vector3Int.zero))
                {
                    return container;
                }
                foreach (var neighbor in next.neighbors)
                {
                    if (seen.Add(neighbor))
                    {
                        queue.Enqueue(neighbor);
                    }
                }
            }
            return null;
        }
    }
}
