/*
 * This connects the job panel view's new-job click while enabled, and stores the depot state it
 * last showed before forwarding that state to the view.
 */
using UnityEngine;

namespace DroneDepot
{
    public class JobPanelController : MonoBehaviour
    {
        public DepotState depot { get; private set; }

        public JobPanelView view;

        void OnEnable()
        {
            view.onClickNewJob += OnClickNewJob;
        }

        void OnDisable()
        {
            view.onClickNewJob -= OnClickNewJob;
        }

        public void ShowDepot(DepotState depot)
        {
            this.depot = depot;
            
            view.ShowDepot(depot);
        }
        
        void OnClickNewJob()
        {
        }
    }
}
