// Stand-in for UnityEngine's Physics, Collider, BoxCollider and RaycastHit (Unity engine): raycasts
// against the box colliders of active objects whose layer is in the mask. No simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>The nearest box hit in front of the ray within maxDistance; a ray starting inside a box does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            Collider.all.RemoveAll(c => c == null);
            foreach (Collider c in Collider.all)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.Raycast(ray, out RaycastHit hit, found ? hitInfo.distance : maxDistance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        // Every collider ever made; destroyed ones are dropped when Physics looks.
        internal static readonly List<Collider> all = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        // Triggers are hit too, as by Unity's default (Physics.queriesHitTriggers).
        public bool isTrigger;

        protected Collider()
        {
            all.Add(this);
        }

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        internal abstract bool Raycast(Ray ray, out RaycastHit hit, float maxDistance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // Slab test in the collider's local space; the ray's parameter stays the world distance.
        internal override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Vector3 direction = ray.direction.normalized;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > enter)
                {
                    enter = Mathf.Min(t1, t2);
                    // Entering through the min face when moving up the axis, else the max face.
                    normal = Vector3.zero;
                    normal[i] = d[i] > 0 ? -1 : 1;
                }
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (enter > exit || enter < 0 || enter > maxDistance)
            {
                return false;
            }
            hit.point = ray.origin + direction * enter;
            hit.normal = (transform.rotation * normal).normalized;
            hit.distance = enter;
            hit.collider = this;
            return true;
        }
    }
}
