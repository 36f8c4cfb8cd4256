/*
 * Thin wrapper: it opens and closes the neighborhood view, reports the view's open state, and
 * passes neighborhood data straight through to it.
 */
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoNeighborhoodMenuController : MonoBehaviour, IOpenCloseController
    {
        public ProtoNeighborhoodMenuView view;

        public bool isOpen => view.isOpen;

        public Task Open()
        {
            return view.Open();
        }

        public Task Close()
        {
            return view.Close();
        }

        public void ShowNeighborhood(NeighborhoodData data)
        {
            view.ShowNeighborhood(data);
        }
    }
}
