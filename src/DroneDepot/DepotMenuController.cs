using System;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    /// <summary>
    /// Holds the depot's menus, sets them up for the depot on Start, and asks the player where to
    /// drop a new entity.
    /// </summary>
    public class DepotMenuController : MonoBehaviour
    {
        public DepotController depot;
        public DepotLayersController layersMenu;
        public DepotActionsController actionsMenu;
        public JobPanelController jobPanel;

        Action<DropEntityData> endDropPrompt;

        void Start()
        {
            actionsMenu.Setup(depot.company, depot);
            layersMenu.Setup(depot.company, depot);
            if (jobPanel != null)
            {
                jobPanel.ShowDepot(depot.state);
            }
        }

        void Update()
        {
            if (endDropPrompt == null)
            {
                return;
            }
            var pointer = VodeoInput.I.currentPointer;
            if (VodeoInput.I.IsCancelButtonDown("Default") || (pointer != null && pointer.isRightClick))
            {
                endDropPrompt(new DropEntityData { didDrop = false });
            }
        }

        /// <summary>
        /// Completes when the depot drops this entity on a cell, or with didDrop false when the
        /// player cancels (cancel button or right click). Subscribes before returning, so a drop
        /// made right after the call is seen.
        /// </summary>
        public Task<DropEntityData> PromptPlayerDrop(IDepotGrabEntity entity)
        {
            var completion = new TaskCompletionSource<DropEntityData>();

            Action<IDepotGrabEntity, Cell> onDrop = null;
            Action<DropEntityData> end = null;
            onDrop = (dropped, cell) =>
            {
                if (dropped == entity)
                {
                    end(new DropEntityData { didDrop = true, onCell = cell });
                }
            };
            end = data =>
            {
                depot.onDropObject -= onDrop;
                if (endDropPrompt == end)
                {
                    endDropPrompt = null;
                }
                completion.TrySetResult(data);
            };

            depot.onDropObject += onDrop;
            endDropPrompt = end;
            return completion.Task;
        }
    }
}
