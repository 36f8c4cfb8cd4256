/*
 * Draws UI polylines as a filled mesh: each path with at least two points is expanded into an
 * outline polygon of its width, triangulated and added to the vertex buffer in the graphic's
 * color. The editing methods mark the vertices dirty so that Unity rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ClipperLib;
using Vodeo;

public class UILinesRenderer : Graphic
{
    [System.Serializable]
    public class PathWrapper
    {
        public List<Vector2> path;
        /// <summary>
        /// A value above zero replaces lineWidth for this path; zero or less keeps the shared
        /// width.
        /// </summary>
        public float overrideWidth;

        public PathWrapper()
        {
            path = new List<Vector2>();
        }

        public PathWrapper(List<Vector2> path)
        {
            this.path = path;
        }
    }

    public float lineWidth = 10.0f;
    public List<PathWrapper> paths;
    public JoinType joinType;
    public EndType endType;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        
        int vertOffset = 0;

        foreach(PathWrapper p in paths)
        {
            if(p.path.Count >= 2)
            {
                float width = lineWidth;
                if(p.overrideWidth > 0)
                {
                    width = p.overrideWidth;
                }
                // The width is floored at 0.5, so a zero or negative width still yields an
                // outline.
                List<Vector2> outline = VoHelp2D.ExpandShape(p.path, Mathf.Max(width, 0.5f), 90, joinType, endType);
                // Triangle indices for each outline start at 0, so the running vertex count shifts
                // them past vertices already added.
                vertOffset += DrawOutline(vh, outline, vertOffset);
            }
        }
    }

    int DrawOutline(VertexHelper vh, List<Vector2> outline, int vertOffset = 0)
    {
        // A null outline adds no vertices and returns 0, so the offset stays unchanged.
        if (outline == null)
            return 0;

        Vector3[] vertices;
        int[] triangles;
        VoHelp2D.ShapeToMesh(outline, out vertices, out triangles);

        UIVertex uiVert = UIVertex.simpleVert;
        uiVert.color = color;
        foreach (Vector3 vert in vertices)
        {
            uiVert.position = vert;
            vh.AddVert(uiVert);
        }

        for (int i = 0; i < triangles.Length; i += 3)
        {
            vh.AddTriangle(vertOffset + triangles[i], vertOffset + triangles[i + 1], vertOffset + triangles[i + 2]);
        }

        return vertices.Length;
    }

    public void ClearPaths()
    {
        paths = new List<PathWrapper>();
        SetVerticesDirty();
    }

    public int AddPath(List<Vector2> path)
    {
        // The returned index stays valid for SetPath, SetPathWidth and RemovePath until an earlier
        // path is removed, which shifts later indices down.
        int index = paths.Count;
        paths.Add(new PathWrapper(path));
        SetVerticesDirty();
        return index;
    }

    public void SetPath(int index, List<Vector2> path)
    {
        paths[index].path = path;
        SetVerticesDirty();
    }

    public void SetPathWidth(int index, float width)
    {
        paths[index].overrideWidth = width;
        SetVerticesDirty();
    }

    public void RemovePath(int index)
    {
        paths.RemoveAt(index);
        SetVerticesDirty();
    }
}
