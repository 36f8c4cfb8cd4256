// Stand-in for UnityEngine's Mesh, MeshFilter and MeshRenderer (Unity engine): named meshes that are
// handed to Graphics and renderers; no geometry is kept or drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public int subMeshCount { get; set; } = 1;
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
