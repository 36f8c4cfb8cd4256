/*
 * Coordinates the workers of one depot. It holds lists of transport and operate slots, one
 * transport task tied to its input node, and one operate task, and it marks itself as supervisor
 * on its input and output connection nodes. SetDepot should come before SetInput or
 * SetupOperateTask, because both build their task from the current depot. A transport request
 * starts on the output side. It waits tick by tick until some connection's input supervisor
 * accepts the object, choosing the one with the fewest active workers, then passes the request to
 * that supervisor's transport task. A worker placed in a slot receives the transport or the
 * operate task, depending on which list holds the slot.
 */
using DroneDepot.ECS;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DroneDepot
{
    public class WorkerSupervisor : MonoBehaviour
    {
        public List<WorkerSlot> transportSlots;
        public List<WorkerSlot> operateSlots;

        public TransportTask transportTask { get; private set; }
        public OperateTask operateTask { get; private set; }

        public ITransportTaskInput transportInput { get; private set; }
        public ITransportTaskOutput transportOutput { get; private set; }

        public DepotState depot { get; private set; }

        /// <summary>
        /// Stores the depot and registers this supervisor with every slot in both lists.
        /// </summary>
        public void SetDepot(DepotState depot)
        {
            this.depot = depot;
            foreach (WorkerSlot slot in transportSlots)
            {
                slot.AssignSupervisor(this);
            }
            foreach (WorkerSlot slot in operateSlots)
            {
                slot.AssignSupervisor(this);
            }
        }
        public void ClearDepot()
        {
            depot = null;
            foreach (WorkerSlot slot in transportSlots)
            {
                slot.ClearSupervisor();
            }
            foreach (WorkerSlot slot in operateSlots)
            {
                slot.ClearSupervisor();
            }
        }

        public void AddTransportSlot(WorkerSlot slot)
        {
            transportSlots.Add(slot);
            slot.AssignSupervisor(this);
        }
        public void RemoveTransportSlot(WorkerSlot slot)
        {
            transportSlots.Remove(slot);
            slot.ClearSupervisor();
        }

        public void SetupOperateTask(WorkerSlot slot)
        {
            operateTask = new OperateTask(depot, slot);
        }
        public void ClearOperateTask()
        {
            operateTask = null;
        }

        public void SetOutput(ITransportTaskOutput output)
        {
            // A node that already has another supervisor only produces a log message; the
            // assignment below still replaces that supervisor.
            if (output.node.supervisor != null && output.node.supervisor != this)
            {
                Debug.LogError("Nodes can only have one supervisor");
            }
            transportOutput = output;
            transportOutput.node.supervisor = this;
        }
        public void ClearOutput()
        {
            // Clearing when no output is set does nothing.
            if (transportOutput == null)
            {
                return;
            }
            transportOutput.node.supervisor = null;
            transportOutput = null;
        }

        public void SetInput(ITransportTaskInput input)
        {
            if (input.node.supervisor != null && input.node.supervisor != this)
            {
                Debug.LogError("Nodes can only have one supervisor");
            }
            transportInput = input;
            transportInput.node.supervisor = this;
            // Each call builds a new TransportTask from the current depot and input, replacing the
            // previous one.
            transportTask = new TransportTask(depot, transportInput);
        }
        public void ClearInput()
        {
            if(transportInput == null)
            {
                return;
            }
            transportInput.node.supervisor = null;
            transportInput = null;
            // The transport task is dropped together with the input.
            transportTask = null;
        }

        public void AssignWorker(Worker worker, WorkerSlot slot)
        {
            // The transport list is checked first, so a slot that sits in both lists gets the
            // transport task.
            if (transportSlots.Contains(slot))
            {
                worker.AssignTask(transportTask);
            }
            else if (operateSlots.Contains(slot))
            {
                worker.AssignTask(operateTask);
            }
            else
            {
                Debug.LogWarning("No task to assign worker?", this);
            }
        }

        public void RequestOperateWorker(TaskData taskData)
        {
            operateTask.RequestWorker(taskData);
        }
        public void DismissOperateWorker()
        {
            // The loop runs over a copy, so it stays valid if stopping a worker removes it from
            // activeWorkers.
            foreach (Worker activeWorker in new List<Worker>(operateTask.activeWorkers))
            {
                activeWorker.StopActiveTask(true);
            }
        }
        public void DismissSingleOperateWorker()
        {
            // Stops only the first active operator, if there is one, and then leaves the loop.
            foreach (Worker activeWorker in new List<Worker>(operateTask.activeWorkers))
            {
                activeWorker.StopActiveTask(true);
                break;
            }
        }
        public List<Worker> GetOperators()
        {
            return operateTask.activeOperators;
        }
        /// <summary>
        /// This is async void, so nothing can await it. Exceptions inside the try go to
        /// HandleException rather than to the caller.
        /// </summary>
        public async void RequestTransportWorker(TaskData taskData, DepotObject depotObject)
        {
            ConnectionNode outputNode = transportOutput.node;
            if (outputNode == null)
            {
                Debug.LogError("Only Output Nodes can request workers");
            }
            try
            {
                DepotConnection theirConnection = GetBestConnection(outputNode, taskData, true,depotObject);
                // When no connection qualifies, it retries once per tick. It gives up as soon as
                // the task's start condition turns false.
                while (theirConnection == null)
                {
                    await CompanyController.I.WaitUntilTick();
                    if (!taskData.startCondition())
                    {
                        Debug.Log("request condition is false!");
                        return;
                    }
                    theirConnection = GetBestConnection(outputNode, taskData, true,depotObject);
                }
                ConnectionNode inputNode = theirConnection.input;
                taskData.SetConnection(theirConnection);
                // The request goes to the transport task of the supervisor that owns the chosen
                // connection's input node, not to this supervisor's own task.
                inputNode.supervisor.transportTask.RequestWorker(taskData);

            }
            catch (Exception e)
            {
                Vodeo.AsyncUtils.HandleException(e);
            }
        }
        /// <summary>
        /// Returns true if any transport slot accepts the object.
        /// </summary>
        private bool isValidInput(DepotObject depotObject)
        {
            foreach(WorkerSlot slot in transportSlots)
            {
                if (slot.isValidInput(depotObject))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Picks, among the connections that have this node on the requested side, the one whose
        /// input supervisor has the fewest active transport workers and accepts the object. Because
        /// the comparison is strict, ties keep the earliest match: counts 3, 1, 1 select the second
        /// connection. Returns null when none qualifies.
        /// </summary>
        private DepotConnection GetBestConnection(ConnectionNode node, TaskData taskData, bool isOutput, DepotObject depotObject)
        {
            List<DepotConnection> connections = depot.GetConnections(node);
            int bestValue = int.MaxValue;
            DepotConnection returnValue = null;
            foreach (DepotConnection connection in connections)
            {
                if (isOutput && connection.output != node)
                {
                    continue;
                }
                else if (!isOutput && connection.input != node)
                {
                    continue;
                }
                if (connection.input.supervisor.transportTask.activeWorkerCount < bestValue && connection.input.supervisor.isValidInput(depotObject))
                {
                    bestValue = connection.input.supervisor.transportTask.activeWorkerCount;
                    returnValue = connection;
                }
            }
            return returnValue;
        }
    }
}
