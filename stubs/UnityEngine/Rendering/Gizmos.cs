// Stand-in for UnityEngine's Gizmos (Unity engine): editor drawing, which draws nothing here.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
