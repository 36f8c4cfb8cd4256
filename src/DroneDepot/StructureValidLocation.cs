/*
 * Where a structure may be placed: anywhere, outside or inside.
 */
namespace DroneDepot
{
    public enum StructureValidLocation
    {
        Any,
        Outside,
        Inside,
    }
}
