namespace DroneDepot
{
    /// <summary>
    /// Fails as soon as it starts, for tasks that have nothing to do.
    /// </summary>
    public class DepotSubtask_Fail : DepotSubtask
    {
        public override void Start()
        {
            state = SubtaskState.Failed;
        }

        public override string ToString()
        {
            return "DepotSubtask_Fail";
        }
    }
}
