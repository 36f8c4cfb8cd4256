/*
 * Drag and delete gestures from the logistics layer view are turned into changes to the depot's
 * connection list. Show activates the layer and subscribes to the view's events, and Hide undoes
 * both, so the two are called as a pair. A drag's start node is remembered from OnStartDrag until
 * OnStopDrag.
 */
using UnityEngine;

namespace DroneDepot
{
    public class LogisticsLayerController : MonoBehaviour
    {
        public CompanyController company { get; private set; }
        public DepotController depot { get; private set; }
        public bool isDragging => draggingFromNode != null;

        public LogisticsLayerView view;

        ConnectionNode draggingFromNode;

        public void Setup(CompanyController company, DepotController depot)
        {
            this.company = company;
            this.depot = depot;
            view.Setup(depot);
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
            
            view.onStartDrag += OnStartDrag;
            view.onStopDrag += OnStopDrag;
            view.onDelete += OnDelete;
            view.onAssignWorker += OnAssignWorker;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            
            view.onStartDrag -= OnStartDrag;
            view.onStopDrag -= OnStopDrag;
            view.onDelete -= OnDelete;
            view.onAssignWorker -= OnAssignWorker;
        }

        void OnStartDrag(ConnectionNode node)
        {
            draggingFromNode = node;
        }

        void OnStopDrag(ConnectionNode draggingToNode)
        {
            // Releasing over no node, or over the start node, creates nothing; in every case the
            // drag is cleared afterwards.
            if (draggingToNode != null)
            {
                if (draggingToNode != draggingFromNode)
                {
                    ConnectionNode inputNode;
                    ConnectionNode outputNode;
                    // If the drag starts at an input or ends on an output, the start becomes the
                    // connection's input; otherwise the roles swap. Dragging from a plain output
                    // to a plain input gives inputNode = the target and outputNode = the start.
                    if (draggingFromNode.isInput || draggingToNode.isOutput)
                    {
                        inputNode = draggingFromNode;
                        outputNode = draggingToNode;
                    }
                    else
                    {
                        outputNode = draggingFromNode;
                        inputNode = draggingToNode;
                    }

                    DepotConnection newConnection = new DepotConnection(depot.state, inputNode, outputNode);
                    depot.state.connections.Add(newConnection);
                    view.RefreshConnections();
                }
            }

            draggingFromNode = null;
        }

        void OnDelete(ConnectionNode node)
        {
            // Every connection touching the node is removed, then the lines are redrawn.
            foreach (var connection in depot.state.GetConnections(node))
            {
                depot.state.RemoveConnection(connection);
            }
            
            view.RefreshConnections();
        }

        void OnAssignWorker(Worker worker, DepotTask depotTask)
        {
            worker.AssignTask(depotTask);
        }
    }
}
