/*
 * A depot task of type Operate tied to one worker slot; it gives any worker the same two-step
 * plan: walk to the slot, then operate it. activeOperators filters the base activeWorkers to those
 * currently operating and builds a new list on every read.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Vodeo;
using System.Linq;
using Object = UnityEngine.Object;
using System.Threading.Tasks;

namespace DroneDepot {
	public class OperateTask : DepotTask {
		public override DepotTaskType type => DepotTaskType.Operate;

		public List<Worker> activeOperators => activeWorkers.Where(w => w.isOperating).ToList();
		public WorkerSlot slot { get; private set; }
		public OperateTask(DepotState depot, WorkerSlot slot)
			: base(depot) {
			this.slot = slot;
		}

		public override List<DepotSubtask> GetSubtasks(Worker worker, TaskData taskData) {
			var subtasks = new List<DepotSubtask>();
			// Walking must come first so the worker is at the slot before operating.
			subtasks.Add(new DepotSubtask_WalkToSlot(worker, slot));
			subtasks.Add(new DepotSubtask_Operate(worker, slot));
			return subtasks;
		}

		public override string ToString() {
			return "Operate Task";
		}
	}
}
