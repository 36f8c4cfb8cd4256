/*
 * The job panel is shown or hidden to match its foldout toggle, and onClickNewJob is raised when
 * the new-job button is clicked. Listeners are added in OnEnable and removed in OnDisable, so none
 * stay attached while the view is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Vodeo;

namespace DroneDepot
{
    public class JobPanelView : MonoBehaviour
    {
        public DepotState depot { get; private set; }
        
        public Action onClickNewJob;

        public FoldoutView panelToggle;
        public GameObject panelObject;
        public PrefabPool jobPool;
        public Button newJobButton;

        void OnEnable()
        {
            // The panel is matched to the toggle's state at enable time, before any onToggle call
            // arrives.
            panelObject.SetActive(panelToggle.isOn);
            panelToggle.onToggle += OnToggle;

            newJobButton.onClick.AddListener(OnClickNewJob);
        }
        
        void OnDisable()
        {
            panelToggle.onToggle -= OnToggle;
            
            newJobButton.onClick.RemoveListener(OnClickNewJob);
        }

        public void ShowDepot(DepotState depot)
        {
        }
        
        void OnToggle(bool isOn)
        {
            panelObject.SetActive(isOn);
        }

        void OnClickNewJob()
        {
            onClickNewJob?.Invoke();
        }
    }
}
