/*
 * Drives the build menu UI. Category toggles report picks through onSelectCategory, and
 * ShowCategory refills a pooled list of structure entries whose callbacks are the view's own
 * structure actions. Open and Close run the category and structure-list panel animations side by
 * side and switch the GameObject on or off. The view remembers the last shown category, so
 * reopening shows it again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace DroneDepot
{
    public class BuildStructureMenuView : MonoBehaviour
    {
        [Serializable]
        public class CategoryToggle
        {
            public StructureCategory category;
            public Vodeo.ToggleButton toggle;
        }

        public Action<StructureCategory> onSelectCategory;
        public Action<Structure> onSelectStructure;
        public Action<Structure> onDeselectStructure;

        /// <summary>
        /// Stays None until ShowCategory first runs, and Open uses that to choose between the
        /// default category and the remembered one.
        /// </summary>
        public StructureCategory displayingCategory { get; private set; }
        public StructureCategory defaultCategory = StructureCategory.Conveyor;

        public Vodeo.OpenCloseView categoryView;
        public Vodeo.OpenCloseView structureListView;
        public List<CategoryToggle> toggles;

        public PrefabPool stuctureViewPool;
        private List<StructureDefinitionView> structureDefViews;

        private void OnEnable()
        {
            foreach (CategoryToggle toggle in toggles)
            {
                // Each lambda captures its own foreach variable, so every toggle reports its own
                // category. The callback is assigned rather than added, so it replaces any earlier
                // one.
                toggle.toggle.onConfirm = () =>
                {
                    onSelectCategory?.Invoke(toggle.category);
                };
            }
        }

        private void OnDisable()
        {
            foreach (CategoryToggle toggle in toggles)
            {
                toggle.toggle.onConfirm = null;
            }
        }

        public async Task Open()
        {
            gameObject.SetActive(true);
            // On first open, switching the default toggle on also fires the category event through
            // EnableToggle. Later opens re-send the remembered category so a listener can rebuild
            // the list.
            if (displayingCategory == StructureCategory.None)
            {
                EnableToggle(defaultCategory);
            }
            else
            {
                onSelectCategory?.Invoke(displayingCategory);
            }
            Task categoryOpening = categoryView.Open();
            Task structureListOpening = structureListView.Open();
            await Task.WhenAll(new Task[] { categoryOpening, structureListOpening});

        }

        public async Task Close()
        {
            Task structureListClosing = structureListView.Close();
            Task categoryClosing = categoryView.Close();
            await Task.WhenAll(new Task[]{ structureListClosing, categoryClosing});
            gameObject.SetActive(false);
        }

        public void EnableToggle(StructureCategory category)
        {
            // Single throws if no toggle, or more than one toggle, is configured for the category.
            toggles.Single(t => t.category == category).toggle.isOn = true;
            if (displayingCategory == StructureCategory.None)
            {
                onSelectCategory?.Invoke(category);
            }
        }

        public void ShowCategory(StructureCategory category, List<Structure> allStructures)
        {
            this.displayingCategory = category;
            List<Structure> structures = allStructures.Where(s => s.category == category).ToList();

            // All pooled entries are despawned first, so the list holds only the new category's
            // structures. Delegates are copied as they stand now, so handlers attached to the view
            // afterwards do not reach entries that already exist.
            stuctureViewPool.DespawnAll();
            structureDefViews = new List<StructureDefinitionView>();
            foreach (Structure structureDef in structures)
            {
                StructureDefinitionView structureDefView = stuctureViewPool.Spawn<StructureDefinitionView>();
                structureDefView.ShowStructure(structureDef);
                structureDefView.onSelect = onSelectStructure;
                structureDefView.onDeselect = onDeselectStructure;
                structureDefViews.Add(structureDefView);
            }
        }

        public void DeselectStructure(Structure structureDef)
        {
            // Throws if the structure is not in the currently shown category, or if ShowCategory
            // has never run and the list is still null.
            structureDefViews.Single(sdv => sdv.structureDef == structureDef).toggleButton.isOn = false;
        }
    }
}
