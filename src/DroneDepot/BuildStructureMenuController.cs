/*
 * Links the build menu view to the depot. The view's category events refill the structure list,
 * and its structure select and deselect events set or clear the depot's pending structure. A build
 * cancel raised by the depot flows back as a deselect in the view. Setup must run before any
 * structure is picked, because the handlers call into the depot. Close deselects the current pick
 * before the view animates out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{

    public class BuildStructureMenuController : MonoBehaviour
    {
        public BuildStructureMenuView view;
        public List<Structure> availableStructures;
        public DepotController depot { get; private set; }
        public CompanyController company { get; private set; }

        /// <summary>
        /// Set by each select event and cleared only when the view reports deselecting this same
        /// structure.
        /// </summary>
        public Structure selectedStructureDef { get; private set; }

        private void OnEnable()
        {
            view.onSelectCategory += OnSelectCategory;
            view.onSelectStructure += OnSelectStructure;
            view.onDeselectStructure += OnDeselectStructure;
        }

        private void OnDisable()
        {
            view.onSelectCategory -= OnSelectCategory;
            view.onSelectStructure -= OnSelectStructure;
            view.onDeselectStructure -= OnDeselectStructure;
        }

        public void Setup(CompanyController company, DepotController depot)
        {
            this.company = company;
            this.depot = depot;
            // Setup adds this handler on every call and nothing here removes it, so each Setup
            // call adds one more subscription.
            depot.onCancelBuild += OnCancelBuild;
        }

        public async Task Open()
        {
            await view.Open();
        }

        public async Task Close()
        {
            if (selectedStructureDef != null)
            {
                view.DeselectStructure(selectedStructureDef);
            }
            await view.Close();
        }

        private void OnSelectCategory(StructureCategory category)
        {
            view.ShowCategory(category, availableStructures);
        }

        private void OnSelectStructure(Structure structureDef)
        {
            selectedStructureDef = structureDef;
            depot.SetPendingStructure(structureDef);
        }

        private void OnDeselectStructure(Structure structureDef)
        {
            // Deselect events for any structure other than the current pick are ignored, which
            // leaves the depot's pending structure untouched.
            if (selectedStructureDef == structureDef)
            {
                depot.SetPendingStructure(null);
                selectedStructureDef = null;
            }
        }

        private void OnCancelBuild()
        {
            view.DeselectStructure(selectedStructureDef);
        }
    }
}
