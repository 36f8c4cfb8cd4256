/*
 * Categories a structure can belong to; None is the default zero value.
 */
namespace DroneDepot
{
    public enum StructureCategory
    {
        None,
        Conveyor,
        Stations,
        Technology,
        HumanSupport,
        Storage,
        Static,
        Other
    }
}
