/*
 * A conveyor that holds one object at a time and has an operator scan it. After three ticks, a
 * product whose state exists and is not yet scanned waits three more ticks, is marked scanned in
 * ProductPool, and moves to the cell in front. Non-products, stateless products and already
 * scanned ones go to the left cell. Update starts ScanProduct when an object and an operator are
 * present, and isScanning blocks both new scans and new objects until it ends.
 */
using UnityEngine;
using Vodeo;
using System;
using System.Threading.Tasks;

namespace DroneDepot {
	public class ScanningStation : Conveyor {
		public WorkerSupervisor supervisor;
		public WorkerSlot workerSlot;

		private bool isScanning;

		protected override bool IsSpotAvailable(float min, float max) {
			if (isScanning)
				return false;
			if (!base.IsSpotAvailable(min, max))
				return false;
			return depotObjects.Count == 0;
		}

		private void OnEnable() {
			onObjectAdded += OnObjectAdded;
		}

		private void OnDisable() {
			onObjectAdded -= OnObjectAdded;
		}

		public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
			base.Spawn(prefab, cell, direction);
			supervisor.SetDepot(depot);
			supervisor.SetupOperateTask(workerSlot);
		}
		public override void Unspawn() {
			supervisor.ClearOperateTask();
			base.Unspawn();
		}
		protected override void Update() {
			base.Update();
			if (!isSpawned)
				return;
			if (isScanning)
				return;
			if (depotObjects.Count == 0)
				return;
			var operators = supervisor.GetOperators();
			if (operators.Count > 0) {
				ScanProduct(operators[0], depotObjects[0]);
			}
		}



		async void ScanProduct(Worker worker, DepotObject depotObject) {
			isScanning = true;
			try {
				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();

				Product product = depotObject as Product;
				// An already scanned or stateless product is trashed instead of rescanned.
				if (product && (product.state == null || product.state.isScanned))
					product = null;

				if (product) {
					await CompanyController.I.WaitUntilTick();
					await CompanyController.I.WaitUntilTick();
					await CompanyController.I.WaitUntilTick();
					// The product is marked scanned before the wait for the next cell to open.
					ProductPool.I.SetScannedTrue(product.state.id);
					Cell nextCell = cell.grid.GetCell(cell.coords+forward);
					// If the station is disabled while waiting, the move below still runs.
					await WaitForOpening(depotObject, nextCell, forward);
					RemoveObject(depotObject);
					nextCell.GetTopContainer().AddObject(depotObject, forward);
				} else {
					await TrashObject(depotObject);
				}
			} catch (Exception e) {
				AsyncUtils.HandleException(e);
			}
			// Runs after success or a caught exception, which frees the station and dismisses the
			// operator.
			isScanning = false;
			supervisor.DismissOperateWorker();
		}
		async Task TrashObject(DepotObject depotObject) {
			// The left cell is coords minus right, and the object enters it in the -right
			// direction.
			var leftCell = cell.grid.GetCell(cell.coords - right);
			await WaitForOpening(depotObject, leftCell, -right);
			RemoveObject(depotObject);
			leftCell.GetTopContainer().AddObject(depotObject, -right);
		}
		async Task WaitForOpening(DepotObject depotObject, Cell onCell, Vector3Int addDirection) {
			while (isActiveAndEnabled) {
				await CompanyController.I.WaitUntilTick();
				if (onCell!=null) {
					if (onCell.GetTopContainer().CanAddObject(depotObject, addDirection))
						return;
				} else {
					Debug.LogWarning("Package station permanently stuck!");
				}
			}
			Debug.LogWarning("Package station disabled during operate procedure");
		}

		void OnObjectAdded(DepotObject depotObject) {
			// The request stays valid while the belt holds any object.
			supervisor.RequestOperateWorker(new TaskData(() => {
				return depotObjects.Count>0;
			}));
		}
	}
}
