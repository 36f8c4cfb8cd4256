/*
 * Relays the action bar's toggles to the build and staff menus. While enabled, it subscribes to
 * the view's three toggle events, and each handler opens or closes its menu. Setup must run first
 * so that both menus have the company and depot.
 */
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DepotActionsController : MonoBehaviour
    {
        public DepotActionsView view;
        public DepotLayersController layers;
        public BuildStructureMenuController buildMenu;
        public ManageStaffMenuController staffMenu;

        private void OnEnable()
        {
            view.onToggleBuildMenu += ToggleBuildMenu;
            view.onToggleWorkerMenu += ToggleWorkerMenu;
            view.onToggleRobotMenu += ToggleRobotMenu;
        }
        private void OnDisable()
        {
            view.onToggleBuildMenu -= ToggleBuildMenu;
            view.onToggleWorkerMenu -= ToggleWorkerMenu;
            view.onToggleRobotMenu -= ToggleRobotMenu;
        }

        public void Setup(CompanyController company, DepotController depot)
        {
            buildMenu.Setup(company, depot);
            staffMenu.Setup(company, depot);
        }

        public void CloseOpenMenus()
        {
            view.TurnOffAllToggles();
        }

        #region Helper Methods
        /// <summary>
        /// An async void method has no caller that awaits it, so any exception from opening or
        /// closing is caught here and passed to HandleException.
        /// </summary>
        async void ToggleBuildMenu(bool toggleOn)
        {
            try
            {
                if (toggleOn)
                {
                    // The build layer is shown before the menu opens; the worker toggle does the
                    // same.
                    layers.ShowBuildLayer();
                    await buildMenu.Open();
                }
                else
                {
                    await buildMenu.Close();
                }
            }
            catch (System.Exception e)
            {
                e.HandleException();
            }
        }
        async void ToggleWorkerMenu(bool toggleOn)
        {
            try
            {
                if (toggleOn)
                {
                    layers.ShowBuildLayer();
                    await staffMenu.Open();
                }
                else
                {
                    await staffMenu.Close();
                }
            }
            catch (System.Exception e)
            {
                e.HandleException();
            }
        }
        void ToggleRobotMenu(bool toggleOn)
        {
            
        }
        #endregion
    }
}
