/*
 * A depot worker that stands in one grid cell, watches a set of tasks and works on one at a time
 * by running its subtasks in order. It carries at most one object and can be grabbed and released.
 * Requests arrive through each watched task's onRequestWorker event and are taken only while idle.
 * Update advances the head subtask every frame, and StopActiveTask reports the result to the task
 * and drops anything still held. A per-tick bladder counter requests a restroom when full and
 * spawns an accident object at twice that level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using Vodeo;

namespace DroneDepot {
    public class Worker : HoverEntity, IDepotGrabEntity, IDepotSpawnEntity, IDepotHoverEntity, IDepotObjectContainer {
        public float speed = 1f;
        /// <summary>
        /// Work is taken up only while this holds, so a worker that is busy or held ignores
        /// requests.
        /// </summary>
        public bool isIdle { get { return !isResolvingTask && !isGrabbed; } }

        public bool isResolvingTask { get; private set; }
        public DepotTask activeTask { get; private set; }

        // If a task is in progress, this is activeTask.subtasks[0].
        public DepotSubtask activeSubtask {
            get {
                if (!isResolvingTask)
                    return null;
                return subtasks[0];
            }
        }

        public TaskData taskData {
            get; private set;
        }

        // May watch more than one task at a time.
        public List<DepotTask> watchingTasks { get; private set; }

        public static int averageBladder = 240; // 10 day cycle multiplied by 24 hours in each
        /// <summary>
        /// Tick count at which a restroom is requested; twice this count causes an accident.
        /// </summary>
        private int bladderSize;
        /// <summary>
        /// Ticks since the last restroom visit or accident; OnTick raises it by one.
        /// </summary>
        private int bladderFill;
        private bool isGoingToRestroom;

        public DepotObject accidentPrefab;

        //
        // From HoldingObject
        //
        public Action<DepotObject> onObjectAdded { get; set; }
        public Action<DepotObject> onObjectRemoved { get; set; }

        public bool isHoldingObject { get { return this.holdingObject != null; } }
        public DepotObject holdingObject { get; private set; }

        //
        // From IDepotGrabEntity
        //
        public bool canGrab {
            get {
                return true;
            }
        }


        //
        // From IDepotSpawnEntity
        //
        public IDepotSpawnEntity prefab { get; set; }
        public bool isSpawned { get; private set; }
        public override Cell cell {
            get { return currentCell; }
        }

        private Cell currentCell;
        private List<DepotSubtask> subtasks;

        public DepotState depot {
            get { return this.cell.grid.depot; }
        }

        // Set by the Restroom manually.
        public bool isOperating {
            get; set;
        }

        protected override void Awake() {
            // Random.Range with ints excludes its upper bound, so with averageBladder 240 the size
            // runs from (240+0+0)/2 = 120 to (240+239+239)/2 = 359, averaging about 240.
            bladderSize = (averageBladder + UnityEngine.Random.Range(0, averageBladder) + UnityEngine.Random.Range(0, averageBladder)) / 2; // a weird ditribution
           // Two draws below bladderSize, summed and quartered, start the counter below half of
           // it; with a size of 240 it starts between 0 and 119.
           bladderFill = (UnityEngine.Random.Range(0, (bladderSize))+ UnityEngine.Random.Range(0, (bladderSize)))/4; // a second weird distribution to ensure varied start times
            base.Awake();
        }

        public void AssignTask(DepotTask task) {
            // A repeated task is ignored, so the handler is never subscribed twice.
            if (watchingTasks.Contains(task)) {
                return;
            }
            watchingTasks.Add(task);
            task.onRequestWorker += OnReceivedRequest;
            // A free worker checks all watched tasks straight away instead of waiting for the next
            // request.
            if (isIdle) {
                FindNewTask();
            }
        }

        /// <summary>
        /// Stops future requests only; a task already being worked on keeps running.
        /// </summary>
        public void UnassignTask(DepotTask task) {
            watchingTasks.Remove(task);
            task.onRequestWorker -= OnReceivedRequest;
        }

        private void Update() {
            if (!isSpawned)
                return;

            if (isResolvingTask) {
                // The state is read again after Update, so a subtask that finishes during its
                // Update is advanced in the same frame.
                if (activeSubtask.state == SubtaskState.InProgress) {
                    activeSubtask.Update();
                }
                if (activeSubtask.state == SubtaskState.Complete) {
                    activeSubtask.Stop();
                    // Finished subtasks leave the head, so activeSubtask always points at the next
                    // one; the last completion empties the list and ends the task as completed.
                    subtasks.RemoveAt(0);
                    if (subtasks.Count > 0) {
                        activeSubtask.Start();
                    } else {
                        StopActiveTask(true);
                    }
                }
                else if (activeSubtask.state == SubtaskState.Failed) {
                    // Any failed subtask cancels the whole task; the remaining subtasks never
                    // start.
                    StopActiveTask(false);
                }
            }
        }

        private void OnTick() {
            if (isResolvingTask) {
                activeSubtask.OnTick();
            }

            bladderFill++;
            // A restroom is requested once per cycle; the flag stays set until doRestroom clears
            // it. A grabbed worker has no cell, so the request and the accident wait for its
            // release.
            if (bladderFill > bladderSize && !isGoingToRestroom && !isGrabbed)
            {
                Restroom.RequestRestroom(this);
                isGoingToRestroom = true;
            }
            // Checked on every tick without a flag, so an accident that could not be placed is
            // tried again on later ticks; with bladderSize 240 it first fires at a count of 241 +
            // 240 = 481.
            if(bladderFill > (bladderSize*2) && !isGrabbed)
            {
                HaveAccident();
            }
        }

        /// <summary>
        /// Spawns a copy of accidentPrefab at the current cell's world position, but only if the
        /// cell accepts it. The counter resets only on success, and isGoingToRestroom is left as it
        /// was.
        /// </summary>
        private void HaveAccident() {
            var prefabObject = accidentPrefab.GetComponent<DepotObject>();
            if (currentCell.CanAddObject(prefabObject, new Vector3Int(1,0,0))){
                var accident = Instantiate<DepotObject>(prefabObject);
                  accident.transform.position = depot.grid.CoordsToWorld(currentCell.coords);
                accident.Spawn(accident, currentCell, new Vector3Int(0, 0, 0));
                bladderFill = 0;
            }
        }

        /// <summary>
        /// Later entries overwrite earlier ones, so when several tasks are waiting, the last one in
        /// watchingTasks is taken.
        /// </summary>
        private void FindNewTask() {
            DepotTask taskToDo = null;
            foreach (DepotTask task in watchingTasks) {
                if (task.isWaitingForWorker)
                    taskToDo = task;
            }

            if (taskToDo != null) {
                SetActiveTask(taskToDo);
            }
        }

        private void OnReceivedRequest(DepotTask task) {
            if (!isIdle) {
                // Worker is busyyyyyyyy.
                return;
            }
            // The task's own isWaitingForWorker decides; the event alone does not start work.
            if (task.isWaitingForWorker) {
                SetActiveTask(task);
            }
        }

        private void SetActiveTask(DepotTask task) {
            this.activeTask = task;
            TaskData data;
            // StartWorker fills in the TaskData that GetSubtasks and a later CancelWorker receive,
            // so it must run before the subtasks are built.
            task.StartWorker(this, out data);
            this.taskData = data;
            this.subtasks = task.GetSubtasks(this, data);
            isResolvingTask = true;

            if (subtasks.Count == 0) {
                Debug.LogError("Depot Task has no subtasks!");
            }
            // Only the first subtask is started here; Update starts each later one when the one
            // before it completes.
            activeSubtask.Start();
        }

        /// <summary>
        /// Task state is cleared before CompleteWorker or CancelWorker, so callbacks from those see
        /// a worker with no task; a held object is then dropped on the current cell.
        /// </summary>
        public void StopActiveTask(bool didComplete) {
            // Kept because activeTask is cleared below, but the task still needs its
            // CompleteWorker or CancelWorker call.
            DepotTask task = activeTask;
            // The list is already empty when Update removed the last completed subtask, which
            // Update had already stopped.
            if (subtasks.Count > 0) {
                activeSubtask.Stop();
            }
            activeTask = null;
            subtasks = null;
            this.isResolvingTask = false;

            if (didComplete) {
                task.CompleteWorker(this);
            } else {
                // taskData is still set here and is cleared just after, so CancelWorker receives
                // the data StartWorker produced.
                task.CancelWorker(this, taskData);
            }
            taskData = null;

            if (isHoldingObject) {
                DropObject(cell);
            }

            // If a callback above has already started a new task, isIdle is false and no search
            // runs.
            if (isIdle)
                FindNewTask();
        }

        /// <summary>
        /// Swaps only the task reference; subtasks and taskData stay from the old task, and
        /// whichever task is current at the end gets CompleteWorker or CancelWorker.
        /// </summary>
        public void ReplaceTaskSneaky(DepotTask newTask) {
            activeTask = newTask;
        }

        // this is called by the restroom
        public void doRestroom()
        {
            bladderFill = 0;
            isGoingToRestroom = false;
        }

        //
        // From HoldingObject
        //

        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection) {
            return !isHoldingObject;
        }

        public void AddObject(DepotObject depotObject, Vector3Int addDirection) {
            if (!CanAddObject(depotObject, Vector3Int.zero)) {
                Debug.LogError("Cannot add object! Worker is full.");
            }

            this.holdingObject = depotObject;
            holdingObject.containers.Add(this);
            // Parented to attachPoint with zeroed local position and rotation so it moves with the
            // worker; its own grabbing is turned off while it is carried.
            holdingObject.transform.SetParent(attachPoint);
            holdingObject.transform.localPosition = Vector3.zero;
            holdingObject.transform.localRotation = Quaternion.identity;

            if (holdingObject.isGrabbable) {
                holdingObject.grabbable.canGrab = false;
            }

            onObjectAdded?.Invoke(holdingObject);
        }

        public void RemoveObject(DepotObject depotObject) {
            if (this.holdingObject != depotObject) {
                Debug.LogError("Trying to remove object that is not present!");
            }

            // Unparented to the scene root; the caller places it, as DropObject does by adding it
            // to a cell.
            holdingObject.transform.SetParent(null);
            if (holdingObject.isGrabbable) {
                holdingObject.grabbable.canGrab = true;
            }
            depotObject.containers.Remove(this);
            this.holdingObject = null;
            onObjectRemoved?.Invoke(depotObject);
        }

        public DepotObject[] GetObjects() {
            if (holdingObject == null)
                return new DepotObject[0];
            return new DepotObject[] { holdingObject };
        }

        /// <summary>
        /// Expects an object to be held. The object leaves the worker first, so its containers no
        /// longer name the worker when the cell adds it; then its layers are set back to
        /// HoverEntity.
        /// </summary>
        public void DropObject(Cell onCell) {
            var obj = holdingObject;
            RemoveObject(obj);
            onCell.AddObject(obj, Vector3Int.zero);
            obj.gameObject.SetLayerRecursive((int)GameLayer.HoverEntity);
        }

        //
        // From IDepotGrabEntity
        //

        public override bool isGrabbable { get { return true; } }

        public bool isGrabbed { get; private set; }

        /// <summary>
        /// Task cancel and drop happen while still on the cell, before LeaveCell, because
        /// DropObject uses the cell. isGrabbed is raised first, so the worker takes up no task
        /// while held.
        /// </summary>
        public void Grab() {
            isGrabbed = true;
            if (isResolvingTask) {
                StopActiveTask(false);
            }

            if (isHoldingObject) {
                DropObject(cell);
            }
            // Kept on the IgnoreRaycast layer while held; Release sets it back to HoverEntity.
            gameObject.SetLayerRecursive((int)GameLayer.IgnoreRaycast);
            LeaveCell();
        }

        /// <summary>
        /// On a cell that does not block paths, the worker enters it, snaps to its floor position
        /// and, if spawned, looks for work. On a blocking cell it is unspawned and destroyed.
        /// </summary>
        public void Release(Cell onCell) {
            isGrabbed = false;
            gameObject.SetLayerRecursive((int)GameLayer.HoverEntity);
            if (!onCell.doesBlockPath) {
                EnterCell(onCell);
                transform.position = currentCell.floor.transform.position;
                if (isSpawned)
                    FindNewTask();
                return;
            } else {
                Debug.LogWarning("Invalid drop positions not supported yet");
                if (isSpawned) {
                    Unspawn();
                }
                Destroy(gameObject);
            }
        }

        //
        // From IDepotSpawnEntity
        //

        public virtual void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
            if (gameObject == null) {
                return;
            }
            this.prefab = prefab;
            EnterCell(cell);

            CompanyController.I.onTick += OnTick;

            watchingTasks = new List<DepotTask>();

            isSpawned = true;
        }

        public virtual void Unspawn() {
            LeaveCell();
            CompanyController.I.onTick -= OnTick;

            // Iterates over a copy, because UnassignTask removes entries from watchingTasks.
            foreach (DepotTask task in new List<DepotTask>(this.watchingTasks)) {
                UnassignTask(task);
            }
        }

        string IDepotSpawnEntity.tag {
            get {
                return this.tag;
            }
        }

        public void EnterCell(Cell cell) {
            // Leaving first keeps the worker in exactly one cell's workers list.
            LeaveCell();
            currentCell = cell;
            currentCell.workers.Add(this);
        }

        private void LeaveCell() {
            // Does nothing when the worker is in no cell, as after Grab.
            if (cell == null) return;

            currentCell.workers.Remove(this);
            currentCell = null;
        }


        public Animator animator;
        private Transform workerModel;
        private Transform armRig;
        private Rig rigComponent;
        public Transform attachPoint;

        void Start()
        {
            animator = GetComponentInChildren<Animator>();
        }
            
        public void OnEnable()
        {
            // Paired with OnDisable, so the handlers are attached exactly once while the component
            // is enabled.
            this.onObjectAdded += ActivateHoldObjectAnim;
            this.onObjectRemoved += DeactivateHoldObjectAnim;
        }

        public void OnDisable()
        {
            this.onObjectAdded -= ActivateHoldObjectAnim;
            this.onObjectRemoved -= DeactivateHoldObjectAnim;
        }

        public void ActivateHoldObjectAnim(DepotObject obj)
        {
            // The model, arm rig and Rig component are looked up on every hold and cached for
            // DeactivateHoldObjectAnim.
            workerModel = transform.Find("WorkerModel");
            armRig = workerModel.Find("ArmRig");

            if (armRig != null)
            {
                // The IK targets are the first child of the rig's first and second children; the
                // first goes to the object's GrabPointLeft and the second to its GrabPointRight.
                Transform RightArmIK = armRig.GetChild(0).GetChild(0);
                Transform LeftArmIK = armRig.GetChild(1).GetChild(0);

                Transform grabPointRight = obj.transform.Find("GrabPointLeft");
                Transform grabPointLeft = obj.transform.Find("GrabPointRight");

                rigComponent = armRig.GetComponent<Rig>();

                if (RightArmIK != null && grabPointRight != null)
                {
                    RightArmIK.position = grabPointRight.position;
                    // Rotate adds to the current rotation, so DeactivateHoldObjectAnim resets both
                    // targets to identity to stop the offsets from piling up across holds.
                    RightArmIK.Rotate(60f, -20f, -20f, Space.Self);
                }

                if (LeftArmIK != null && grabPointLeft != null)
                {
                    LeftArmIK.position = grabPointLeft.position;
                    LeftArmIK.Rotate(60f, 20f, 20f, Space.Self);
                }

                // Weight 1 hands the arms to the IK targets; DeactivateHoldObjectAnim sets it back
                // to 0.
                rigComponent.weight = 1f;
            }
        }

        public void DeactivateHoldObjectAnim(DepotObject obj)
        {
            // Does nothing until an earlier hold has cached the rig.
            if (armRig != null && rigComponent != null)
            {
                Transform rightArmIK = armRig.GetChild(0).GetChild(0);
                Transform leftArmIK = armRig.GetChild(1).GetChild(0);

                rigComponent.weight = 0f;

                rightArmIK.localRotation = Quaternion.identity;
                leftArmIK.localRotation = Quaternion.identity;
            }
        }

        public void RunWalkAnimation(Vector3 targetPos, Vector3 currentPos, Vector3 worldDeltaPosition) {
            if (targetPos != currentPos)
                animator.SetBool("move", true);

            float smooth = 8.0f;
            // Turns at most 8 radians per second toward the movement direction, about 0.13 radians
            // per frame at 60 fps; the zero magnitude step keeps the length of transform.forward.
            Vector3 newVector = Vector3.RotateTowards(
                transform.forward,
                worldDeltaPosition,
                smooth * Time.deltaTime,
                0.0f);
            Debug.DrawRay(transform.position, newVector, Color.red);
            this.transform.rotation = Quaternion.LookRotation(newVector);
        }

        public void RunWorkAnimation(WorkerSlot slot) {
            DepotGrid grid = this.cell.grid;

            if (animator != null) {
                animator.SetBool("work", true);
            }

            if (slot != null) {
                // Faces the centre of the slot's structure's cell; the look direction includes any
                // height difference.
                Vector3 lookTargetCoords = grid.CoordsToWorld(slot.structure.cell.coords);
                Vector3 currentPos = this.transform.position;
                Vector3 targetDirection = lookTargetCoords - currentPos;

                this.transform.rotation = Quaternion.LookRotation(targetDirection);
            }
        }

        public void ActivateIdleAnimation() {
            // Clears both the work and move flags that RunWorkAnimation and RunWalkAnimation set.
            if (animator != null) {
                animator.SetBool("work", false);
                animator.SetBool("move", false);
            }
        }
    }
}
