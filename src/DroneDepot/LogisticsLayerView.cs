/*
 * A button view is shown for every connection node over the depot. The player can drag a line from
 * one node to another, or right-click a node to delete its connections. OnEnable spawns views from
 * the static lists of input, output and hybrid nodes using the depot and canvas that Setup
 * supplies, so Setup must run first. During a drag, Update draws a two-point preview line, and
 * node buttons that cannot take the connection are disabled. Start, stop, delete and
 * worker-assignment events go out through actions for a controller to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class LogisticsLayerView : MonoBehaviour
    {
        public Action<ConnectionNode> onStartDrag;
        public Action<ConnectionNode> onStopDrag;
        public Action<ConnectionNode> onDelete;
        public Action<Worker, DepotTask> onAssignWorker;
        
        public DepotController depot { get; private set; }
        
        public VodeoCanvas canvas;
        public RectTransform canvasRect { get; private set; }
        public PrefabPool inputPool;
        public PrefabPool outputPool;
        public PrefabPool hybridPool;
        public UILinesRenderer previewLineRenderer;
        public LogisticsConnectionsView connectionsView;

        private List<ConnectionNodeView> nodeViews;
        private bool isDragging;
        private List<Vector2> previewPath;
        /// <summary>
        /// The view of the node the current drag started from.
        /// </summary>
        private ConnectionNodeView startNode;

        void OnEnable()
        {
            SpawnNodes();
            RefreshConnections();
            connectionsView.onAssignWorker += OnAssignWorker;
        }
        
        void OnDisable()
        {
            // Every node view goes back to its pool; OnEnable builds a fresh list the next time.
            inputPool.DespawnAll();
            outputPool.DespawnAll();
            hybridPool.DespawnAll();
            nodeViews.Clear();
            connectionsView.onAssignWorker -= OnAssignWorker;
        }

        void Update()
        {
            if (isDragging)
            {
                // Losing the pointer, or the pointer no longer dragging, ends the drag like a
                // release, even when the pointer was not released over a node.
                if (VodeoInput.I.currentPointer == null || VodeoInput.I.currentPointer.isDragging == false)
                {
                    OnPointerUp();
                    return;
                }
                
                ConnectionNodeView overView = GetHoveringView();

                // The start point is refreshed every frame, so the line follows the node if it
                // moves on screen.
                previewPath[0] = startNode.GetScreenPos();
                
                // The end snaps to a hovered node with a 15-wide line; otherwise it follows the
                // pointer with a 6-wide line.
                if (overView != null)
                {
                    previewPath[1] = overView.GetScreenPos();
                    previewLineRenderer.lineWidth = 15f;
                }
                else
                {
                    // The pointer is converted to canvas-local coordinates centred on the canvas.
                    // Viewport (0.5, 0.5) maps to (0, 0), and on a 1920 by 1080 canvas viewport
                    // (1, 1) maps to (960, 540).
                    Vector2 viewPos = depot.depotCamera.camera.ScreenToViewportPoint(VodeoInput.I.currentPointer.screenPosition);
                    Vector2 localPos = new Vector2(
                        viewPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                        viewPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
                    
                    previewPath[1] = localPos;
                    previewLineRenderer.lineWidth = 6f;
                }
                
                previewLineRenderer.SetPath(0, previewPath);
            }
        }

        public void Setup(DepotController depot)
        {
            this.depot = depot;
            this.canvasRect = canvas.GetComponent<RectTransform>();
            
            connectionsView.Setup(depot, this);
        }
        
        void SpawnNodes()
        {
            nodeViews = new List<ConnectionNodeView>();
            foreach (var node in ConnectionNode.allInputs)
            {
                AddView(node, inputPool);
            }
            foreach (var node in ConnectionNode.allOutputs)
            {
                AddView(node, outputPool);
            }
            foreach (var node in ConnectionNode.allHybrids)
            {
                AddView(node, hybridPool);
            }
        }

        void AddView(ConnectionNode node, PrefabPool prefabPool)
        {
            ConnectionNodeView view = prefabPool.Spawn<ConnectionNodeView>();
            view.SetNode(node, depot.depotCamera.camera, canvasRect);
            // The callbacks are assigned rather than added, so a reused pooled view carries no
            // handlers from its earlier use.
            view.onPointerDown = OnPointerDown;
            view.onPointerUp = OnPointerUp;
            view.onPointerRightClick = OnPointerRightClick;
            nodeViews.Add(view);
        }

        public void EnableCompatibleNodes(ConnectionNode node)
        {
            bool amInput = node.isInput;
            bool amOutput = node.isOutput;
            bool amHybrid = node.isHybrid;
            List<DepotConnection> myConnections = depot.state.GetConnections(node);
            
            // The first matching branch wins: the dragged node stays usable, nodes of the same
            // kind are disabled, and nodes already connected to the dragged node are disabled.
            // Everything else is enabled. For an input already linked to output B, B and all other
            // inputs are disabled, while an unlinked output stays enabled.
            foreach (var view in nodeViews)
            {
                if(view.node == node)
                {
                    view.button.interactable = true;
                }
                else if (amHybrid && view.node.isHybrid)
                {
                    view.button.interactable = false;
                }
                else if (amInput && view.node.isInput)
                {
                    view.button.interactable = false;
                }
                else if (amOutput && view.node.isOutput)
                {
                    view.button.interactable = false;
                }
                else if(myConnections.Any(c => c.input == view.node || c.output == view.node))
                {
                    view.button.interactable = false;
                }
                else
                {
                    view.button.interactable = true;
                }
            }
        }
        
        public void EnableAllNodes()
        {
            foreach (var view in nodeViews)
            {
                view.button.interactable = true;
            }
        }

        public void DisableAllNodes()
        {
            foreach (var view in nodeViews)
            {
                view.button.interactable = false;
            }
        }

        public void RefreshConnections()
        {
            // Does nothing until Setup has supplied a depot.
            if (depot == null)
            {
                return;
            }
            connectionsView.RefreshConnections();
        }

        public ConnectionNodeView GetNodeView(ConnectionNode node)
        {
            // SingleOrDefault returns null when no view has the node and throws if more than one
            // view does.
            return nodeViews.SingleOrDefault(v => v.node == node);
        }
        
        ConnectionNodeView GetHoveringView()
        {
            // If several views report hovering, the first in the list wins.
            return nodeViews.FirstOrDefault(v => v.isHovering);
        }

        #region Event Handlers
        void OnPointerDown(ConnectionNode node)
        {
            isDragging = true;
            // canvas.blockPointers is off for the length of the drag and is turned back on in
            // OnPointerUp.
            canvas.blockPointers = false;
            onStartDrag?.Invoke(node);
            ConnectionNodeView startView = GetNodeView(node);
            startNode = startView;
            // Both points start at the node, and Update moves the second. The list becomes the
            // renderer's path 0, which OnPointerUp removes.
            previewPath = new List<Vector2>();
            previewPath.Add(startView.GetScreenPos());
            previewPath.Add(startView.GetScreenPos());
            previewLineRenderer.AddPath(previewPath);
            
            EnableCompatibleNodes(node);
        }
        
        void OnPointerUp()
        {
            // Both a node's pointer-up and Update can end a drag; this guard makes only the first
            // call count.
            if (!isDragging)
                return;
            
            canvas.blockPointers = true;

            ConnectionNodeView hoveringView = GetHoveringView();
            // The controller receives the hovered node, or null when the pointer is released over
            // nothing.
            onStopDrag?.Invoke(hoveringView != null ? hoveringView.node : null);
            
            isDragging = false;
            previewLineRenderer.RemovePath(0);
            EnableAllNodes();
        }
        
        void OnPointerRightClick(ConnectionNode node)
        {
            onDelete?.Invoke(node);
        }

        void OnAssignWorker(Worker worker, DepotTask depotTask)
        {
            onAssignWorker?.Invoke(worker, depotTask);
        }
        #endregion
    }
}
