/*
 * Combines ordered products into one package per order. Update reserves the first unreserved order
 * in OrderPool and limits the transport slot to that order's products. An arriving object makes
 * OnObjectAdded ask the supervisor for an operator, and once one is present Update starts
 * PackageProduct. That async routine, guarded by isPackaging, adds matching products to an open
 * package and sends everything else to the left cell. The package spawns forward once it holds as
 * many IDs as the order has productInfo entries. All waits are counted in company ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using Vodeo;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace DroneDepot {
	public class PackageStation : Structure, IDepotObjectContainer, ITransportTaskInput, IConnectionNodeController {
		public WorkerSupervisor supervisor;
		public WorkerSlot workerSlotPackaging;
		public WorkerSlot workerSlotTransport;
		public ConnectionNode connectionNode;
		public Package packagePrefab;
		public GameObject smokeEffect;

		/// <summary>
		/// The package being built; it stays inactive and off the grid until complete.
		/// </summary>
		private Package activePackage;
		/// <summary>
		/// The order this station is packing; null lets Update reserve a new one.
		/// </summary>
		private OrderState reservedorder;
		private bool isPackaging;
		private DepotObject activeObject;

		public System.Action<DepotObject> onObjectAdded { get; set; }
		public System.Action<DepotObject> onObjectRemoved { get; set; }
		public ConnectionNode node => connectionNode;

		public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection) {
			// Accepts a single object, and none while a packaging routine runs.
			if (isPackaging || activeObject)
				return false;
			return true;
		}
		private void OnEnable() {
			onObjectAdded += OnObjectAdded;
		}
		private void OnDisable() {
			onObjectAdded -= OnObjectAdded;
		}
		public void AddObject(DepotObject depotObject, Vector3Int addDirection) {
			if (activeObject == null) {
				activeObject = depotObject;
				// The held object is snapped to the connection node's position.
				activeObject.transform.position = connectionNode.transform.position;
			}

			depotObject.containers.Add(this);
			onObjectAdded?.Invoke(depotObject);
		}
		public void RemoveObject(DepotObject depotObject) {
			if (depotObject == activeObject) {
				activeObject = null;
				depotObject.containers.Remove(this);
				onObjectRemoved?.Invoke(depotObject);
			} else {
				Debug.LogError("Trying to remove object not present.");
			}
		}
		/// <summary>
		/// Returns null, not an empty array, when nothing is held, so callers must check for null.
		/// </summary>
		public DepotObject[] GetObjects() {
			if (activeObject)
				return new[] { activeObject };
			return null;
		}
		public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
			base.Spawn(prefab, cell, direction);
			supervisor.SetDepot(depot);
			supervisor.SetupOperateTask(workerSlotPackaging);

			supervisor.SetInput(this);
			// An empty valid-input set means the transport slot accepts nothing until an order is
			// reserved.
			workerSlotTransport.setValidInput(new DepotObject[0]);
		}
		public override void Unspawn() {
			Debug.Log("unspawning");
			supervisor.ClearOperateTask();
			supervisor.ClearInput();
			base.Unspawn();
		}
		public TransportTarget GetInputTarget(TransportTask task, TaskData taskData) {
			return new TransportTarget {
				container = this,
				slot = workerSlotTransport
			};
		}

		public ConnectionNode GetNode() => node;

		/// <summary>
		/// The connection's task is passed on, but GetInputTarget ignores it, so the target is
		/// always this station and its transport slot.
		/// </summary>
		public TransportTarget GetTransportTarget(DepotConnection connection, Worker worker, TaskData taskData) => GetInputTarget(connection.input.supervisor.transportTask, taskData);
		
		public void Update() {
			if (!isSpawned)
				return;
			if (isPackaging)
				return;
			var operators = supervisor.GetOperators();

			// With an operator and an object, packaging starts; otherwise, with no order reserved,
			// the station reserves one.
			if (operators.Count > 0 && activeObject) {
				PackageProduct(operators[0], activeObject);
			}
			else if (reservedorder == null) {
				// Takes the first order without packagingReserved, marks it and each of its
				// product states reserved, and narrows the transport slot to those objects; at
				// most one reservation per frame.
				foreach (var order in OrderPool.I.allOrders) {
					
					if (!order.packagingReserved) {
						order.packagingReserved = true;
						foreach (var item in order.productObjects) {
							item.state.isReserved = true;
						}
						workerSlotTransport.setValidInput(order.productObjects);
						reservedorder = order;
						return;
					}
				}
			}
		}

		/// <summary>
		/// async void: exceptions are caught and passed to AsyncUtils, and the lines after the try
		/// run in either case, so isPackaging is cleared and the worker dismissed.
		/// </summary>
		async void PackageProduct(Worker worker, DepotObject depotObject) {
			isPackaging = true;
			try {
				var productPos = depotObject.transform.position;

				// Three ticks of handling time pass before the object is judged.
				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();
				await CompanyController.I.WaitUntilTick();

				Product product = depotObject as Product;
				// A non-product, a product without state, or an unordered product all end up
				// trashed below.
				if (product && (product.state == null || !product.state.isOrdered))
					product = null;

				if (product) {
					Cell nextCell = cell.grid.GetCell(cell.coords+forward);
					// A new package opens only if none is open and the product's order is the same
					// instance as the reserved order.
					if (!activePackage && reservedorder == OrderPool.I.GetOrderForProduct(product.state.id)) {

						smokeEffect.SetActive(true);
						await CompanyController.I.WaitUntilTick();
						await CompanyController.I.WaitUntilTick();
						await CompanyController.I.WaitUntilTick();
						packagePrefab.SetupProperties();
						// Waits until the cell in front could accept a package; the finished
						// package waits for it again before it is placed.
						await WaitForOpening(packagePrefab, nextCell, forward);

						// Created inactive at the product's position; it is shown only when the
						// order is complete.
						Package package = Instantiate<Package>(packagePrefab);
						package.gameObject.SetActive(false);
						package.transform.position = productPos;
						package.productIDs.Add(product.state.id);
						
						// Removing before unspawning clears activeObject and fires
						// onObjectRemoved.
						RemoveObject(product);
						product.Unspawn();
						smokeEffect.SetActive(false);
						activePackage = package;
					}
					else if (activePackage){

						// An order is compared by reference against the order of the package's
						// first ID; a mismatch sends the product to the left cell.
						if (OrderPool.I.GetOrderForProduct(activePackage.productIDs.First()) != OrderPool.I.GetOrderForProduct(product.state.id))
							await TrashObject(depotObject);
						else{

							smokeEffect.SetActive(true);
							await CompanyController.I.WaitUntilTick();
							await CompanyController.I.WaitUntilTick();
							await CompanyController.I.WaitUntilTick();

							activePackage.productIDs.Add(product.state.id);
							RemoveObject(product);
							product.Unspawn();
							smokeEffect.SetActive(false);
						}
					}
					else {
						Debug.Log("wrong product brought to packaging station, this should not happen");
						await TrashObject(depotObject);
					}

					// Completion is when the ID count equals the order's productInfo length; for
					// example, a three-item order finishes on its third accepted product, and a
					// one-item order finishes right after the package is created.
					if (activePackage != null && OrderPool.I.GetOrderForProduct(activePackage.productIDs.First()).productInfo.Length == activePackage.productIDs.Count) {
						
						await WaitForOpening(packagePrefab, nextCell, forward);
						activePackage.gameObject.SetActive(true);
						activePackage.Spawn(packagePrefab, nextCell, forward);
						activePackage = null;
						// Resetting the slot and reservation lets the next Update reserve another
						// order.
						workerSlotTransport.setValidInput(new DepotObject[0]);
						reservedorder = null;
					}
				} else {
					await TrashObject(depotObject);
				}
			} catch (Exception e) {
				AsyncUtils.HandleException(e);
			}
			isPackaging = false;
			supervisor.DismissOperateWorker();
		}
		/// <summary>
		/// Waits until the cell on the left (coords minus right) accepts the object, then moves it
		/// there in the -right direction.
		/// </summary>
		async Task TrashObject(DepotObject depotObject) {
			var leftCell = cell.grid.GetCell(cell.coords - right);
			await WaitForOpening(depotObject, leftCell, -right);
			RemoveObject(depotObject);
			leftCell.GetTopContainer().AddObject(depotObject, -right);
		}
		/// <summary>
		/// Polls once per tick. It returns when the container accepts the object, or ends after the
		/// loop, with a log, once the component is no longer active and enabled; callers continue
		/// in both cases. A null cell logs every tick while active.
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
			// The request stays valid only while an object is held.
			supervisor.RequestOperateWorker(new TaskData(() => {
				return activeObject != null;
			}));
		}
	}
	
}
