/*
 * Company-wide state: money, a level and an accumulated research amount for each field, and
 * researching, which holds the currently chosen field.
 */
using DroneDepot.ECS;
using System;

namespace DroneDepot
{
    /// <summary>
    /// Depot Company for calculating research values
    /// </summary>
    [Serializable]
    public struct CompanyComponent
    {
        public float money;
        public ushort droneRangeLevel;
        public ushort dpsLevel;
        public ushort bpsLevel;
        public ushort researchLevel;
        public ushort upkeepLevel;
        public ushort blimpCapacityLevel;
        public float droneRangeResearch;
        public float dpsResearch;
        public float bpsResearch;
        public float researchResearch;
        public float upkeepResearch;
        public float blimpCapacityResearch;
        public ushort researching;
    }
}
