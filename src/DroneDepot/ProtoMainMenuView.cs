/*
 * Adds a second start button to the main menu view. Confirming startButton2 raises onClickStart2,
 * which the controller handles, and the button handler is attached only while the view is enabled.
 */
using Vodeo;
using UnityEngine;
using System;

namespace DroneDepot
{
    public class ProtoMainMenuView : MainMenuView
    {
        public Action onClickStart2;

        public ToggleButton startButton2;

        protected override void OnEnable()
        {
            base.OnEnable();

            startButton2.onConfirm += OnClickStart2;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            startButton2.onConfirm -= OnClickStart2;
        }

        void OnClickStart2()
        {
            onClickStart2?.Invoke();
        }
    }
}
