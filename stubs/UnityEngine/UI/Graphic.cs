// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, Text, VertexHelper and UIVertex (Unity UI
// package): a graphic marked dirty rebuilds its mesh through OnPopulateMesh at the end of the frame; the mesh
// is kept (its vertex count) and nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Only position and colour are kept here; Unity's UIVertex also carries a normal, a tangent
    /// and UV channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            color = new Color32(255, 255, 255, 255)
        };
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;

        public void Clear()
        {
            verts.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();
        static bool hooked;

        [SerializeField] Color m_Color = Color.white;
        public bool raycastTarget = true;

        // The mesh of the last rebuild.
        public int meshVertexCount { get; private set; }

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        protected override void OnEnable()
        {
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
            if (!hooked)
            {
                hooked = true;
                Engine.frameEnded += RebuildDirty;
            }
            dirty.Add(this);
        }

        // Runs where Unity's canvas update would: after the frame's scripts.
        static void RebuildDirty()
        {
            var list = new List<Graphic>(dirty);
            dirty.Clear();
            foreach (var g in list)
            {
                // Destroyed or inactive graphics wait (Unity rebuilds them when they are enabled again).
                if (g != null && g.IsActive())
                {
                    g.Rebuild();
                }
            }
        }

        public void Rebuild()
        {
            var vh = new VertexHelper();
            try
            {
                OnPopulateMesh(vh);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
            meshVertexCount = vh.currentVertCount;
        }

        // The default mesh: one quad over the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rt = rectTransform;
            if (rt == null)
            {
                return;
            }
            Rect r = rt.rect;
            UIVertex v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(r.xMin, r.yMin); vh.AddVert(v);
            v.position = new Vector3(r.xMin, r.yMax); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMax); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMin); vh.AddVert(v);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Image does not override OnPopulateMesh, so it keeps the default single quad and its sprite
    /// and fillAmount change no vertices; Unity's Image builds its mesh from the sprite and the
    /// fill settings.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                SetVerticesDirty();
            }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Text also keeps the default single quad whatever its string, whereas Unity's Text builds a
    /// quad for each visible character.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }
    }
}
