/*
 * Spawns random prefabs into the cell in front of its required Structure on a timer. Update counts
 * the timer down only while the structure is spawned, and SpawnObject tries to place one instance.
 * The timer resets only when the target container accepts the object, so a blocked or off-grid
 * cell is retried every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot {
	[RequireComponent(typeof(Structure))]
	public class ObjectSource : MonoBehaviour {
		public List<DepotObject> spawnPrefabs;
		public float spawnRate = 1f;
		public Transform spawnSpot;

		float timeToSpawn;
		public Structure structure { get; private set; }

		void Awake() {
			structure = GetComponent<Structure>();
			// The first spawn comes after half the rate; for example, a spawnRate of 1 gives a
			// first attempt at 0.5 s.
			timeToSpawn = spawnRate * 0.5f;
		}
		void Update() {
			if (!structure.isSpawned)
				return;
			timeToSpawn -= Time.deltaTime;
			if (timeToSpawn <= 0) {
				SpawnObject();
			}
		}
		public void SpawnObject() {
			DepotGrid grid = structure.cell.grid;
			var forward = DepotGrid.GetForward(structure.rotation);
			var spawnCoords = structure.cell.coords + forward;
			// Returning here leaves timeToSpawn at or below zero, so the attempt repeats every
			// frame.
			if (!grid.IsInBounds(spawnCoords))
				return;
			Cell spawnCell = grid.GetCell(spawnCoords);
			IDepotObjectContainer spawnContainer = spawnCell.GetTopContainer();
			DepotObject depotObject = spawnPrefabs.PickRandom();
			// Properties are set up on the prefab itself, and the container's check runs on the
			// prefab before any instance exists.
			depotObject.SetupProperties();
			if (spawnContainer.CanAddObject(depotObject, forward)) {
				DepotObject instance = Instantiate<DepotObject>(depotObject);
				instance.transform.position = spawnSpot.position;
				instance.Spawn(depotObject, spawnCell, forward);
				timeToSpawn = spawnRate;
			}
		}
	}
}
