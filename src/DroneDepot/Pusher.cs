/*
 * Every cooldown ticks, moves the last object of the cell in front into the cell two ahead.
 * OnSpawned hooks onMoved and the company tick. OnMoved recomputes both cells and resets the
 * cooldown, and OnTick counts down and pushes only conveyable objects that the target container
 * accepts.
 */
using UnityEngine;
using Vodeo;

namespace DroneDepot {
	public class Pusher : Structure {
		public Animator animator;
		public int cooldown = 1;

		public Cell pushFromCell { get; private set; }
		public Cell pushToCell { get; private set; }
		public bool canOperate { get; private set; }
		public int cooldownAt { get; private set; }

		protected override void OnSpawned() {
			onMoved += OnMoved;
			CompanyController.I.onTick += OnTick;
		}

		protected override void OnUnspawned() {
			onMoved -= OnMoved;
			CompanyController.I.onTick -= OnTick;
		}

		void OnMoved() {
			pushFromCell = cell.grid.GetCell(cell.coords + forward);
			pushToCell = cell.grid.GetCell(cell.coords + forward + forward);
			// If either cell is off the grid, the pusher stays idle.
			canOperate = pushFromCell != null && pushToCell != null;
			cooldownAt = cooldown;
		}

		void OnTick() {
			if (!canOperate)
				return;
			// With cooldown 1, the first tick brings cooldownAt to 0 and tries a push; a failed
			// push leaves it at or below zero, so the push is retried every tick.
			cooldownAt -= 1;
			if (cooldownAt <= 0) {
				IDepotObjectContainer container = pushFromCell.GetTopContainer();
				DepotObject[] lastObjectArray = container.GetObjects();
				if (lastObjectArray.Length > 0) {
					// The last entry of the container's array is pushed.
					DepotObject lastObject = lastObjectArray[lastObjectArray.Length-1];
					IDepotObjectContainer nextContainer = pushToCell.GetTopContainer();
					if (lastObject.isConveyable && nextContainer.CanAddObject(lastObject, forward)) {
						animator.SetTrigger("Push");
						container.RemoveObject(lastObject);
						nextContainer.AddObject(lastObject, forward);
						cooldownAt = cooldown;
					}
				}
			}
		}
	}
}
