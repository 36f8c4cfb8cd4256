/*
 * Handles depot purchase. The view's purchase event buys the depot for ecs.player through the
 * depot system, closes the panel, then refreshes the city data and selects the depot just bought.
 */
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoPurchaseMenuController : MonoBehaviour, IOpenCloseController
    {
        public ProtoPurchaseMenuView view;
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
            view.onPurchase += OnPurchase;
        }

        void OnDisable()
        {
            view.onPurchase -= OnPurchase;
        }

        void OnPurchase(uint id)
        {
            ecs.depotSystem.BuyDepot((int)id, ecs.player);
            // Close is not awaited, so the refresh and selection follow immediately.
            Close();
            cityController.RefreshData();
            cityController.SelectDepot(id);
        }
    }
}
