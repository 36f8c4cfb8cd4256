/*
 * One screen-space line is drawn per depot connection, between its input and output node views,
 * and the view reacts to workers being grabbed. Setup has to run before OnEnable, which otherwise
 * skips subscribing to the depot's grab and drop events. RefreshConnections sizes the line set to
 * the connection list. LateUpdate then fills each line with the current screen positions of both
 * node views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Outlines;

namespace DroneDepot
{
    public class LogisticsConnectionsView : MonoBehaviour
    {
        public LogisticsLayerView logisticsView { get; private set; }
        public DepotController depot { get; private set; }
        public DepotState state => depot.state;
        
        public Action<Worker, DepotTask> onAssignWorker;

        public UILinesRenderer lines;
        public PrefabPool dragZonePool;

        private List<ConnectionDragZoneView> dragZones;
        private bool isDragging;
        
        public void Setup(DepotController depot, LogisticsLayerView logisticsView)
        {
            this.depot = depot;
            this.logisticsView = logisticsView;
        }

        void OnEnable()
        {
            if (depot == null)
                return;
            
            depot.onGrabObject += OnGrabObject;
            depot.onDropObject += OnDropObject;
            
            // If a grab is already under way at enable time, the grab handler is replayed so the
            // nodes end up as they would have during that grab.
            if (depot.isGrabbing)
            {
                OnGrabObject(depot.grabbedEntity);
            }
        }
        
        void OnDisable()
        {
            if (depot == null)
                return;
            
            depot.onGrabObject -= OnGrabObject;
            depot.onDropObject -= OnDropObject;
        }

        public void RefreshConnections()
        {
            lines.ClearPaths();

            // One empty path is added per connection, so path i lines up with connections[i] when
            // LateUpdate calls SetPath(i, ...).
            foreach (var connection in state.connections)
            {
                lines.AddPath(new List<Vector2>());
            }
        }

        void LateUpdate()
        {
            // -1 means no connection is hovered.
            int overIdx = -1;
            if (isDragging)
            {
                ConnectionDragZoneView dragArea = GetHoveringZone();
                if (dragArea != null)
                {
                    overIdx = state.connections.IndexOf(dragArea.connection);
                }
            }

            for (int i = 0; i < state.connections.Count; i++)
            {
                DepotConnection connection = state.connections[i];

                ConnectionNodeView inputView = logisticsView.GetNodeView(connection.input);
                ConnectionNodeView outputView = logisticsView.GetNodeView(connection.output);

                List<Vector2> path = new List<Vector2>();
                path.Add(inputView.GetScreenPos());
                path.Add(outputView.GetScreenPos());

                lines.SetPath(i, path);
                // The hovered connection gets width 15 and every other connection width 0.
                lines.SetPathWidth(i, i == overIdx ? 15f : 0f);
            }
        }

        private void OnGrabObject(IDepotGrabEntity grabEntity)
        {
            // Only a grabbed worker disables all node buttons and starts dragging; any other grab
            // entity is ignored, and dropping a worker reverses both.
            Worker worker = grabEntity as Worker;
            if (worker == null)
                return;
            
            logisticsView.DisableAllNodes();
            isDragging = true;
        }
        
        private void OnDropObject(IDepotGrabEntity grabEntity, Cell onCell)
        {
            Worker worker = grabEntity as Worker;
            if (worker == null)
                return;
            
            logisticsView.EnableAllNodes();
            isDragging = false;
        }
        
        ConnectionDragZoneView GetHoveringZone()
        {
            return null;
        }
    }
}
