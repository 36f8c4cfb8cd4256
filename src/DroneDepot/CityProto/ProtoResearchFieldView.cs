/*
 * One research row. ShowField writes the name, the values and the progress, and sets the toggle
 * from isActive. User toggles become onStart or onStop with fieldId, and the overlay follows the
 * toggle state.
 */
using System;
using TMPro;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoResearchFieldView : MonoBehaviour
    {
        public uint fieldId { get; private set; }
        public ToggleButton button;
        public Action<uint> onStart;
        public Action<uint> onStop;
        public TMP_Text buttonText;
        public TMP_Text progressText;
        public RectTransform percentBar;
        public GameObject disableOverlay;

        /// <summary>
        /// The fill fraction lives in the bar's anchorMax.x and is clamped to the range 0 to 1: 25
        /// of 100 gives 0.25.
        /// </summary>
        public float percent
        {
            get => percentBar.anchorMax.x;
            set => percentBar.anchorMax = new Vector2(Mathf.Clamp01(value), percentBar.anchorMax.y);
        }

        bool ignoreEvents = false;

        void OnEnable()
        {
            button.onToggle += OnToggle;
        }

        void OnDisable()
        {
            button.onToggle -= OnToggle;
        }

        public void ShowField(ResearchFieldData data)
        {
            fieldId = data.id;
            buttonText.text = $"{data.name}\n<b>{data.curValue} -> {data.nextValue}";
            progressText.text = $"{data.curResearch.ToString("n2")} / {data.goalResearch.ToString("n2")}";
            percent = data.curResearch / data.goalResearch;
            // If setting isOn raises onToggle, ignoreEvents keeps a state that came from data from
            // being reported as a user start or stop. The overlay still updates.
            ignoreEvents = true;
            button.isOn = data.isActive;
            ignoreEvents = false;
        }

        void OnToggle(bool state)
        {
            disableOverlay.SetActive(!state);
            if (!ignoreEvents)
            {
                if (state)
                    onStart?.Invoke(fieldId);
                else
                    onStop?.Invoke(fieldId);
            }
        }
    }
}
