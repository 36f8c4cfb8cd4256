/*
 * Layer numbers. IgnoreRaycast is Unity's built-in layer 2, and None is -1.
 */
namespace DroneDepot
{
    public enum GameLayer
    {
        None = -1, 
        IgnoreRaycast = 2,
        HoverEntity = 8,
    }
}
