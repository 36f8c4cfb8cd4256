/*
 * Keeps a task's queue of pending worker requests and its list of active workers. RequestWorker
 * queues a TaskData and polls it every company tick until StartWorker takes the oldest one off the
 * queue or its start condition fails. CancelWorker puts a still-valid request back in the queue,
 * and Devour merges another task's requests and workers into this one. TaskData follows its
 * DepotConnection across devour events by resubscribing to whichever connection replaces it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class TaskData
    {
        public Func<bool> startCondition;

        public string targetId;

        public DepotConnection connection { get; private set; }

        public TaskData(Func<bool> startCondition)
        {
            this.startCondition = startCondition;
        }

        public void Destroy()
        {
            if(connection != null)
                ClearConnection();
        }

        public void SetConnection(DepotConnection connection)
        {
            this.connection = connection;
            this.connection.onWasDevoured += OnChangeConnection;
        }

        /// <summary>
        /// Expects a connection to be set; Destroy checks for null before calling it.
        /// </summary>
        public void ClearConnection()
        {
            this.connection.onWasDevoured -= OnChangeConnection;
            connection = null;
        }

        void OnChangeConnection(DepotConnection newConnection)
        {
            ClearConnection();
            SetConnection(newConnection);
        }
    }

    public abstract class DepotTask
    {
        public Action<DepotTask> onRequestWorker;
        public Action<Worker> onStartWorker;

        public abstract DepotTaskType type { get; }
        public DepotState depot { get; private set; }
        public List<TaskData> workerRequests { get; private set; }
        public List<Worker> activeWorkers { get; private set; }

        public bool isWaitingForWorker => workerRequests.Count > 0;
        public int activeWorkerCount => activeWorkers.Count;

        public DepotTask(DepotState depot)
        {
            this.depot = depot;
            workerRequests = new List<TaskData>();
            activeWorkers = new List<Worker>();
        }
        /// <summary>
        /// The caller does not wait, and the polling loop runs across ticks on its own. A false
        /// condition is logged, but the request is still queued.
        /// </summary>
        public async void RequestWorker(TaskData taskData)
        {
            if (!taskData.startCondition())
                Debug.LogError("Requesting worker, but the request condition is false!");
            workerRequests.Add(taskData);
            onRequestWorker?.Invoke(this);
            try
            {
                // The loop ends quietly once the request leaves this task's list, through
                // StartWorker or another task's Devour; only a failed start condition destroys it
                // here.
                while(workerRequests.Contains(taskData))
                {
                    await CompanyController.I.WaitUntilTick();
                    if (!taskData.startCondition())
                    {
                        Debug.Log("destroy worker request");
                        workerRequests.Remove(taskData);
                        taskData.Destroy();
                        return;
                    }
                }
            }catch(Exception ex)
            {
                Debug.Log("exception while handling worker request");
                AsyncUtils.HandleException(ex);
            }
        }
        public virtual void StartWorker(Worker worker,out TaskData taskData)
        {
            if (worker == null)
                Debug.LogError("task has null worker!");
            // Requests are served oldest first; the queue must hold at least one, and a null
            // worker is logged but still added.
            taskData = workerRequests[0];
            workerRequests.RemoveAt(0);
            activeWorkers.Add(worker);
            onStartWorker?.Invoke(worker);
        }
        public virtual void CompleteWorker(Worker worker)
        {
            activeWorkers.Remove(worker);
        }

        public virtual void CancelWorker(Worker worker, TaskData taskData)
        {
            CompleteWorker(worker);
            // Re-queuing starts a new polling loop; otherwise the request is destroyed, releasing
            // its connection.
            if (taskData != null && taskData.startCondition())
            {
                RequestWorker(taskData);
            }else
            {
                if(taskData != null)
                    taskData.Destroy();
            }
        }

        public virtual void Destroy()
        {
            // Iterates a copy, so the loop holds even if stopping a worker's task changes
            // activeWorkers.
            foreach(var worker in new List<Worker>(activeWorkers))
                worker.StopActiveTask(true);
        }

        /// <summary>
        /// Moves the other task's queued requests and workers into this one, so both tasks briefly
        /// list the same workers. The requests are queued here anew, so this task drops each one
        /// whose start condition turns false.
        /// </summary>
        public void Devour(DepotTask otherTask)
        {
            foreach(var taskData in new List<TaskData>(otherTask.workerRequests))
                RequestWorker(taskData);
            // Clearing the other list makes that task's own polling loops for these requests end
            // on their next tick without destroying them.
            otherTask.workerRequests.Clear();
            activeWorkers.AddRange(otherTask.activeWorkers);
            foreach(var worker in otherTask.activeWorkers)
                worker.ReplaceTaskSneaky(this);
        }

        public abstract List<DepotSubtask> GetSubtasks(Worker worker, TaskData taskData);

        public override string ToString()
        {
            return "Generic Task";
        }
    }
}
