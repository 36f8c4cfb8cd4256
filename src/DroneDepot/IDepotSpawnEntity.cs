namespace DroneDepot
{
    /// <summary>
    /// We can <see cref="Spawn(IDepotSpawnEntity, Cell, UnityEngine.Vector3Int)"/> and <see cref="Unspawn()"/> on these entities.
    /// </summary>
    public interface IDepotSpawnEntity : IDepotHoverEntity
    {
        /// <summary>
        /// isSpawned reports whether the entity is currently placed. prefab is the source it was
        /// spawned from, and tag names its kind.
        /// </summary>
        bool isSpawned { get; }
        IDepotSpawnEntity prefab { get; }
        string tag { get; }

        /// <summary>
        /// Spawns this entity on a specified cell and direction
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="cell"></param>
        void Spawn(IDepotSpawnEntity prefab, Cell cell, UnityEngine.Vector3Int direction);

        /// <summary>
        /// Despawns this entity on its current cell
        /// </summary>
        void Unspawn();
    }
}
