/*
 * Places a UI marker over a connection node in the depot and turns pointer input on it into node
 * events. SetNode supplies the node, camera and canvas, and it must run before the first
 * LateUpdate. Each frame the node's world position is projected into canvas coordinates, which
 * ConnectionDragZoneView reads through GetScreenPos.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DroneDepot
{
    public class ConnectionNodeView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Action<ConnectionNode> onPointerRightClick;
        public Action<ConnectionNode> onPointerDown;
        public Action onPointerUp;

        public Button button;
        
        public ConnectionNode node { get; private set; }
        public Camera depotCam { get; private set; }
        public RectTransform rectTransform { get; private set; }
        public RectTransform canvasRectTransform { get; private set; }

        public bool isHovering { get; private set; }

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        void LateUpdate()
        {
            // Viewport coordinates run from 0 to 1. Scaling by the canvas size and subtracting
            // half of it gives an offset from the canvas centre; for example, viewport (0.75, 0.5)
            // on an 800x600 canvas becomes (200, 0). That offset matches a marker anchored at the
            // canvas centre.
            Vector2 nodeScreenPos = depotCam.WorldToViewportPoint(node.transform.position);
            rectTransform.anchoredPosition = new Vector2(
                nodeScreenPos.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f,
                nodeScreenPos.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f);
        }

        public Vector2 GetScreenPos()
        {
            return rectTransform.anchoredPosition;
        }

        public virtual void SetNode(ConnectionNode node, Camera depotCam, RectTransform canvasRect)
        {
            this.node = node;
            this.depotCam = depotCam;
            this.canvasRectTransform = canvasRect;
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            // All three press events are dropped while the button is non-interactable, so
            // disabling the button is enough to silence the node.
            if (!button.interactable) { return; }

            // A right-click raises its own event; any other mouse button counts as a normal press.
            if (pointerEventData.button == PointerEventData.InputButton.Right)
            {
                onPointerRightClick?.Invoke(node);
            }
            else
            {
                onPointerDown?.Invoke(node);
            }
        }

        public void OnPointerUp(PointerEventData pointerEventData)
        {
            if (!button.interactable) { return; }
            onPointerUp?.Invoke();
        }

        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            if (!button.interactable) { return; }
            isHovering = true;
        }

        public void OnPointerExit(PointerEventData pointerEventData)
        {
            isHovering = false;
        }
    }
}
