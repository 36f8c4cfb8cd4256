/*
 * The staff menu view has two tabs, hire and staff, each an OpenCloseView switched by its own
 * toggle button. Open fills the lists, activates the menu and opens the tab that was current,
 * choosing the hire tab the first time. Close waits for that tab to close before deactivating. A
 * click on a listed hire is raised through onHireWorker.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class ManageStaffMenuView : MonoBehaviour
    {
        public Action<HumanState> onHireWorker;
        
        public DepotController depot { get; private set; }
        public CompanyController company { get; private set; }
        
        public PrefabPool hireViewPool; 
        public PrefabPool staffViewPool;
        public ToggleButton hireToggle;
        public ToggleButton staffToggle;
        public OpenCloseView hireView;
        public OpenCloseView staffView;
        
        /// <summary>
        /// The tab last opened, which Open reopens; null until the first Open.
        /// </summary>
        private OpenCloseView currentView;

        void OnEnable()
        {
            hireToggle.onToggle += OnToggleHire;
            staffToggle.onToggle += OnToggleStaff;
        }
        
        void OnDisable()
        {
            hireToggle.onToggle -= OnToggleHire;
            staffToggle.onToggle -= OnToggleStaff;
        }

        public void Setup(CompanyController company, DepotController depot)
        {
            this.company = company;
            this.depot = depot;
        }

        public async Task Open()
        {
            PopulateHires();
            PopulateStaff();
            
            gameObject.SetActive(true);

            // The first Open selects the hire tab, both its toggle and as the current view.
            if (currentView == null)
            {
                hireToggle.isOn = true;
                currentView = hireView;
            }

            await currentView.Open();
        }

        public async Task Close()
        {
            await currentView.Close();
            gameObject.SetActive(false);
        }
        
        void OnToggleHire(bool isOn)
        {
            if (isOn)
            {
                // The tab's Open and Close are not awaited here, so switching tabs returns at
                // once, and only the tab opened last becomes current.
                hireView.Open();
                currentView = hireView;
            }
            else
            {
                hireView.Close();
            }
        }
        
        void OnToggleStaff(bool isOn)
        {
            if (isOn)
            {
                staffView.Open();
                currentView = staffView;
            }
            else
            {
                staffView.Close();
            }
        }

        void PopulateHires()
        {
            // A one-entry hire list is built, using the company's wage and a hire bonus of 25.
            HumanState mockHire = new HumanState();
            mockHire.name = "Walter";
            mockHire.wage = company.wage;
            mockHire.hireBonus = 25;
            
            List<HumanState> mockPotentialHires = new List<HumanState>();
            mockPotentialHires.Add(mockHire);
            
            // Earlier items go back to the pool first, so reopening the menu does not duplicate
            // entries.
            hireViewPool.DespawnAll();
            foreach (HumanState humanState in mockPotentialHires)
            {
                PotentialHireView item = hireViewPool.Spawn<PotentialHireView>();
                item.ShowHire(humanState);
                // Each item's click forwards the chosen person to onHireWorker.
                item.onClickHire = (HumanState human) => onHireWorker?.Invoke(human);
            }
        }
        
        void PopulateStaff()
        {
        }
    }
}
