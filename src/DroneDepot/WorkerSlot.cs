/*
 * A StructureSlot that can carry a worker supervisor and an optional filter on which objects it
 * accepts.
 */
using UnityEngine;
using System.Linq;

namespace DroneDepot {
    public class WorkerSlot : StructureSlot {
        public WorkerSupervisor supervisor {
            get; private set;
        }
        public bool canAssignWorker;

        private DepotObject[] validInputs;

        public void AssignSupervisor(WorkerSupervisor supervisor) {
            this.supervisor = supervisor;
        }

        public void ClearSupervisor() {
            this.supervisor = null;
        }

        /// <summary>
        /// A null object or a filter that was never set accepts anything, and an empty filter
        /// accepts nothing; otherwise the object must be one of the listed instances.
        /// </summary>
        public bool isValidInput(DepotObject depotObject) {
            if (depotObject == null)
                return true;
            if (validInputs == null)
                return true;
            if (validInputs.Count() == 0)
                return false;
            foreach (DepotObject inputObj in validInputs) {
                if (depotObject == inputObj)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the given array itself; passing null removes the filter.
        /// </summary>
        public void setValidInput(DepotObject[] validInputs) {
            this.validInputs = validInputs;
        }
    }
}
