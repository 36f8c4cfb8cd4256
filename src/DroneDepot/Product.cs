/*
 * A grabbable object bound on spawn to a ProductState, looked up by an ID from the
 * OrderMenuController. It registers in depot.products and listens to the state's onOrdered. When
 * ordered, it swaps its material and asks the storage zone at its cell for transport. Unspawn
 * removes the registration and destroys the object after 0.25 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot {
	public class Product : DepotObjectGrabbable {
		public Renderer useRenderer;
		public Material orderedMaterial;

		public ProductState state { get; set; }

		public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
			base.Spawn(prefab, cell, direction);
			string productId = FindObjectOfType<OrderMenuController>().GetID("product");
			// With no ID, state stays null, and Unspawn skips the deregistration.
			if (productId != null) {
				ProductPool productPool = FindObjectOfType<ProductPool>();
				state = productPool.GetState(productId);
				depot.products[productId] = this;
				state.onOrdered += OnOrdered;
				state.productObject = this;
			}
		}
		public override void Unspawn() {
			base.Unspawn();
			if (state != null) {
				var orderMenuController = FindObjectsOfType<OrderMenuController>()[0];
				depot.products.Remove(state.id);
				state.onOrdered -= OnOrdered;
			}
			StartCoroutine(DestroyCo());
		}
		IEnumerator DestroyCo() {
			yield return new WaitForSeconds(0.25f);
			Destroy(gameObject);
		}
		void OnOrdered() {
			useRenderer.sharedMaterial = orderedMaterial;
			if (cell != null) {
				RequestPickup();
			}
		}
		public void RequestPickup() {
			if (cell == null) {
				Debug.LogError("NO CELL");
				return;
			}
			var coords = cell.coords;
			List<DepotZone> zones = depot.GetZonesAtCoords(coords, DepotZone.Type.Storage);
			if (zones.Count > 0) {
				// Coordinates are captured at request time, so the request lapses once the product
				// unspawns or leaves that cell.
				TaskData taskData = new TaskData(() => {
					return isSpawned && cell != null && cell.coords == coords;
				});
				taskData.targetId = state.id;
				// Only the first storage zone at the cell is asked.
				zones[0].onTransportRequest?.Invoke(taskData, this);
			}
		}
	}
}
