using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    /// <summary>
    /// Puts the held object into a container, entering from the worker's cell. Tried once a tick
    /// until the container takes it; fails when the worker holds nothing.
    /// </summary>
    public class DepotSubtask_DropObject : DepotSubtask
    {
        public Worker worker { get; private set; }
        public IDepotObjectContainer container { get; private set; }

        public DepotSubtask_DropObject(Worker worker, IDepotObjectContainer container)
        {
            this.worker = worker;
            this.container = container;
        }

        public override void OnTick()
        {
            var obj = worker.holdingObject;
            if (obj == null)
            {
                state = SubtaskState.Failed;
                return;
            }

            var direction = GetDirection();
            if (!container.CanAddObject(obj, direction))
            {
                return;
            }

            worker.RemoveObject(obj);
            container.AddObject(obj, direction);
            obj.gameObject.SetLayerRecursive((int)GameLayer.HoverEntity);
            state = SubtaskState.Complete;
        }

        /// <summary>
        /// The step from the worker's cell to the container's cell, the way a belt passes items on.
        /// </summary>
        Vector3Int GetDirection()
        {
            var targetCell = container as Cell ?? (container as IDepotHoverEntity)?.cell;
            if (targetCell == null || worker.cell == null)
            {
                return Vector3Int.zero;
            }
            return targetCell.coords - worker.cell.coords;
        }

        public override string ToString()
        {
            return "DepotSubtask_DropObject";
        }
    }
}
