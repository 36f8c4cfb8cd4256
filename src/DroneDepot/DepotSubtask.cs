namespace DroneDepot
{
    /// <summary>
    /// One step of a worker's task. The worker calls Start once, then Update every frame and
    /// OnTick every company tick while it is in progress, and Stop when it leaves the step (which
    /// may happen twice).
    /// </summary>
    public abstract class DepotSubtask
    {
        public SubtaskState state { get; protected set; }

        public virtual void Start()
        {
            state = SubtaskState.InProgress;
        }

        public virtual void Stop()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnTick()
        {
        }
    }
}
