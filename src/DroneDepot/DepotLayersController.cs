using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    /// <summary>
    /// Switches the depot between the build layer and the logistics layer, where connections are
    /// drawn between nodes. logisticsToggle switches to logistics when on and back when off.
    /// </summary>
    public class DepotLayersController : MonoBehaviour
    {
        public LogisticsLayerController logisticsLayer;
        public ToggleButton logisticsToggle;

        public DepotLayer layer { get; private set; } = DepotLayer.Build;
        public bool isInBuildLayer => layer == DepotLayer.Build;
        public bool isDraggingLogistics => layer == DepotLayer.Logistics && logisticsLayer.isDragging;

        DepotController depot;

        void OnEnable()
        {
            logisticsToggle.onToggle += OnToggleLogistics;
        }

        void OnDisable()
        {
            logisticsToggle.onToggle -= OnToggleLogistics;
        }

        /// <summary>
        /// The logistics layer must stay inactive until this has run.
        /// </summary>
        public void Setup(CompanyController company, DepotController depot)
        {
            this.depot = depot;
            logisticsLayer.Setup(company, depot);
        }

        public void ShowBuildLayer()
        {
            SetLayer(DepotLayer.Build);
        }

        void OnToggleLogistics(bool isOn)
        {
            SetLayer(isOn ? DepotLayer.Logistics : DepotLayer.Build);
        }

        /// <summary>
        /// Entering logistics closes the build and staff menus, which also ends a pending build.
        /// </summary>
        void SetLayer(DepotLayer newLayer)
        {
            if (layer == newLayer)
            {
                return;
            }
            layer = newLayer;

            if (newLayer == DepotLayer.Logistics)
            {
                depot.menu.actionsMenu.CloseOpenMenus();
                logisticsLayer.Show();
            }
            else
            {
                logisticsLayer.Hide();
            }

            logisticsToggle.isOn = newLayer == DepotLayer.Logistics;
        }
    }
}
