/*
 * This runs the hire flow for the staff menu. When the view reports a hire, a worker grab entity
 * is created and the player is asked to drop it into the depot. Open and Close simply await the
 * view's own Open and Close.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace DroneDepot
{
    public class ManageStaffMenuController : MonoBehaviour
    {
        public DepotController depot { get; private set; }
        public CompanyController company { get; private set; }

        public ManageStaffMenuView view;
        public DepotMenuController depotMenu;
        public Worker workerPrefab;

        void OnEnable()
        {
            view.onHireWorker += OnHireWorker;
        }
        
        void OnDisable()
        {
            view.onHireWorker -= OnHireWorker;
        }

        public void Setup(CompanyController company, DepotController depot)
        {
            this.company = company;
            this.depot = depot;
            view.Setup(company, depot);
        }

        public async Task Open()
        {
            await view.Open();
        }

        public async Task Close()
        {
            await view.Close();
        }

        public async void OnHireWorker(HumanState humanState)
        {
            IDepotGrabEntity grabEntity = depot.CreateGrabEntity(workerPrefab);
            DropEntityData dropData = await depotMenu.PromptPlayerDrop(grabEntity);
            // A drop that did not happen destroys the grab entity and hires nobody. A completed
            // drop hires the person through the company and shows a stamp with the hire bonus at
            // the drop cell, so a bonus of 25 reads "-25D".
            if (dropData.didDrop == false)
            {
                depot.DestroyGrabEntity();
            }
            else
            {
                company.HireHuman(humanState);
                depot.view.ShowStamp($"-{humanState.hireBonus}D", dropData.onCell.coords);
            }
        }
    }
}
