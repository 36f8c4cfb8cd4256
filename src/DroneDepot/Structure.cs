/*
 * Base for placeable depot buildings: keeps a static list of spawned structures, owns the
 * WorkerSlot children and records each slot in the grid cell it covers. SetupProperties gathers
 * and binds the slots. Spawn claims their cells and registers the structure, and Unspawn undoes
 * both. Rotation releases the slots before turning and reclaims them afterwards, because each
 * slot's coordinates depend on the rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot {
    public class Structure : DepotObject {
        /// <summary>
        /// Filled by Spawn and emptied by Unspawn, so it lists only structures that are currently
        /// placed.
        /// </summary>
        public static List<Structure> allStructures = new List<Structure>();

        public StructureCategory category = StructureCategory.Other;
        public string displayName;
        public int cost = 100;
        public Sprite thumbnail;
        public StructureValidLocation validLocation;
        public Action onMoved;
        public int powerUsagePerTick;

        public int powerUsageThisMonth {
            get; // Immediately set in Spawn.
            set;
        }

        public WorkerSlot[] slots {
            get; private set;
        }

        /// <summary>
        /// Uses the assigned cell when there is one and otherwise falls back to GetCell().
        /// </summary>
        public DepotGrid grid {
            get {
                if (this.cell != null)
                    return this.cell.grid;
                return this.GetCell().grid;
            }
        }

        public virtual DepotZone.Type zoneType {
            get {
                return DepotZone.Type.None;
            }
        }

        public virtual Vector3Int[] zoneCoords {
            get {
                return new Vector3Int[0];
            }
        }

        public override void SetupProperties() {
            base.SetupProperties();

            // Includes slots on any child object; each is bound back to this structure so its
            // coords can follow the structure's cell and rotation.
            slots = GetComponentsInChildren<WorkerSlot>();
            foreach (WorkerSlot slot in slots) {
                slot.Setup(this);
            }
        }

        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
            base.Spawn(prefab, cell, direction);
            ClaimSlots();
            this.powerUsageThisMonth = 0;

            allStructures.Add(this);
            onMoved?.Invoke();

            if (this.GetComponent<Multiblock>())
                this.GetComponent<Multiblock>().BuildSubStructures();
        }

        public override void Unspawn() {
            allStructures.Remove(this);
            UnclaimSlots();
            base.Unspawn();
        }

        /// <summary>
        /// Tries rotation+1, +2 and +3 in turn and applies the first one the grid accepts. Values
        /// are not wrapped, so from rotation 1 it tests 2, 3 and 4; if none fits, nothing changes.
        /// </summary>
        public void RotateClockwise() {
            // 3 options to check
            for (int i = 1; i <= 3; i++) {
                int r = this.rotation + i;
                PendingStructure preview = GetRotatedPreview(r);

                if (grid.CanBuild(preview)) {
                    SetRotation(r);
                    return;
                }
            }
        }

        /// <summary>
        /// Slot coords are computed from the current rotation, so cells must be released under the
        /// old rotation before it changes and claimed under the new one afterwards.
        /// </summary>
        public override void SetRotation(int newRotation) {
            if (isSpawned) {
                UnclaimSlots();
            }

            base.SetRotation(newRotation);

            if (isSpawned) {
                ClaimSlots();
            }

            if (isSpawned)
                onMoved?.Invoke();
        }

        public virtual Sprite GetIcon() {
            return thumbnail;
        }

        /// <summary>
        /// Only switches slots on; with assignableOnly set, slots without canAssignWorker are left
        /// as they were.
        /// </summary>
        public void ShowSlots(bool assignableOnly = false) {
            foreach (WorkerSlot slot in slots) {
                if (!assignableOnly || slot.canAssignWorker)
                    slot.gameObject.SetActive(true);
            }
        }

        public void HideSlots() {
            foreach (WorkerSlot slot in slots) {
                slot.gameObject.SetActive(false);
            }
        }

        public void ClaimSlots() {
            foreach (WorkerSlot slot in slots) {
                Cell cell = grid.GetCell(slot.coords);
                // A cell that already holds a slot is logged, and this slot still takes it over.
                if (cell.slot != null) {
                    Debug.LogError("Can only have one slot per cell!");
                }
                cell.slot = slot;
            }
        }

        public void UnclaimSlots() {
            foreach (WorkerSlot slot in slots) {
                Cell cell = grid.GetCell(slot.coords);
                // Clears only cells that still point at this slot, so a cell that another slot has
                // since claimed keeps it.
                if (cell.slot == slot) {
                    cell.slot = null;
                }
            }
        }

        /// <summary>
        /// Describes this structure at another rotation without moving it, for the grid's CanBuild
        /// check.
        /// </summary>
        private PendingStructure GetRotatedPreview(int rotation) {
            return new PendingStructure {
                prefab = this.prefab as Structure,
                cell = this.cell,
                rotation = rotation,
                gameObject = this.gameObject,
            };
        }
    }
}
