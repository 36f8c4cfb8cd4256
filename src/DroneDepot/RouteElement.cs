/*
 * Wraps a single route entity.
 */
using System;
using DroneDepot.ECS;

namespace DroneDepot
{
    [Serializable]
    public struct RouteElement
    {
        public Entity entity;
    }
}
