using System;

namespace DroneDepot
{
    /// <summary>
    /// Marks an entity to be drawn by the mesh brush whose pool holds this component. The brush
    /// decides mesh and material; the entity's PositionComponent decides where.
    /// </summary>
    [Serializable]
    public struct MeshRendererComponent
    {
    }
}
