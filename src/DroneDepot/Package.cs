/*
 * A grabbable, deliverable depot object that collects product IDs. On unspawn it runs the base
 * teardown, then destroys its GameObject after a 0.25 s coroutine delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot {
	public class Package : DepotObjectGrabbable, IDeliverable {
		public System.Action<Product> onProductUnspawn;
		public List<string> productIDs;
		public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
			base.Spawn(prefab, cell, direction);

		}
		public override void Unspawn() {
			base.Unspawn();
			StartCoroutine(DestroyCo());
		}
		IEnumerator DestroyCo() {
			yield return new WaitForSeconds(0.25f);
			Destroy(gameObject);
		}
	}
}
