/*
 * Turns three ToggleButtons into events: while enabled, each button's onToggle forwards its on
 * state to the matching action, and disabling clears the buttons' callbacks.
 */
using System;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DepotActionsView : MonoBehaviour
    {
        public Action<bool> onToggleBuildMenu;
        public Action<bool> onToggleWorkerMenu;
        public Action<bool> onToggleRobotMenu;

        public ToggleButton buildToggle;
        public ToggleButton workerToggle;
        public ToggleButton robotToggle;

        private void OnEnable()
        {
            buildToggle.onToggle = (isOn) => onToggleBuildMenu?.Invoke(isOn);
            workerToggle.onToggle = (isOn) => onToggleWorkerMenu?.Invoke(isOn);
            robotToggle.onToggle = (isOn) => onToggleRobotMenu?.Invoke(isOn);
        }
        private void OnDisable()
        {
            buildToggle.onToggle = null;
            workerToggle.onToggle = null;
            robotToggle.onToggle = null;
        }

        /// <summary>
        /// DepotActionsController.CloseOpenMenus calls this to switch all three toggles off
        /// together.
        /// </summary>
        public void TurnOffAllToggles()
        {
            buildToggle.isOn = false;
            workerToggle.isOn = false;
            robotToggle.isOn = false;
        }
    }
}
