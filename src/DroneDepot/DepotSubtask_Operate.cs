namespace DroneDepot
{
    /// <summary>
    /// Keeps the worker operating at its slot until the station dismisses it; stations only work
    /// with operating workers.
    /// </summary>
    public class DepotSubtask_Operate : DepotSubtask
    {
        public Worker worker { get; private set; }
        public WorkerSlot slot { get; private set; }

        public DepotSubtask_Operate(Worker worker, WorkerSlot slot)
        {
            this.worker = worker;
            this.slot = slot;
        }

        public override void Start()
        {
            base.Start();
            worker.isOperating = true;
            worker.RunWorkAnimation(slot);
        }

        public override void Stop()
        {
            if (!worker.isOperating)
            {
                return;
            }
            worker.isOperating = false;
            worker.ActivateIdleAnimation();
        }

        public override string ToString()
        {
            return "DepotSubtask_Operate";
        }
    }
}
