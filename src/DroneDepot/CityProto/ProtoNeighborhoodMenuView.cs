/*
 * Neighborhood info panel. ShowNeighborhood writes the name and four stat lines, and the close
 * button closes the panel while it is enabled.
 */
using TMPro;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoNeighborhoodMenuView : OpenCloseView
    {
        public TMP_Text nameText;
        public TMP_Text detailText;
        public ToggleButton closeButton;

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

        /// <summary>
        /// Only wealth is fixed to two decimals. Lots is an int, and density and demand print with
        /// default float formatting.
        /// </summary>
        public void ShowNeighborhood(NeighborhoodData data)
        {
            string wealthLine = $"Wealth:\t\t\t\t<b>{data.wealth.ToString("n2")}</b>";
            string lotsLine = $"Lots:\t\t\t\t\t<b>{data.lots}</b>";
            string densityLine = $"Residents/Lot:\t\t\t<b>{data.avgDensity}</b>";
            string demandLine = $"Total DPS Demand:\t\t<b>{data.totalDemand}</b>";

            nameText.text = data.name;
            detailText.text = $"{wealthLine}\n{lotsLine}\n{densityLine}\n{demandLine}";
        }
    }
}
