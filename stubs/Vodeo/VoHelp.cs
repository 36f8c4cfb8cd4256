// Stand-in for the maker's Vodeo helpers (VoHelp, VoHelp2D, VoHelp3D, AsyncUtils, VoLog): number formatting,
// layers, random picks and shuffles, easing, Bezier curves sampled by arc length, line outlines offset by the
// NuGet Clipper2 and triangulated, and frame-polled waits for async code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Clipper2Lib;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Vodeo
{
    public static class VoHelp
    {
        // 12500 -> "12,500"
        public static string AddCommas(int value) => value.ToString("N0", CultureInfo.InvariantCulture);

        public static float Round(float value, int decimals) => (float)Math.Round(value, decimals);

        // 5.PrependZeroes(2) -> "05"
        public static string PrependZeroes(this int value, int digits) => value.ToString("D" + digits, CultureInfo.InvariantCulture);

        // Sets the layer on the object and everything below it, leaving objects on ignoreLayer (-1: none) as they are.
        public static void SetLayerRecursive(this GameObject go, int layer, int ignoreLayer = -1)
        {
            if (go.layer != ignoreLayer)
            {
                go.layer = layer;
            }
            foreach (Transform child in go.transform)
            {
                SetLayerRecursive(child.gameObject, layer, ignoreLayer);
            }
        }

        // A random element; default for an empty list.
        public static T PickRandom<T>(this IList<T> list) => list.Count == 0 ? default : list[Random.Range(0, list.Count)];

        // Eases 0..1 in smoothly and arrives hard (quadratic ease-in).
        public static float SmoothInHard(this float t)
        {
            t = Mathf.Clamp01(t);
            return t * t;
        }

        // A shuffled copy of the array (null stays null).
        public static T[] ShuffleList<T>(T[] array)
        {
            if (array == null)
            {
                return null;
            }
            var copy = (T[])array.Clone();
            ShuffleInPlace(copy);
            return copy;
        }

        internal static void ShuffleInPlace<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        public static bool IsClose(Vector3 a, Vector3 b, float epsilon = 0.01f) => (a - b).sqrMagnitude <= epsilon * epsilon;
    }

    public static class VoHelp2D
    {
        // The outline of the polyline thickened to width, offset by Clipper2 on integer points scaled by scale;
        // null when nothing is left.
        public static List<Vector2> ExpandShape(List<Vector2> path, float width, int scale, ClipperLib.JoinType joinType, ClipperLib.EndType endType)
        {
            var input = new Path64(path.Count);
            foreach (var p in path)
            {
                input.Add(new Point64(p.x * scale, p.y * scale));
            }
            Paths64 result = Clipper.InflatePaths(new Paths64 { input }, width * 0.5 * scale, ClipperLib.Clipper2Bridge.ToClipper2(joinType), ClipperLib.Clipper2Bridge.ToClipper2(endType));
            Path64 best = null;
            foreach (var r in result)
            {
                if (best == null || Math.Abs(Clipper.Area(r)) > Math.Abs(Clipper.Area(best)))
                {
                    best = r;
                }
            }
            if (best == null || best.Count < 3)
            {
                return null;
            }
            var outline = new List<Vector2>(best.Count);
            foreach (var p in best)
            {
                outline.Add(new Vector2((float)p.X / scale, (float)p.Y / scale));
            }
            return outline;
        }

        // Triangulates the polygon (Clipper2); vertices are its points (z = 0), triangles index them.
        public static void ShapeToMesh(List<Vector2> outline, out Vector3[] vertices, out int[] triangles)
        {
            var poly = new PathD(outline.Count);
            foreach (var p in outline)
            {
                poly.Add(new PointD(p.x, p.y));
            }
            Clipper.Triangulate(new PathsD { poly }, 4, out PathsD tris);
            var verts = new List<Vector3>();
            var index = new Dictionary<Vector2, int>();
            var tri = new List<int>();
            foreach (var t in tris ?? new PathsD())
            {
                if (t.Count != 3)
                {
                    continue;
                }
                foreach (var p in t)
                {
                    var v = new Vector2((float)p.x, (float)p.y);
                    if (!index.TryGetValue(v, out int i))
                    {
                        i = verts.Count;
                        index[v] = i;
                        verts.Add(v);
                    }
                    tri.Add(i);
                }
            }
            vertices = verts.ToArray();
            triangles = tri.ToArray();
        }
    }

    public static class VoHelp3D
    {
        // The point at t on the Bezier curve of these control points (de Casteljau).
        static Vector3 GetBezierPoint(IList<Vector3> controlPoints, float t)
        {
            var p = new Vector3[controlPoints.Count];
            controlPoints.CopyTo(p, 0);
            for (int n = p.Length - 1; n > 0; n--)
            {
                for (int i = 0; i < n; i++)
                {
                    p[i] = Vector3.Lerp(p[i], p[i + 1], t);
                }
            }
            return p[0];
        }

        // The curve as samples + 1 points from start to end.
        public static List<Vector3> GetBezierPath(IList<Vector3> controlPoints, int samples)
        {
            var path = new List<Vector3>(samples + 1);
            for (int i = 0; i <= samples; i++)
            {
                path.Add(GetBezierPoint(controlPoints, (float)i / samples));
            }
            return path;
        }

        public static float GetBezierLength(Vector3[] controlPoints, int samples = 50)
        {
            return GetPathLength(GetBezierPath(controlPoints, samples));
        }

        static float GetPathLength(IList<Vector3> path)
        {
            float length = 0f;
            for (int i = 1; i < path.Count; i++)
            {
                length += (path[i] - path[i - 1]).magnitude;
            }
            return length;
        }

        // The point a fraction t (0..1) of the way along the polyline, by arc length.
        public static Vector3 LerpPath(IList<Vector3> path, float t)
        {
            if (path.Count == 1)
            {
                return path[0];
            }
            float left = Mathf.Clamp01(t) * GetPathLength(path);
            for (int i = 1; i < path.Count; i++)
            {
                float seg = (path[i] - path[i - 1]).magnitude;
                if (left <= seg && seg > 0f)
                {
                    return Vector3.Lerp(path[i - 1], path[i], left / seg);
                }
                left -= seg;
            }
            return path[path.Count - 1];
        }

        public static void DrawBezierGizmos(List<Vector3> controlPoints, bool drawControlPoints, int samples)
        {
            if (controlPoints.Count == 0)
            {
                return;
            }
            var path = GetBezierPath(controlPoints, samples);
            for (int i = 1; i < path.Count; i++)
            {
                Gizmos.DrawLine(path[i - 1], path[i]);
            }
            if (drawControlPoints)
            {
                for (int i = 1; i < controlPoints.Count; i++)
                {
                    Gizmos.DrawLine(controlPoints[i - 1], controlPoints[i]);
                }
            }
        }
    }

    public static class AsyncUtils
    {
        static readonly List<(Func<bool> until, TaskCompletionSource<bool> done)> waits = new List<(Func<bool>, TaskCompletionSource<bool>)>();
        static bool hooked;

        // Completes once until() is true, checked now and then at the end of every frame.
        public static Task WaitUntil(Func<bool> until)
        {
            if (until())
            {
                return Task.CompletedTask;
            }
            if (!hooked)
            {
                hooked = true;
                Engine.frameEnded += Poll;
            }
            var done = new TaskCompletionSource<bool>();
            waits.Add((until, done));
            return done.Task;
        }

        static void Poll()
        {
            foreach (var w in waits.ToArray())
            {
                try
                {
                    if (!w.until())
                    {
                        continue;
                    }
                    w.done.TrySetResult(true);
                }
                catch (Exception e)
                {
                    w.done.TrySetException(e);
                }
                waits.Remove(w);
            }
        }

        // Logs the exception.
        public static void HandleException(this Exception e)
        {
            VoLog.VoLogger.LogException(e);
        }
    }
}

namespace Vodeo.VoLog
{
    public static class VoLogger
    {
        public static void Log(string message) => Debug.Log(message);

        public static void LogException(Exception e) => Debug.LogException(e);
    }
}
