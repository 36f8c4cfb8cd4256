/*
 * The two depot layers, Build and Logistics.
 */
namespace DroneDepot
{
    public enum DepotLayer
    {
        Build, Logistics,
    }
}
