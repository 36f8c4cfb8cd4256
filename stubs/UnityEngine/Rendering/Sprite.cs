// Stand-in for UnityEngine's Sprite (Unity engine): a named image reference; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
