// Stand-in for the AutoCAD boundary-representation side (namespace Autodesk.AutoCAD.Brep, which a
// plug-in imports): a solid's boundary as faces on planes, cylinders, spheres, cones, tori or other
// surfaces, kept as data that the host, the drawing file and tests fill, with each face's area and its
// move by a matrix.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Brep
{
    public enum SurfaceKind { Plane, Cylinder, Sphere, Cone, Torus, Other }

    /// <summary>One face. Plane: Loops[0] is the outer boundary, the others are holes. Cylinder and cone: the
    /// side between Lower and Upper along Axis from Origin, Radius at Origin, HalfAngle for the cone.
    /// Sphere: Origin, Radius. Torus: Origin, Axis, Radius (major), MinorRadius, swept from StartAngle to
    /// EndAngle about Axis from RefAxis. Other: Mesh polygons. IsVoid marks a face of a hole or cavity.</summary>
    public class Face
    {
        public Face(SurfaceKind kind) { Kind = kind; }
        public SurfaceKind Kind { get; set; }
        public List<List<Point3d>> Loops { get; private set; } = new List<List<Point3d>>();
        public Point3d Origin { get; set; }
        public Vector3d Axis { get; set; } = Vector3d.ZAxis;
        public Vector3d RefAxis { get; set; } = Vector3d.XAxis;
        public double Radius { get; set; }
        public double MinorRadius { get; set; }
        public double HalfAngle { get; set; }
        public double Lower { get; set; }
        public double Upper { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public bool IsVoid { get; set; }
        public List<Point3d[]> Mesh { get; private set; } = new List<Point3d[]>();

        public static Face Planar(params Point3d[] outer) { var f = new Face(SurfaceKind.Plane); f.Loops.Add(outer.ToList()); return f; }
        /// <summary>A flat circular face approximated by a 32-gon.</summary>
        public static Face Disc(Point3d centre, Vector3d normal, double radius)
        {
            var arc = new CircularArc3d(centre, normal, radius);
            return Planar(Enumerable.Range(0, 32).Select(i => arc.EvaluatePoint(i * Math.PI / 16)).ToArray());
        }
        /// <summary>The cone's apex, where its radius reaches zero.</summary>
        public Point3d Apex => Origin + Axis.GetNormal() * (Radius / Math.Tan(HalfAngle));

        /// <summary>Newell's vector of a closed polygon: its direction is the normal, its length twice the area.</summary>
        static Vector3d Newell(IList<Point3d> p)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < p.Count; i++)
            {
                Point3d a = p[i], b = p[(i + 1) % p.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new Vector3d(x, y, z);
        }
        public double GetArea()
        {
            double sweep = Math.Abs(EndAngle - StartAngle), h = Upper - Lower;
            switch (Kind)
            {
                case SurfaceKind.Plane: return Loops.Count == 0 ? 0 : Newell(Loops[0]).Length / 2 - Loops.Skip(1).Sum(l => Newell(l).Length / 2);
                case SurfaceKind.Cylinder: return sweep * Radius * Math.Abs(h);
                case SurfaceKind.Sphere: return 4 * Math.PI * Radius * Radius;
                case SurfaceKind.Cone:
                    double r1 = Radius - Lower * Math.Tan(HalfAngle), r2 = Radius - Upper * Math.Tan(HalfAngle);
                    return sweep / 2 * (r1 + r2) * Math.Abs(h) / Math.Cos(HalfAngle);
                case SurfaceKind.Torus: return sweep * 2 * Math.PI * Radius * MinorRadius;
                default: return Mesh.Sum(m => Newell(m).Length / 2);
            }
        }
        public void TransformBy(Matrix3d m)
        {
            double k = m.GetScale();
            Loops = Loops.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList();
            Mesh = Mesh.Select(l => l.Select(p => p.TransformBy(m)).ToArray()).ToList();
            Origin = Origin.TransformBy(m); Axis = Axis.TransformBy(m).GetNormal(); RefAxis = RefAxis.TransformBy(m).GetNormal();
            Radius *= k; MinorRadius *= k; Lower *= k; Upper *= k;
        }
        public Face Clone()
        {
            var f = (Face)MemberwiseClone();
            f.Loops = Loops.Select(l => l.ToList()).ToList();
            f.Mesh = Mesh.Select(l => (Point3d[])l.Clone()).ToList();
            return f;
        }
    }
}
