using System.Collections.Generic;
using UnityEngine;
using Vodeo;

/// <summary>
/// HOW TO USE EXAMPLE:
/// public class Example : VoMonoBehaviour {
/// public BezierCurve bezierCurve;
/// 
/// void Start(){
/// for (int i = 0; i < 5; i++)
/// {
/// transform.position = bezierCurve.GetPoint(i * 0.2f);
/// }
/// } } 
/// </summary>

public class BezierCurve : MonoBehaviour
{
    public List<Vector3> points;

    public float GetLength()
    {
        // A curve with no points has length 0.
        if (points.Count == 0)
            return 0;

        return VoHelp3D.GetBezierLength(points.ToArray());
    }

    /// <summary>
    /// Points are local to this transform. Pass global to get a world position.
    /// </summary>
    public Vector3 GetPoint(float p, bool global = false)
    {
        // The path is rebuilt from 20 samples on every call, so cache results when sampling often.
        Vector3 result = VoHelp3D.LerpPath(VoHelp3D.GetBezierPath(points, 20), p);
        if (global)
            result = transform.TransformPoint(result);
        return result;
    }

    private void OnDrawGizmos()
    {
        List<Vector3> transformPoints = new List<Vector3>();
        foreach (Vector3 p in points)
        {
            // Gizmos draw in world space, so the points are converted from local first.
            transformPoints.Add(transform.TransformPoint(p));
        }
        VoHelp3D.DrawBezierGizmos(transformPoints, false, 20);
    }
}
