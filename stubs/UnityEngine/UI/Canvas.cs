// Stand-in for UnityEngine's Canvas and CanvasGroup and UnityEngine.UI's ScrollRect, LayoutGroup and
// GridLayoutGroup (Unity UI): a canvas draws nothing; canvas groups fade and gate interaction for their
// children; a grid layout places its active children in cells.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        delegate bool Check(CanvasGroup group);

        // Walks the enabled groups from go upwards, stopping after an object whose group ignores its
        // parents; false as soon as one fails the check.
        static bool AllGroups(GameObject go, Check check)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                    {
                        continue;
                    }
                    if (!check(g))
                    {
                        return false;
                    }
                    stop |= g.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        // Whether the canvas groups over go let its selectables be interacted with.
        public static bool GroupsAllowInteraction(GameObject go)
        {
            return AllGroups(go, g => g.interactable);
        }

        // Whether the canvas groups over go let the pointer reach it.
        public static bool GroupsReceiveRaycasts(GameObject go)
        {
            return AllGroups(go, g => g.blocksRaycasts);
        }

        // The product of the alphas over go (0 means it can't be seen).
        public static float GroupsAlpha(GameObject go)
        {
            float a = 1f;
            AllGroups(go, g => { a *= g.alpha; return true; });
            return a;
        }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        public RectTransform rectTransform => GetComponent<RectTransform>();

        // Unity lays out at the canvas update after the scripts; here after the frame's LateUpdate of this
        // component.
        protected virtual void LateUpdate()
        {
            SetLayout();
        }

        protected abstract void SetLayout();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;

        // Active children fill rows from the top left; each gets the cell size and a top-left anchor.
        protected override void SetLayout()
        {
            var rt = rectTransform;
            if (rt == null)
            {
                return;
            }
            float width = rt.rect.width - padding.left - padding.right;
            int columns = Mathf.Max(1, Mathf.FloorToInt((width + spacing.x) / (cellSize.x + spacing.x)));
            int i = 0;
            for (int c = 0; c < rt.childCount; c++)
            {
                var child = rt.GetChild(c) as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                int col = i % columns;
                int row = i / columns;
                i++;
                child.anchorMin = new Vector2(0, 1);
                child.anchorMax = new Vector2(0, 1);
                child.sizeDelta = cellSize;
                child.anchoredPosition = new Vector2(
                    padding.left + col * (cellSize.x + spacing.x) + cellSize.x * child.pivot.x,
                    -(padding.top + row * (cellSize.y + spacing.y) + cellSize.y * (1 - child.pivot.y)));
            }
        }
    }
}
