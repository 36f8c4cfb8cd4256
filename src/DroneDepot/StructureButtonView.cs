/*
 * Button for one structure: shows its icon and display name and reports clicks with that structure
 * through onClick. Select and Deselect only toggle the highlight object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DroneDepot
{
    public class StructureButtonView : MonoBehaviour
    {
        public Structure structure { get; private set; }

        public Action<Structure> onClick;

        public Image image;
        public TMP_Text nameField;
        public Button button;
        public GameObject highlightObj;

        public void ShowStructure(Structure structure) {
            this.structure = structure;
            image.sprite = structure.GetIcon();
            nameField.text = structure.displayName;
            // Clearing first keeps a reused button from firing OnClick once for every
            // ShowStructure call.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }

        public void Select() {
            highlightObj.SetActive(true);
        }

        public void Deselect() {
            highlightObj.SetActive(false);
        }

        private void OnClick() {
            onClick?.Invoke(structure);
        }
    }
}
