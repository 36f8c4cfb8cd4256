/*
 * Serves workers routed by the static RequestRestroom. Spawned restrooms join a shared static
 * list. RequestRestroom picks one, raises its queueSize, assigns the worker to its slot and
 * requests an operator. Update hands the first operator to AnswerNaturesCall, which holds the
 * worker at the restroom for ten ticks, calls doRestroom, restores its position, ends its task and
 * lowers queueSize.
 */
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot {
	public class Restroom : Structure {
		public WorkerSupervisor supervisor;
		public WorkerSlot workerSlotRestroom;

		Worker activeWorker;
		/// <summary>
		/// Counts workers sent here and not yet served.
		/// </summary>
		int queueSize;

		public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
			base.Spawn(prefab, cell, direction);
			supervisor.SetDepot(depot);
			supervisor.SetupOperateTask(workerSlotRestroom);
			allRestrooms.Add(this);
			
		}
		public override void Unspawn() {
			allRestrooms.Remove(this);
			supervisor.ClearOperateTask();
			supervisor.ClearInput();
			base.Unspawn();
		}
		/// <summary>
		/// Shared by all restrooms and read by the static RequestRestroom.
		/// </summary>
		static List<Restroom> allRestrooms = new List<Restroom>();

		/// <summary>
		/// Runs before the first scene loads, so each play session starts with an empty list.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		public static void ResetRestrooms() {
			allRestrooms.Clear();
		}

		/// <summary>
		/// A restroom destroyed with its scene is never unspawned, so it leaves the list here, and
		/// the next depot sends no worker to it.
		/// </summary>
		void OnDestroy() {
			allRestrooms.Remove(this);
		}

		public void Update() {
			if (!isSpawned)
				return;
			if (activeWorker)
				return;
			var operators = supervisor.GetOperators();
			if (operators.Count > 0 && !activeWorker) {
				AnswerNaturesCall(operators[0]);
			}
		}
		/// <summary>
		/// Picks among restrooms with the smallest queueSize (workers sent and not yet served), then
		/// the nearest to the worker; the first one wins ties on distance.
		/// </summary>
		public static void RequestRestroom(Worker worker) {
			// For example, with queue sizes 1, 0 and 0, the last two become candidates, and the
			// nearer one is chosen.
			var queueSize = int.MaxValue;
			var distance = float.MaxValue;
			List<Restroom> availableRestrooms = new List<Restroom>();
			Restroom foundRestroom = null;
			foreach (var restroom in allRestrooms) {
				if (restroom.queueSize < queueSize) {
					availableRestrooms.Clear();
					availableRestrooms.Add(restroom);
					queueSize = restroom.queueSize;
				} else if (restroom.queueSize == queueSize) {
					availableRestrooms.Add(restroom);
				}
			}
			foreach (var availableRestroom in availableRestrooms) {
				var restRoomDistance = Vector3Int.Distance(worker.cell.coords, availableRestroom.cell.coords);
				if (restRoomDistance < distance) {
					distance = restRoomDistance;
					foundRestroom = availableRestroom;
				}
			}
			// With no restrooms in the list, the worker is left unassigned.
			if (foundRestroom) {
				foundRestroom.queueSize++;
				foundRestroom.supervisor.AssignWorker(worker, foundRestroom.workerSlotRestroom);
				foundRestroom.supervisor.RequestOperateWorker(new TaskData(() => {
					// The request stays valid while any restroom exists.
					return allRestrooms.Count>0;
				}));
			}
		}
		async void AnswerNaturesCall(Worker worker) {
			activeWorker = worker;

			try {
				// The worker's position is saved and restored after its stay.
				var workerPos = worker.transform.position;
				worker.transform.position = transform.position;
				for(int i=0;i<10;i++)
				await CompanyController.I.WaitUntilTick();

				worker.doRestroom();
				worker.transform.position = workerPos;
			} catch (System.Exception e) {
				AsyncUtils.HandleException(e);
			}
			// activeWorker is the same worker passed in, so its task is ended here even after an
			// exception.
			activeWorker.UnassignTask(worker.activeTask);
			activeWorker.StopActiveTask(true);
			activeWorker = null;
			queueSize--;
		}
	}
}
