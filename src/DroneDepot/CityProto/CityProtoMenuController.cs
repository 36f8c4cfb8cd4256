/*
 * Drives the city prototype's menus. On wake it reads depot, company header and research data from
 * the ECS depot system and hands them to the view and to each menu controller. After that it
 * refreshes the header and research every Update and the depot list every LateUpdate. View events
 * for research, depot clicks and pause arrive through handlers subscribed in OnEnable. A depot
 * click either finishes a pending route, when the new-route menu is open, or opens the depot or
 * purchase menu, closing the others through CloseAllMenus first.
 */
using System.Collections.Generic;
using Vodeo;
using UnityEngine;
using DroneDepot.ECS;

namespace DroneDepot.CityProto
{
    public class CityProtoMenuController : MonoBehaviour
    {
        public CityProtoMenuView view;
        public Game ecs;
        public ProtoDepotMenuController depotMenu;
        public ProtoNeighborhoodMenuController neighborhoodMenu;
        public ProtoPurchaseMenuController purchaseMenu;
        public ProtoResearchMenuController researchMenu;
        public ProtoNewRouteMenuController newRouteMenu;

        public Camera worldCamera;

        /// <summary>
        /// Snapshot replaced on each RefreshData. SelectDepot and AddRoute index it by depot ID, so
        /// IDs must match positions in this array.
        /// </summary>
        DepotData[] depots;   // cached locally
        CityHeaderData header; // cached locally
        ResearchData research; // cached locally

        /// <summary>
        /// Remembered so LateUpdate can show the same depot again with fresh data while the depot
        /// menu stays open.
        /// </summary>
        uint selectedDepot;

        /// <summary>
        /// These are the menus CloseAllMenus shuts. A menu left out of this list would stay open
        /// when another one opens.
        /// </summary>
        private List<IOpenCloseController> menus;

        void Awake()
        {
            NeighborhoodData data;
            PopulateFakeData(out data);

            // set up menu list
            menus = new List<IOpenCloseController>();
            menus.Add(depotMenu);
            menus.Add(neighborhoodMenu);
            menus.Add(purchaseMenu);
            menus.Add(researchMenu);
            menus.Add(newRouteMenu);

            // The purchase and depot menus below read depots[0], so PopulateData must return at
            // least one depot here.
            ecs.depotSystem.PopulateData(out depots, ecs.player);
            ecs.depotSystem.PopulateCompanyData(out header, out research, ecs.player);
            view.ShowData(header);
            researchMenu.ShowResearch(research);
            neighborhoodMenu.ShowNeighborhood(data);
            purchaseMenu.ShowDepot(depots[0]);
            depotMenu.ShowDepot(depots[0]);
            view.ShowDepots(depots, worldCamera);
        }

        void LateUpdate()
        {
            RefreshData();

            if (depotMenu.isOpen) {
                // Running the selection again pushes the refreshed depot record into the open
                // menu. Because the depot menu is already open, CloseAllMenus is skipped.
                SelectDepot(selectedDepot);
            }
        }

        void Update()
        {
            // Header and research are pulled every frame so the money, rate and progress texts
            // stay current.
            ecs.depotSystem.PopulateCompanyData(out header, out research, ecs.player);
            researchMenu.ShowResearch(research);
            view.ShowData(header);
        }

        public void RefreshData()
        {
            ecs.depotSystem.PopulateData(out depots, ecs.player);
            view.ShowDepots(depots, worldCamera);
        }

        void OnEnable()
        {
            view.onOpenResearch += ToggleResearch;
            view.onClickDepot += SelectDepot;
            view.onPause += Pause;
        }

        void OnDisable()
        {
            // Unsubscribing mirrors OnEnable, so enabling the component again does not attach each
            // handler twice.
            view.onOpenResearch -= ToggleResearch;
            view.onClickDepot -= SelectDepot;
            view.onPause -= Pause;
        }

        // control flow

        void ToggleResearch()
        {
            // Other menus are closed only when research is being opened. Closing research leaves
            // them as they are.
            if (!researchMenu.isOpen) {
                CloseAllMenus();
                researchMenu.Open();
            } else {
                researchMenu.Close();
            }
        }

        public void SelectDepot(uint depotId)
        {
            // While a route is being drawn, the click picks its destination: the route runs from
            // the depot stored in newRouteMenu to the clicked one.
            if (newRouteMenu.isOpen) {
                ecs.depotSystem.AddRoute((int) newRouteMenu.depotId, (int) depotId);
                newRouteMenu.Close();
            } else if (depots[(int) depotId].isOwned) {
                if (!depotMenu.isOpen) { CloseAllMenus(); }

                depotMenu.ShowDepot(depots[(int) depotId]);
                depotMenu.Open();
                selectedDepot = depotId;
            } else {
                if (!purchaseMenu.isOpen) { CloseAllMenus(); }
                
                purchaseMenu.ShowDepot(depots[(int) depotId]);
                purchaseMenu.Open();
            }
        }

        public void AddRoute(uint depotId)
        {
            CloseAllMenus();
            newRouteMenu.ShowDepot(depots[(int) depotId]);
            newRouteMenu.Open();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. Menus close first, then the pause
        /// menu is fetched and its ResolvePause(true) is awaited.
        /// </summary>
        public async void Pause()
        {
            CloseAllMenus();
            await (await VodeoToolbox.I.GetPauseMenu()).ResolvePause(true);
        }

        private void CloseAllMenus()
        {
            foreach(var menu in menus) {
                menu.Close();
            }
        }

        // fake data

        private void PopulateFakeData(out NeighborhoodData fakeNeighborhoodData)
        {
            // Fills a neighborhood record with fixed values, which Awake passes to the
            // neighborhood menu.
            fakeNeighborhoodData = new NeighborhoodData();

            fakeNeighborhoodData.id = 0;
            fakeNeighborhoodData.name = "Coolsville";
            fakeNeighborhoodData.wealth = 10f;
            fakeNeighborhoodData.lots = 230;
            fakeNeighborhoodData.avgDensity = 3f;
            fakeNeighborhoodData.totalDemand = 690;
            fakeNeighborhoodData.position = new Vector2(0, 0);
        }

        
    }
}
