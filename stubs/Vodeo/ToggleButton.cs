// Stand-in for the maker's Vodeo UI button (ToggleButton, ToggleButtonGroup): a clickable UI behaviour that
// confirms on a left click and flips (or, in a radio group, selects) its isOn value; it ignores clicks while a
// CanvasGroup above it is not interactable.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vodeo
{
    public class ToggleButton : MonoBehaviour, IPointerClickHandler
    {
        // Raised by a left click.
        [NonSerialized] public Action onConfirm;

        // Raised whenever isOn changes, by a click or by code.
        [NonSerialized] public Action<bool> onToggle;

        // Optional radio group: turning this button on turns the others off.
        public ToggleButtonGroup group;

        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set => SetOn(value);
        }

        bool interactable => isActiveAndEnabled && CanvasGroup.GroupsAllowInteraction(gameObject);

        void Awake()
        {
            if (group != null)
            {
                group.Register(this);
            }
        }

        void OnDestroy()
        {
            if (group != null)
            {
                group.toggles.Remove(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Click();
            }
        }

        // A left click: confirms, and flips the value (a selected member of a group without switch-off stays on).
        void Click()
        {
            if (!interactable)
            {
                return;
            }
            if (!(m_IsOn && group != null && !group.allowSwitchOff))
            {
                SetOn(!m_IsOn);
            }
            onConfirm?.Invoke();
        }

        void SetOn(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            if (value && group != null)
            {
                group.TurnOffOthers(this);
            }
            m_IsOn = value;
            onToggle?.Invoke(value);
        }
    }

    public class ToggleButtonGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        public List<ToggleButton> toggles = new List<ToggleButton>();

        void Awake()
        {
            foreach (var t in toggles)
            {
                if (t != null)
                {
                    t.group = this;
                }
            }
        }

        internal void Register(ToggleButton toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        internal void TurnOffOthers(ToggleButton on)
        {
            foreach (var t in toggles.ToArray())
            {
                if (t != null && t != on)
                {
                    t.isOn = false;
                }
            }
        }
    }
}
