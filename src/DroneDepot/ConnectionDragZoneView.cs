/*
 * Keeps a UI hit zone halfway between the two node views of a depot connection and tracks whether
 * the pointer is over it. ShowConnection must run before the first LateUpdate, because LateUpdate
 * reads both node views every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DroneDepot
{
    public class ConnectionDragZoneView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Button button;

        public RectTransform rectTransform { get; private set; }
        public DepotConnection connection { get; private set; }
        public ConnectionNodeView inputView { get; private set; }
        public ConnectionNodeView outputView { get; private set; }

        public bool isHovering { get; private set; }

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // The button starts non-interactable, so hovering is ignored until other code enables
            // it.
            button.interactable = false;
        }

        public void ShowConnection(DepotConnection connection,
            ConnectionNodeView inputView, ConnectionNodeView outputView)
        {
            this.connection = connection;
            this.inputView = inputView;
            this.outputView = outputView;
        }

        void LateUpdate()
        {
            // Averaging the two anchored positions puts the zone at the midpoint; for example,
            // nodes at (100, 0) and (300, 200) give (200, 100).
            rectTransform.anchoredPosition = (inputView.GetScreenPos() + outputView.GetScreenPos()) * 0.5f;
        }

        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            // Enter sets the flag only while the button is interactable, but exit always clears
            // it.
            if (!button.interactable) { return; }
            isHovering = true;
        }

        public void OnPointerExit(PointerEventData pointerEventData)
        {
            isHovering = false;
        }
    }
}
