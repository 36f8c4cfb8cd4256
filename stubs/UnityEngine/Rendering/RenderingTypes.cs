// Stand-in for the UnityEngine.Rendering enums and the UnityEngine.Experimental namespace (Unity
// engine): only the values the game names.
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        LessEqual = 4,
    }

    public enum ShadowCastingMode
    {
        Off = 0,
    }
}

namespace UnityEngine.Experimental
{
    // The game has `using UnityEngine.Experimental;` but names nothing in it; a namespace needs a type to exist.
    internal static class NamespaceMarker
    {
    }
}
