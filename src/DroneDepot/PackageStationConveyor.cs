/*
 * A conveyor that holds one object at a time and packs it with an operator. Unlike an
 * order-reserving station, any ordered product opens a package when none is open, later products
 * from the same order are added, and anything else is trashed to the left cell. Update starts
 * PackageProduct when an object and an operator are present. The package spawns forward,
 * activated, once its ID count matches the order's productInfo length.
 */
using UnityEngine;
using Vodeo;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace DroneDepot {
	public class PackageStationConveyor : Conveyor {
		public WorkerSupervisor supervisor;
		public WorkerSlot workerSlot;
		public Package packagePrefab;

		private Package activePackage;
		private bool isPackaging;

		/// <summary>
		/// The belt takes a new object only when no packaging runs, the base allows it, and the
		/// belt is empty.
		/// </summary>
		protected override bool IsSpotAvailable(float min, float max) {
			if (isPackaging)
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
			// The base update runs first, so belt movement continues during packaging.
			base.Update();
			if (!isSpawned)
				return;
			if (isPackaging)
				return;
			if (depotObjects.Count == 0)
				return;
			var operators = supervisor.GetOperators();
			if (operators.Count > 0) {
				PackageProduct(operators[0], depotObjects[0]);
			}
		}



		async void PackageProduct(Worker worker, DepotObject depotObject) {
			isPackaging = true;
			try {
				var productPos = depotObject.transform.position;

				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();

				Product product = depotObject as Product;
				if (product && (product.state == null || !product.state.isOrdered))
					product = null;

				if (product) {
					Cell nextCell = cell.grid.GetCell(cell.coords+forward);
					// No reservation check here: the first ordered product sets which order the
					// package belongs to.
					if (!activePackage) {
						await CompanyController.I.WaitUntilTick();
						await CompanyController.I.WaitUntilTick();
						await CompanyController.I.WaitUntilTick();
						packagePrefab.SetupProperties();
						await WaitForOpening(packagePrefab, nextCell, forward);

						Package package = Instantiate<Package>(packagePrefab);
						package.gameObject.SetActive(false);
						package.transform.position = productPos;
						package.productIDs.Add(product.state.id);
						
						RemoveObject(product);
						product.Unspawn();
						activePackage = package;
						
					} else if (activePackage){
						// Orders are compared by reference; a product of another order is trashed
						// while the package stays open.
						if (OrderPool.I.GetOrderForProduct(activePackage.productIDs.First()) != OrderPool.I.GetOrderForProduct(product.state.id))
							await TrashObject(depotObject);
						else{
							await CompanyController.I.WaitUntilTick();
							await CompanyController.I.WaitUntilTick();
							await CompanyController.I.WaitUntilTick();
							activePackage.productIDs.Add(product.state.id);
							RemoveObject(product);
							product.Unspawn();
						}
					}
					// Both branches above leave activePackage set, so it is non-null here; the
					// check also runs after a product was trashed.
					if (OrderPool.I.GetOrderForProduct(activePackage.productIDs.First()).productInfo.Length == activePackage.productIDs.Count) {
						await WaitForOpening(packagePrefab, nextCell, forward);
						activePackage.gameObject.SetActive(true);
						activePackage.Spawn(packagePrefab, nextCell, forward);
						activePackage = null;
					}
				} else {
					await TrashObject(depotObject);
				}
			} catch (Exception e) {
				AsyncUtils.HandleException(e);
			}
			// Runs after success or a caught exception, which frees the conveyor and dismisses the
			// operator.
			isPackaging = false;
			supervisor.DismissOperateWorker();
		}
		/// <summary>
		/// Waits for the left cell (coords minus right) to accept the object, then moves it there
		/// in the -right direction.
		/// </summary>
		async Task TrashObject(DepotObject depotObject) {
			var leftCell = cell.grid.GetCell(cell.coords - right);
			await WaitForOpening(depotObject, leftCell, -right);
			RemoveObject(depotObject);
			leftCell.GetTopContainer().AddObject(depotObject, -right);
		}
		/// <summary>
		/// Polls once per tick until the container accepts the object or the component stops being
		/// active and enabled; callers continue in both cases.
		/// </summary>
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
