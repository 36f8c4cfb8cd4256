/*
 * Bridges the depot menu view to the depot system. Each view event calls a depotSystem action with
 * the given id, then Refresh reloads the city data and reselects the depot. Handlers are attached
 * in OnEnable and removed in OnDisable, so a disabled controller no longer reacts. Open, Close and
 * isOpen all defer to the view.
 */
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoDepotMenuController : MonoBehaviour, IOpenCloseController
    {
        public ProtoDepotMenuView view;
        public Game ecs;
        public CityProtoMenuController cityController;

        public bool isOpen => view.isOpen;

        public Task Open()
        {
            return view.Open();
        }

        public Task Close()
        {
            return view.Close();
        }

        public void ShowDepot(DepotData data)
        {
            view.ShowDepot(data);
        }

        void OnEnable()
        {
            view.onBuildDps += OnBuildDps;
            view.onBuildBlimpDps += OnBuildBlimpDps;
            view.onBuildResearch += OnBuildResearch;
            view.onAddRoute += OnAddRoute;
            view.onSquareUpgrade += OnSquareUpgrade;
            view.onSquareDestroy += OnSquareDestroy;
            view.onRouteAddBlimp += OnRouteAddBlimp;
            view.onRouteRemoveBlimp += OnRouteRemoveBlimp;
        }

        void OnDisable()
        {
            view.onBuildDps -= OnBuildDps;
            view.onBuildBlimpDps -= OnBuildBlimpDps;
            view.onBuildResearch -= OnBuildResearch;
            view.onAddRoute -= OnAddRoute;
            view.onSquareUpgrade -= OnSquareUpgrade;
            view.onSquareDestroy -= OnSquareDestroy;
            view.onRouteAddBlimp -= OnRouteAddBlimp;
            view.onRouteRemoveBlimp -= OnRouteRemoveBlimp;
        }

        /// <summary>
        /// Data is reloaded before the selection, so the selection reads the state that the action
        /// just changed.
        /// </summary>
        private void Refresh(uint depotId)
        {
            cityController.RefreshData();
            cityController.SelectDepot(depotId);
        }

        public void OnBuildDps(uint depotId)
        {
            ecs.depotSystem.BuildDPS((int)depotId);
            Refresh(depotId);
        }
        public void OnBuildBlimpDps(uint depotId)
        {
            ecs.depotSystem.BuildBPS((int)depotId);
            Refresh(depotId);
        }
        public void OnBuildResearch(uint depotId)
        {
            ecs.depotSystem.BuildResearch((int)depotId);
            Refresh(depotId);
        }
        /// <summary>
        /// Route creation is handed to the city controller, and this menu closes without awaiting
        /// the close task.
        /// </summary>
        public void OnAddRoute(uint depotId)
        {
            cityController.AddRoute(depotId);
            Close();
        }
        /// <summary>
        /// Square and route events carry their own id, so the depot to reselect comes from
        /// view.depotId.
        /// </summary>
        public void OnSquareUpgrade(uint squareId)
        {
            ecs.depotSystem.UpgradeSquare((int)squareId);
            Refresh(view.depotId);
        }
        public void OnSquareDestroy(uint squareId)
        {
            ecs.depotSystem.DestroySquare((int)squareId);
            Refresh(view.depotId);
        }
        public void OnRouteAddBlimp(uint routeId)
        {
            ecs.depotSystem.AddBlimp((int)routeId);
            Refresh(view.depotId);
        }
        public void OnRouteRemoveBlimp(uint routeId)
        {
            ecs.depotSystem.RemoveBlimp((int)routeId);
            Refresh(view.depotId);
        }
    }
}
