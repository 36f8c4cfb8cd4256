/*
 * Takes one object out of a container and hands it to a worker. That object is either the first
 * one found or, when a target id is given, a Product whose state id matches it. A targeted search
 * inspects one object of a snapshot per tick: a match at index 2 completes on the third tick, and
 * a miss over three objects fails on the fourth.
 */
using System.Linq;
using UnityEngine;

namespace DroneDepot
{
    public class DepotSubtask_PickupObject : DepotSubtask
    {
        /// <summary>
        /// Taken in the constructor, and only when targetId is set, so objects added to the
        /// container later are never searched.
        /// </summary>
        DepotObject[] searchingObjects;
        int searchingIndex;

        public Worker worker { get; private set; }
        public IDepotObjectContainer container { get; private set; }
        public string targetId { get; private set; }

        public DepotSubtask_PickupObject(Worker worker,IDepotObjectContainer container, string targetId = null)
        {
            this.worker = worker;
            this.container = container;
            this.targetId = targetId;
            if (targetId != null)
            {
                searchingObjects = Vodeo.VoHelp.ShuffleList(container.GetObjects());
                searchingIndex = 0;
            }
        }
        public override void OnTick()
        {
            var allObjects = container.GetObjects();
            if(targetId != null)
            {
                if(searchingIndex < searchingObjects.Length)
                {
                    var targetObject = searchingObjects[searchingIndex];
                    // Advanced before the checks, so a non-Product or a product with another id is
                    // passed over for good.
                    searchingIndex++;
                    if(targetObject is DroneDepot.Product product)
                    {
                        if (product.state.id == targetId)
                        {
                            // The snapshot may hold objects already taken by someone else; the
                            // live contents are checked before removing, and a product already
                            // gone is passed over so the search goes on.
                            if (container.GetObjects().Contains(product))
                            {
                                container.RemoveObject(targetObject);
                                worker.AddObject(targetObject, Vector3Int.zero);
                                state = SubtaskState.Complete;
                                Stop();
                                return;
                            }
                        }
                    }
                }else
                {
                    // Every snapshot entry has been tried; an empty container at construction ends
                    // up here on the first tick.
                    state = SubtaskState.Failed;
                    Stop();
                    return;
                }
            }else
            {
                if(allObjects.Length == 0)
                {
                    state = SubtaskState.Failed;
                    Stop();
                    return;
                }
                // Without a target, whatever sits at index 0 of the live contents is taken.
                var targetObject = allObjects[0];
                container.RemoveObject(targetObject);
                worker.AddObject(targetObject, Vector3Int.zero);
                state = SubtaskState.Complete;
                Stop();
            }
        }
        public override string ToString()
        {
            return "DepotSubtask_PickupObject";
        }
    }
}
