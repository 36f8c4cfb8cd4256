// Stand-in for the Shapes asset (line drawing for Unity): its line materials, line mesh and shader
// property ids. The materials are plain Materials that keep their properties; the mesh only has a name.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    // Only the values the game names.
    public enum LineGeometry
    {
        Billboard,
    }

    public enum LineEndCap
    {
        Square,
    }

    public enum ShapesBlendMode
    {
        Transparent,
    }

    /// <summary>The materials of one Shapes shader, one per blend mode, made when first asked for.</summary>
    public sealed class ShapesMaterials
    {
        readonly string shaderName;
        readonly Dictionary<ShapesBlendMode, Material> materials = new Dictionary<ShapesBlendMode, Material>();

        internal ShapesMaterials(string shaderName)
        {
            this.shaderName = shaderName;
        }

        public Material this[ShapesBlendMode blendMode]
        {
            get
            {
                if (!materials.TryGetValue(blendMode, out Material material))
                {
                    material = new Material(Shader.Find(shaderName)) { name = shaderName + " " + blendMode };
                    materials[blendMode] = material;
                }
                return material;
            }
        }
    }

    public static class ShapesMaterialUtils
    {
        static readonly Dictionary<(LineGeometry, LineEndCap), ShapesMaterials> lineMaterials = new Dictionary<(LineGeometry, LineEndCap), ShapesMaterials>();

        public static readonly int propZTest = Shader.PropertyToID("_ZTest");
        public static readonly int propColor = Shader.PropertyToID("_Color");
        public static readonly int propColorEnd = Shader.PropertyToID("_ColorEnd");
        public static readonly int propThickness = Shader.PropertyToID("_Thickness");
        public static readonly int propAlignment = Shader.PropertyToID("_Alignment");
        public static readonly int propThicknessSpace = Shader.PropertyToID("_ThicknessSpace");
        public static readonly int propScaleMode = Shader.PropertyToID("_ScaleMode");
        public static readonly int propDashSize = Shader.PropertyToID("_DashSize");
        public static readonly int propPointStart = Shader.PropertyToID("_PointStart");
        public static readonly int propPointEnd = Shader.PropertyToID("_PointEnd");

        public static ShapesMaterials GetLineMat(LineGeometry geometry, LineEndCap endCap)
        {
            if (!lineMaterials.TryGetValue((geometry, endCap), out ShapesMaterials mats))
            {
                mats = new ShapesMaterials($"Shapes/Line {geometry} {endCap}");
                lineMaterials[(geometry, endCap)] = mats;
            }
            return mats;
        }
    }

    public static class ShapesMeshUtils
    {
        static readonly Dictionary<(LineGeometry, LineEndCap), Mesh> lineMeshes = new Dictionary<(LineGeometry, LineEndCap), Mesh>();

        /// <summary>The line mesh for that geometry and end cap (one submesh), the same each time.</summary>
        public static Mesh GetLineMesh(LineGeometry geometry, LineEndCap endCap)
        {
            if (!lineMeshes.TryGetValue((geometry, endCap), out Mesh mesh))
            {
                mesh = new Mesh { name = $"Shapes Line {geometry} {endCap}" };
                lineMeshes[(geometry, endCap)] = mesh;
            }
            return mesh;
        }
    }
}
