using Outlines;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// <see cref="IDepotHoverEntity"/> can be hovered over for UI reasons
    /// </summary>
    public interface IDepotHoverEntity
    {
        /// <summary>
        /// Gives the hover UI the object, the transform, the outline to highlight, and the cell the
        /// entity occupies.
        /// </summary>
        GameObject hoverGameObject { get; }
        Transform hoverTransform { get; }
        Outline outline { get; }
        Cell cell { get; }
        bool isGrabbable { get; }
    }
}
