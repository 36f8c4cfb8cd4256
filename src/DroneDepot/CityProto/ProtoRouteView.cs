/*
 * Route row in the depot menu. ShowRoute shows the destination and the blimp counts, and the add
 * and remove buttons raise onAddBlimp or onRemoveBlimp with routeId.
 */
using System;
using TMPro;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoRouteView : MonoBehaviour
    {
        public uint routeId { get; private set; }
        public Action<uint> onAddBlimp;
        public Action<uint> onRemoveBlimp;
        public ToggleButton addButton;
        public ToggleButton removeButton;
        public TMP_Text destinationName;
        public TMP_Text details;
        bool ignoreEvents = false;

        void OnEnable()
        {
            addButton.onConfirm = () => onAddBlimp?.Invoke(routeId);
            removeButton.onConfirm = () => onRemoveBlimp?.Invoke(routeId);
        }

        void OnDisable()
        {
            addButton.onConfirm = null;
            removeButton.onConfirm = null;
        }

        public void ShowRoute(RouteData data)
        {
            routeId = data.id;
            // The load is rounded to a whole number while capacity uses default formatting, so
            // 12.6 of 40 shows as 13 / 40.
            string loadingLine = $"Loading Blimp:\t\t<b>{data.currentlyLoaded.ToString("n0")} / {data.maxCapacity}</b>";
            string dockedLine = $"Docked Blimps:\t\t<b>{data.numDockedBlimps}</b>";
            string totalLine = $"Total Blimps:\t\t<b>{data.numBlimps}</b>";
            destinationName.text = data.destinationName;
            details.text = $"{totalLine}\n{dockedLine}\n{loadingLine}";
        }
    }
}
