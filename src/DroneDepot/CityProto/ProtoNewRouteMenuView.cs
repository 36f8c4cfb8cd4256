/*
 * New-route picker. ShowDepot records the source depot and fades both it and every depot it
 * already routes to on the city view. Closing restores all the depots.
 */
using System;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoNewRouteMenuView : OpenCloseView
    {
        public Action<uint, uint> onSelectDepot;
        public ToggleButton closeButton;
        public CityProtoMenuView cityView;

        public uint depotId { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();

            closeButton.onConfirm = () => Close();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            closeButton.onConfirm = null;
        }

        public void ShowDepot(DepotData data)
        {
            depotId = data.id;
            cityView.FadeDepot(data.id);
            foreach (RouteData route in data.routes)
            {
                cityView.FadeDepot(route.destinationId);
            }
        }

        /// <summary>
        /// Unfades every depot, not only the ones that ShowDepot faded.
        /// </summary>
        public override void OnCloseStart()
        {
            cityView.UnfadeAllDepots();
        }
    }
}
