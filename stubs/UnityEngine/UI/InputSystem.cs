// Stand-in for UnityEngine.InputSystem (Input System package): DepotView imports the namespace and names
// nothing in it (its input comes through Vodeo's VodeoInput), so the namespace only holds the package's
// entry class, empty.
namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
    }
}
