using UnityEngine;
using System;

namespace DroneDepot
{
    /// <summary>
    /// <see cref="IDepotObjectContainer"/> holds multiple <see cref="DepotObject"/> and diverts pallets
    /// </summary>
    public interface IDepotObjectContainer
    {
        /// <summary>
        /// These callbacks fire when objects enter or leave the container. CanAddObject checks the
        /// entry direction before AddObject is called.
        /// </summary>
        Action<DepotObject> onObjectAdded { get; set; }
        Action<DepotObject> onObjectRemoved { get; set; }
        DepotObject[] GetObjects();
        bool CanAddObject(DepotObject depotObject, Vector3Int addDirection);
        void AddObject(DepotObject depotObject, Vector3Int addDirection);
        void RemoveObject(DepotObject depotObject);
    }
}
