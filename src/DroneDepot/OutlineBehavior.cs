namespace DroneDepot
{
    /// <summary>
    /// Represents a state of outline visibility on an object
    /// </summary>
    public enum OutlineBehavior
    {
        /// <summary>
        /// Plain outline, or a light or heavy fill highlight.
        /// </summary>
        Outline,
        FillLight,
        FillHeavy,
    }
}
