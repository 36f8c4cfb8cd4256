/*
 * Defines a transport job that turns a connection's output and the task's input into an ordered
 * list of worker subtasks: collect on the output side, then deliver on the input side.
 */
using System.Collections.Generic;
using Vodeo;
using UnityEngine;
using System.Linq;

namespace DroneDepot {
    /// <summary>
    /// A place where an object is picked up or delivered; GetSubtasks checks slot first, then zone.
    /// </summary>
    public class TransportTarget {
        public IDepotObjectContainer container;
        public WorkerSlot slot;
        public DepotZone zone;
    }

    public class TransportTask : DepotTask {
        public ITransportTaskInput transportInput { get; private set; }

        public override DepotTaskType type { get { return DepotTaskType.Transport; } }

        public TransportTask(DepotState depot, ITransportTaskInput transportInput) : base(depot) {
            // A null input is only logged, and it is still stored.
            if (transportInput == null) {
                Debug.LogError("DepotConnection does not support null input");
            }
            this.transportInput = transportInput;
        }

        public override List<DepotSubtask> GetSubtasks(Worker worker, TaskData taskData) {
            if (taskData.connection == null) {
                Debug.LogError("TransportTasks require a connection");
            }

            List<DepotSubtask> subtasks = new List<DepotSubtask>();

            // The pickup side comes from the supervisor of the connection's output, and the
            // delivery side from this task's own input.
            TransportTarget outputTarget = taskData.connection.output.supervisor.transportOutput.GetOutputTarget(this, taskData);
            TransportTarget inputTarget = transportInput.GetInputTarget(this, taskData);
            // With no pickup target, the worker gets a list holding only DepotSubtask_Fail.
            if (outputTarget == null) {
                subtasks.Add(new DepotSubtask_Fail());
                return subtasks;
            }

            // Go to pickup target
            if (outputTarget.slot != null) {
                // The walk comes before the pickup; the object to take is named by
                // taskData.targetId.
                subtasks.Add(new DepotSubtask_WalkToSlot(worker, outputTarget.slot));
                subtasks.Add(new DepotSubtask_PickupObject(worker, outputTarget.container, taskData.targetId));
            } else if (outputTarget.zone != null) {
                Debug.LogError("Pickup from zone without targetId is not implemented.");
                return null;
            }

            // Go to input target
            if (inputTarget.slot != null) {
                subtasks.Add(new DepotSubtask_WalkToSlot(worker, inputTarget.slot));
                subtasks.Add(new DepotSubtask_DropObject(worker, inputTarget.container));
            } else if (inputTarget.zone != null) {
                // Zone delivery has no walk step first; DepotSubtask_PutInStorage is given only
                // the zone.
                subtasks.Add(new DepotSubtask_PutInStorage(worker, inputTarget.zone));
            }

            return subtasks;
        }

        public override string ToString() {
            return "Transport Task";
        }

    }
}
