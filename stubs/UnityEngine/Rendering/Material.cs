// Stand-in for UnityEngine's Shader, Material and MaterialPropertyBlock (Unity engine): materials and
// property blocks keep the properties set on them; nothing is shaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        Shader()
        {
        }

        /// <summary>The shader of that name; every name is known here.</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>One id per property name, the same for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        // Ints are kept as floats, as in Unity.
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy with the source's name, shader and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
            textureOffsets = new Dictionary<int, Vector2>(source.textureOffsets);
        }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0f;
        public void SetInt(int nameID, int value) => floats[nameID] = value;
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color value) ? value : default;

        public void SetTextureOffset(string name, Vector2 value) => textureOffsets[Shader.PropertyToID(name)] = value;

        public Vector2 GetTextureOffset(string name)
        {
            return textureOffsets.TryGetValue(Shader.PropertyToID(name), out Vector2 value) ? value : Vector2.zero;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, Vector4[]> vectorArrays = new Dictionary<int, Vector4[]>();

        /// <summary>Keeps a copy of the values, as Unity does.</summary>
        public void SetVectorArray(int nameID, Vector4[] values) => vectorArrays[nameID] = (Vector4[])values.Clone();
        public Vector4[] GetVectorArray(int nameID) => vectorArrays.TryGetValue(nameID, out Vector4[] values) ? (Vector4[])values.Clone() : null;
    }
}
