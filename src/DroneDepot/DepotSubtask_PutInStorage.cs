/*
 * Carries the object a worker holds to a shelf in a storage zone and drops it there, chaining a
 * WalkToSlot subtask and then a DropObject subtask held in activeSubtask. Update drives the walk
 * each frame, while OnTick drives the drop and retries the shelf lookup; internalState tells which
 * of the two is live. When the walk ends, the shelf is checked again. If it is gone or can no
 * longer take the object, a new closest shelf is looked up and walked to.
 */
using UnityEngine;

namespace DroneDepot
{
    public class DepotSubtask_PutInStorage : DepotSubtask
    {
        /// <summary>
        /// Stays None until Start; neither Update nor OnTick acts in None.
        /// </summary>
        InternalState internalState;
        DepotSubtask activeSubtask;

        //target object
        Shelving shelf;

        public Worker worker { get; private set; }
        public DepotZone storageZone { get; private set; }

        public DepotSubtask_PutInStorage(Worker worker,DepotZone storageZone)
        {
            this.worker = worker;
            this.storageZone = storageZone;
        }

        public override void Start()
        {
            FindStorage();
            state = SubtaskState.InProgress;
        }
        /// <summary>
        /// Only the current child subtask is stopped; the shelf and internal state are left as they
        /// are.
        /// </summary>
        public override void Stop()
        {
            if(activeSubtask != null)
            {
                activeSubtask.Stop();
            }
        }
        public override void Update()
        {
            if(internalState == InternalState.Walking)
            {
                activeSubtask.Update();
                if (activeSubtask.state == SubtaskState.Failed)
                {
                    state = SubtaskState.Failed;
                    Stop();
                    return;
                }
                else if (activeSubtask.state == SubtaskState.Complete)
                {
                    // the state does not match the goal, try once again 
                    if (shelf.isSpawned && shelf.CanAddObject(worker.holdingObject, shelf.slot.GetForward()))
                    {
                        PlaceInStorage();
                    }else
                    {
                        FindStorage();
                    }
                }
            }
        }
        public override void OnTick()
        {
            switch (internalState)
            {
                case InternalState.WaitingForStorage:
                    {
                        FindStorage();
                        break;
                    }
                case InternalState.Dropping:
                    {
                        activeSubtask.OnTick();
                        if (activeSubtask.state == SubtaskState.Failed)
                        {
                            state = SubtaskState.Failed;
                            Stop();
                            return;
                        }
                        else if (activeSubtask.state == SubtaskState.Complete)
                        {
                            state = SubtaskState.Complete;
                            Stop();
                            return;
                        }else
                        {
                            // A drop still in progress after its tick falls back to looking for a
                            // shelf, which replaces activeSubtask with a new walk.
                            FindStorage();
                        }
                        break;
                    }
            }
           
        }
        void FindStorage()
        {
            if(worker.holdingObject == null)
            {
                state = SubtaskState.Failed;
                Stop();
                return;
            }
            // Set first so that, if no shelf is found, OnTick retries the lookup on every tick.
            internalState = InternalState.WaitingForStorage;
            
            shelf = GetShelf(worker.holdingObject);
            if(shelf != null)
            {
                activeSubtask = new DepotSubtask_WalkToSlot(worker, shelf.slot);
                activeSubtask.Start();
                internalState = InternalState.Walking;
            }
        }
        /// <summary>
        /// Reached from Update only after the walk ended with the shelf still spawned and able to
        /// take the held object.
        /// </summary>
        void PlaceInStorage()
        {
            internalState = InternalState.Dropping;

            activeSubtask = new DepotSubtask_DropObject(worker, shelf);
            activeSubtask.Start();
        }

        Shelving GetShelf(DepotObject depotObject)
        {
            if (depotObject == null)
                return null;

            // Distance is measured from the worker's current cell, so a repeat lookup after
            // walking can pick a different shelf.
            return storageZone.GetClosestShelf(worker.cell.coords,depotObject);
        }

        public override string ToString()
        {
            return "DepotSubtask_PutInStorage";
        }

        enum InternalState
        {
            None,
            WaitingForStorage,
            Walking,
            Dropping,
        }
    }
}
