namespace DroneDepot
{
    /// <summary>
    /// Game speeds; each value is the index of its toggle in TimeMenuView.
    /// </summary>
    public enum TimeMode
    {
        Pause,
        Normal,
        x5,
        x10,
    }
}
