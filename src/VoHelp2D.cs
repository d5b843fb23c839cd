/*
 * 2D geometry helpers. ShapeToMesh turns a simple outline (convex or concave, either winding) into
 * the arrays of a flat mesh in the XY plane by ear clipping. The triangles wind clockwise as seen
 * from the usual 2D camera on the -Z side, the normals all point back at that camera, and the UVs
 * map the outline's bounds onto 0..1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    public static class VoHelp2D
    {
        /// <summary>
        /// Returns false, with empty arrays, for fewer than three points or an outline with no
        /// area. Each outline point becomes one vertex at z = 0, in the outline's order.
        /// </summary>
        public static bool ShapeToMesh(List<Vector2> outline, out Vector3[] positions, out Vector3[] normals, out int[] triangles, out Vector2[] uv)
        {
            positions = new Vector3[0];
            normals = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];

            int n = outline == null ? 0 : outline.Count;
            if (n < 3)
                return false;

            float minX = outline[0].x, maxX = outline[0].x, minY = outline[0].y, maxY = outline[0].y;
            float area = 0f;
            for (int i = 0; i < n; i++)
            {
                Vector2 p = outline[i];
                Vector2 q = outline[(i + 1) % n];
                area += p.x * q.y - q.x * p.y;
                minX = Mathf.Min(minX, p.x);
                maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y);
                maxY = Mathf.Max(maxY, p.y);
            }
            area *= 0.5f;

            float width = maxX - minX;
            float height = maxY - minY;
            if (Mathf.Abs(area) <= 1e-6f * (width * width + height * height))
                return false;

            // The remaining polygon, always walked counter-clockwise so an ear tip is a left turn.
            var remaining = new List<int>(n);
            for (int i = 0; i < n; i++)
                remaining.Add(area > 0f ? i : n - 1 - i);

            var tris = new List<int>((n - 2) * 3);
            while (remaining.Count > 3)
            {
                int count = remaining.Count;
                int ear = 0; // Fallback for outlines where rounding leaves no clean ear.
                for (int i = 0; i < count; i++)
                {
                    if (IsEar(outline, remaining, i))
                    {
                        ear = i;
                        break;
                    }
                }

                // Emitted as previous, next, tip: the counter-clockwise ear reversed to clockwise.
                tris.Add(remaining[(ear + count - 1) % count]);
                tris.Add(remaining[(ear + 1) % count]);
                tris.Add(remaining[ear]);
                remaining.RemoveAt(ear);
            }
            tris.Add(remaining[0]);
            tris.Add(remaining[2]);
            tris.Add(remaining[1]);

            positions = new Vector3[n];
            normals = new Vector3[n];
            uv = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                Vector2 p = outline[i];
                positions[i] = new Vector3(p.x, p.y, 0f);
                normals[i] = Vector3.back;
                uv[i] = new Vector2((p.x - minX) / width, (p.y - minY) / height);
            }
            triangles = tris.ToArray();
            return true;
        }

        // The vertex at index i of the counter-clockwise polygon is an ear when it turns left and
        // no other vertex lies inside or on the triangle it forms with its two neighbours.
        static bool IsEar(List<Vector2> outline, List<int> polygon, int i)
        {
            int count = polygon.Count;
            int ia = polygon[(i + count - 1) % count];
            int ib = polygon[i];
            int ic = polygon[(i + 1) % count];
            Vector2 a = outline[ia];
            Vector2 b = outline[ib];
            Vector2 c = outline[ic];

            if (Cross(a, b, c) <= 0f)
                return false;

            foreach (int j in polygon)
            {
                if (j == ia || j == ib || j == ic)
                    continue;

                Vector2 p = outline[j];
                if (Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
                    return false;
            }
            return true;
        }

        // Positive when o, p, q turn counter-clockwise.
        static float Cross(Vector2 o, Vector2 p, Vector2 q)
        {
            return (p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x);
        }
    }
}
