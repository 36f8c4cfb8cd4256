/*
 * Toggle entry for one buildable structure in a picker, showing its thumbnail or name and its
 * cost. Turning the toggle on calls onSelect with that structure, and turning it off calls
 * onDeselect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vodeo;

namespace DroneDepot
{
    public class StructureDefinitionView : MonoBehaviour
    {
        public Action<Structure> onSelect;
        public Action<Structure> onDeselect;

        public Structure structureDef {
            get; private set;
        }

        public Image thumbnail;
        public TMP_Text backupLabel;
        public TMP_Text costLabel;
        public Vodeo.ToggleButton toggleButton;

        private void OnEnable() {
            toggleButton.isOn = false;
            // The reset happens before subscribing, so it cannot reach OnToggle; OnDisable removes
            // the handler, so re-enabling never adds a second one.
            toggleButton.onToggle += OnToggle;
        }

        private void OnDisable() {
            toggleButton.isOn = false;
            toggleButton.onToggle -= OnToggle;
        }

        public void ShowStructure(Structure structureDef) {
            this.structureDef = structureDef;
            thumbnail.sprite = structureDef.thumbnail;
            // The name is shown only when there is no thumbnail to display.
            backupLabel.text = structureDef.thumbnail == null ? structureDef.displayName : "";
            costLabel.text = VoHelp.AddCommas(structureDef.cost);
        }

        private void OnToggle(bool isToggleOn) {
            // A missing structure is only logged; the callbacks below still run and receive null.
            if (structureDef == null) {
                Debug.LogError("StructureDefinitionView: No assigned structure!", this);
            }
            if (isToggleOn) {
                onSelect?.Invoke(structureDef);
            } else {
                onDeselect?.Invoke(structureDef);
            }
        }
    }
}
