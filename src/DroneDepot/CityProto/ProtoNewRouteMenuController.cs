/*
 * Wrapper over the new-route view that exposes its depot id, its open state and open/close.
 */
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoNewRouteMenuController : MonoBehaviour, IOpenCloseController
    {
        public ProtoNewRouteMenuView view;

        /// <summary>
        /// A panel that is still opening counts as open, unlike in the other menu controllers.
        /// </summary>
        public bool isOpen => view.isOpen || view.isOpening;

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

        public uint depotId => view.depotId;
    }
}
