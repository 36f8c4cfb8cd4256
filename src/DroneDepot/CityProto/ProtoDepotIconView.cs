/*
 * Screen-space marker for one depot. ShowDepot stores the depot's id, world position, camera and
 * canvas, and sets the supplier and ownership visuals. Each LateUpdate then projects the stored
 * position onto the canvas, so the icon follows the depot. Confirming the button reports depotId
 * through onSelect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoDepotIconView : MonoBehaviour
    {
        public uint depotId { get; private set; }
        public Vector2 position { get; private set; }
        public Camera worldCamera { get; private set; }
        public RectTransform rectTransform { get; private set; }
        public RectTransform canvasRectTransform { get; private set; }
        public Action<uint> onSelect;
        public Color ownedColor;
        public Image[] backgrounds;
        public GameObject supplierObject;
        public GameObject nonSupplierObject;
        public ToggleButton button;

        public CanvasGroup canvasGroup;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        void OnEnable()
        {
            button.onConfirm = () => onSelect?.Invoke(depotId);
        }

        void OnDisable()
        {
            button.onConfirm = null;
        }

        /// <summary>
        /// ShowDepot must run before the first LateUpdate, because worldCamera and
        /// canvasRectTransform are only set there.
        /// </summary>
        void LateUpdate()
        {
            // The depot's position.y is used as world Z, and world Y is fixed at 0.
            Vector2 p = worldCamera.WorldToViewportPoint(new Vector3(position.x, 0, position.y));

            // Turns a viewport value from 0 to 1 into an offset from the canvas centre. With a
            // canvas width of 1920 and p.x of 0.75, x = 1440 - 960 = 480.
            rectTransform.anchoredPosition = new Vector2(
                p.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f,
                p.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f);
        }

        public void ShowDepot(DepotData data, Camera worldCamera, RectTransform canvasRect)
        {
            depotId = data.id;
            position = data.position;
            this.worldCamera = worldCamera;
            canvasRectTransform = canvasRect;
            supplierObject.SetActive(data.hasSuppliers);
            nonSupplierObject.SetActive(!data.hasSuppliers);
            foreach (Image image in backgrounds)
            {
                // Owned depots get ownedColor on every background and others get white, so a
                // reused icon drops any earlier tint.
                image.color = data.isOwned ? ownedColor : Color.white;
            }
        }
    }
}
