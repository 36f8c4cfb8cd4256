namespace DroneDepot
{
    /// <summary>
    /// Represents color of outline in the OutlineComponent
    /// </summary>
    public enum OutlineColor
    {
        /// <summary>
        /// The outline colours available to the outline component.
        /// </summary>
        White,
        Red
    }
}
