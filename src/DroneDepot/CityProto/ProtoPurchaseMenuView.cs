/*
 * Depot purchase panel. ShowDepot fills in the name, the supplier, lot and demand lines and the
 * price on the button, and previews the depot's squares. The purchase button raises onPurchase
 * with the depotId shown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoPurchaseMenuView : OpenCloseView
    {
        public Action<uint> onPurchase;
        public TMP_Text nameText;
        public TMP_Text detailText;
        public TMP_Text buttonText;
        public PrefabPool squarePool;
        public ToggleButton closeButton;
        public ToggleButton purchaseButton;

        public uint depotId { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();

            closeButton.onConfirm = () => Close();
            purchaseButton.onConfirm = () => onPurchase?.Invoke(depotId);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            closeButton.onConfirm = null;
            purchaseButton.onConfirm = null;
        }

        public void ShowDepot(DepotData data)
        {
            string hasSuppliers = data.hasSuppliers ? "Yes" : "No";
            string suppliersLine = $"Has Suppliers:\t\t<b>{hasSuppliers}</b>";
            string lotsLine = $"Lots In Range:\t\t<b>{data.lotsInRange}</b>";
            // Demand uses one decimal here, while the depot menu uses two.
            string demandLine = $"Demand In Range:\t<b>{data.demandDps.ToString("n1")} DPS</b>";
            
            depotId = data.id;
            nameText.text = data.name;
            detailText.text = $"{suppliersLine}\n{lotsLine}\n{demandLine}";
            buttonText.text = $"Buy Depot (${VoHelp.AddCommas(data.price)})";

            // Only the square count is previewed. All tiles are despawned, then one plain Image is
            // spawned per square, with no type or level shown.
            squarePool.DespawnAll();
            for (int i = 0; i < data.squares.Length; i++)
            {
                squarePool.Spawn<Image>();
            }
        }
    }
}
