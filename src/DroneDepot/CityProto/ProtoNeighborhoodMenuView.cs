using TMPro;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    /// <summary>
    /// Read-only neighborhood panel where the close button is the only control.
    /// </summary>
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

        public void ShowNeighborhood(NeighborhoodData data)
        {
            string text0 = $"Wealth:\t\t\t\t<b>{data.wealth.ToString("n2")}</b>";
            string text1 = $"Lots:\t\t\t\t\t<b>{data.lots}</b>";
            string text2 = $"Residents/Lot:\t\t\t<b>{data.avgDensity}</b>";
            // Density and demand are printed with no format string, so they show the default float
            // text.
            string text5 = $"Total DPS Demand:\t\t<b>{data.totalDemand}</b>";

            nameText.text = data.name;
            detailText.text = $"{text0}\n{text1}\n{text2}\n{text5}";
        }
    }
}
