// Stand-in for UnityEngine's Renderer (Unity engine): keeps its enabled flag and materials; reading
// material/materials gives this renderer its own copies, as in Unity, sharedMaterial(s) does not. Draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        // The copies this renderer made for itself; a clone makes its own again.
        [NonSerialized] readonly List<Material> instances = new List<Material>();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = (Material[])value.Clone();
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set => m_Materials = (Material[])value.Clone();
        }

        // Replaces slot i by this renderer's own copy "<name> (Instance)" unless it already is one.
        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !instances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                instances.Add(m);
                m_Materials[i] = m;
            }
            return m;
        }
    }
}
