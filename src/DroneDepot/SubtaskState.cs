namespace DroneDepot
{
    /// <summary>
    /// Subtask lifecycle states; Waiting is the default zero value.
    /// </summary>
    public enum SubtaskState
    {
        Waiting, InProgress, Complete, Failed
    }
}
