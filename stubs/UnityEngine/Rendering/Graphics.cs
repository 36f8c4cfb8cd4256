// Stand-in for UnityEngine's Graphics (Unity engine): draws nothing, records one line per draw call;
// at the end of each frame (Engine.frameEnded) the frame's lines become drawnLastFrame.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        static List<string> drawing = new List<string>();
        static List<string> drawn = new List<string>();

        static Graphics()
        {
            Engine.frameEnded += () =>
            {
                drawn = drawing;
                drawing = new List<string>();
            };
        }

        /// <summary>What was drawn in the last finished frame: one line per draw call.</summary>
        public static IReadOnlyList<string> drawnLastFrame => drawn;

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count)
        {
            Record(mesh, submeshIndex, material, count);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
            MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows)
        {
            Record(mesh, submeshIndex, material, count);
        }

        static void Record(Mesh mesh, int submeshIndex, Material material, int count)
        {
            drawing.Add($"DrawMeshInstanced mesh \"{mesh.name}\" submesh {submeshIndex} material \"{material.name}\" x{count}");
        }
    }
}
