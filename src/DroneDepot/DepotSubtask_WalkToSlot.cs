/*
 * Moves a worker along grid cells to a structure slot, replanning whenever an object changes on a
 * cell still ahead. Start plans the path and Update steps the worker along it each frame. The
 * subscriptions on the remaining cells call back into EvaluatePath, and Stop removes them all.
 * Update reads path[0], so it is only valid between a successful Start and completion.
 */
using UnityEngine;
using Vodeo;

using System.Collections.Generic;

namespace DroneDepot
{
    public class DepotSubtask_WalkToSlot : DepotSubtask
    {
        /// <summary>
        /// Remaining cells to visit; the last entry is the slot cell and stays until the walk
        /// completes.
        /// </summary>
        List<Cell> path;

        public Worker worker { get; private set; }
        public StructureSlot slot { get; private set; }

        public DepotSubtask_WalkToSlot(Worker worker, StructureSlot slot)
        {
            this.worker = worker;
            this.slot = slot;
        }
        public override void Start()
        {
            if(slot == null)
            {
                state = SubtaskState.Failed;
                Stop();
                return;
            }
            // Set before planning, so a Failed state from a missing path stands.
            state = SubtaskState.InProgress;
            EvaluatePath();
        }
        public override void Stop()
        {
            ClearPath();
        }

        public override void Update()
        {
            var targetCell = path[0];
            var grid = targetCell.grid;
            var nextPosition = grid.CoordsToWorld(targetCell.coords);
            var currentPosition = worker.transform.position;
            var velocity = nextPosition - currentPosition;
            worker.RunWalkAnimation(nextPosition, currentPosition, velocity);

            var oldCoords = grid.WorldToCoords(worker.transform.position);

            worker.transform.position = Vector3.MoveTowards(currentPosition, nextPosition, worker.speed * Time.deltaTime);

            var newCoords = grid.WorldToCoords(worker.transform.position);
            // A cell is dropped as soon as the worker's grid coords change, not when it reaches
            // the cell's centre. The final cell is kept, so completion comes only from closing in
            // on its position. Example: path [c1, c2] becomes [c2] on entering c1 and stays [c2]
            // on entering c2.
            if (newCoords != oldCoords)
            {
                worker.EnterCell(grid.GetCell(newCoords));

                if(path.Count > 1)
                {
                    targetCell.onObjectChanged -= EvaluatePath;
                    path.Remove(targetCell);
                }
            }
            else if (VoHelp.IsClose(currentPosition, nextPosition))
            {
                // stop walking
                worker.ActivateIdleAnimation();
                state = SubtaskState.Complete;
                Stop();
            }
        }
        public override string ToString()
        {
            return "DepotSubtask_WalkToSlot";
        }

        void EvaluatePath()
        {
            ClearPath();
            var sourceCell = worker.cell;
            var grid = sourceCell.grid;
            // Already on the slot: a one-cell path with no subscription, so Update completes once
            // the worker is close to its own cell's position.
            if (sourceCell.coords == slot.coords)
            {
                path = new List<Cell>();
                path.Add(sourceCell);
            }
            else
            {
                path = sourceCell.grid.GetPath(sourceCell, grid.GetCell(slot.coords));
                if(path == null)
                {
                    state = SubtaskState.Failed;
                    Stop();
                    return;
                }
                path.RemoveAt(0);
                foreach(var cell in path)
                    cell.onObjectChanged += EvaluatePath;
            }
        }

        void ClearPath()
        {
            if (path == null)
                return;
            foreach(var cell in path)
                cell.onObjectChanged -= EvaluatePath;
            path = null;
        }
    }
}
