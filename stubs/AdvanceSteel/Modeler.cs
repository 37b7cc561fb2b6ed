// Stand-in for Autodesk.AdvanceSteel.Modeler.ModelerBody (an Advance Steel element's solid body):
// vertices and faces given by vertex indices (outer contour, inner contours), with real extrusion.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modeler
{
    public class ModelerBody
    {
        public class FaceInfo
        {
            public int[] OuterContour { get; set; }
            public int[][] InnerContours { get; set; }
        }

        public ModelerBody(Point3d[] vertices, FaceInfo[] faces)
        {
            Vertices = vertices;
            Faces = faces;
        }

        public Point3d[] Vertices { get; }
        public FaceInfo[] Faces { get; }

        /// <summary>
        /// The prism swept by a planar outline (counter-clockwise seen from the tip of direction)
        /// along direction, with through holes (each a closed polygon inside the outline, turning the same
        /// way; stored reversed, so faces point out of the material). Vertices: outline base, outline
        /// top, then each hole's base and top. Faces: base (hole rings as inner
        /// contours), top, then one quad per outline edge and per hole edge.
        /// </summary>
        public static ModelerBody Extrude(Point3d[] outline, Vector3d direction, params Point3d[][] holes)
        {
            var verts = new List<Point3d>();
            var faces = new List<FaceInfo>();
            var rings = new List<int[]>();
            foreach (Point3d[] ring in new[] { outline }.Concat(holes.Select(h => h.Reverse().ToArray())))
            {
                int b = verts.Count, n = ring.Length;
                verts.AddRange(ring);
                verts.AddRange(ring.Select(p => p + direction));
                rings.Add(Enumerable.Range(b, n).ToArray());
                for (int i = 0; i < n; i++)
                    faces.Add(new FaceInfo { OuterContour = new[] { b + i, b + (i + 1) % n, b + n + (i + 1) % n, b + n + i } });
            }
            int[] Top(int[] r) => r.Select(i => i + r.Length).ToArray();
            faces.Insert(0, new FaceInfo { OuterContour = Top(rings[0]), InnerContours = rings.Skip(1).Select(Top).ToArray() });
            faces.Insert(0, new FaceInfo { OuterContour = rings[0].Reverse().ToArray(), InnerContours = rings.Skip(1).Select(r => r.Reverse().ToArray()).ToArray() });
            return new ModelerBody(verts.ToArray(), faces.ToArray());
        }

        /// <summary>A polygon of n points on the circle of radius r about center in the xDir/yDir plane.</summary>
        public static Point3d[] Circle(Point3d center, Vector3d xDir, Vector3d yDir, double r, int n)
        {
            Vector3d u = xDir.GetNormal(), v = yDir.GetNormal();
            return Enumerable.Range(0, n).Select(i => center + u * (r * Math.Cos(2 * Math.PI * i / n)) + v * (r * Math.Sin(2 * Math.PI * i / n))).ToArray();
        }
    }
}
