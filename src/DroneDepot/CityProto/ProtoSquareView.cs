/*
 * One depot square tile. ShowSquare colours it by type and shows its power. Confirming the button
 * raises onUpgrade and a right click raises onDestroy, both with squareId.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoSquareView : MonoBehaviour
    {
        public uint squareId { get; private set; }
        public Action<uint> onUpgrade;
        public Action<uint> onDestroy;
        public ToggleButton button;
        public ClickDetector clickDetector;
        public TMP_Text text;
        public Image square;
        public Color dpsColor;
        public Color blimpDpsColor;
        public Color researchColor;

        void OnEnable()
        {
            button.onConfirm = () => onUpgrade?.Invoke(squareId);
            clickDetector.onRightClick = () => onDestroy?.Invoke(squareId);
        }

        void OnDisable()
        {
            button.onConfirm = null;
            clickDetector.onRightClick = null;
        }

        public void ShowSquare(SquareData data)
        {
            squareId = data.id;
            // Each built type shows its power to one decimal, so 3.14 shows as 3.1. Empty and any
            // other value fall through to white with blank text, which also clears a reused tile.
            switch (data.type)
            {
                case SquareType.Dps:
                    square.color = dpsColor;
                    text.text = data.power.ToString("n1");
                    break;
                case SquareType.BlimpDps:
                    square.color = blimpDpsColor;
                    text.text = data.power.ToString("n1");
                    break;
                case SquareType.Research:
                    square.color = researchColor;
                    text.text = data.power.ToString("n1");
                    break;
                default:
                    square.color = Color.white;
                    text.text = "";
                    break;
            }
        }
    }
}
