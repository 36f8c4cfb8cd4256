namespace DroneDepot
{
    /// <summary>
    /// We can <see cref="Grab()"/> and <see cref="Release(Cell)"/> on these entities.
    /// </summary>
    public interface IDepotGrabEntity : IDepotSpawnEntity, IDepotHoverEntity
    {
        /// <summary>
        /// canGrab should be checked before Grab is called; Release places the entity on a cell.
        /// </summary>
        bool canGrab { get; }
        void Grab();
        void Release(Cell onCell);
    }
}
