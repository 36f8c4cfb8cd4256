/*
 * Shared disposal contract, so pools of any component type can be disposed the same way.
 */
namespace DroneDepot.ECS
{
    public interface IDisposablePool
    {
        void Dispose();
    }
}
