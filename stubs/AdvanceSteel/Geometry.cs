// Stand-in for Autodesk.AdvanceSteel.Geometry (the Advance Steel API's own points, vectors and
// curves, lower-case x/y/z): the members IFCout_AS calls, with real vector arithmetic.
using System.Linq;

namespace Autodesk.AdvanceSteel.Geometry
{
    /// <summary>The coordinates Point3d and Vector3d share.</summary>
    public abstract class Xyz
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        protected Xyz(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    public class Point3d : Xyz
    {
        public Point3d() : base(0, 0, 0) { }
        public Point3d(double x, double y, double z) : base(x, y, z) { }

        public double DistanceTo(Point3d p)
        {
            return (this - p).GetLength();
        }

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.x + v.x, p.y + v.y, p.z + v.z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.x - v.x, p.y - v.y, p.z - v.z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public class Vector3d : Xyz
    {
        public Vector3d() : base(0, 0, 0) { }
        public Vector3d(double x, double y, double z) : base(x, y, z) { }

        // New instances each time: the coordinates are settable.
        public static Vector3d kXAxis => new Vector3d(1, 0, 0);
        public static Vector3d kYAxis => new Vector3d(0, 1, 0);
        public static Vector3d kZAxis => new Vector3d(0, 0, 1);

        // The maths is the AutoCAD stand-in's.
        Autodesk.AutoCAD.Geometry.Vector3d Acad => new Autodesk.AutoCAD.Geometry.Vector3d(x, y, z);
        static Vector3d Of(Autodesk.AutoCAD.Geometry.Vector3d v) => new Vector3d(v.X, v.Y, v.Z);

        public double GetLength() => Acad.Length;

        /// <summary>Unit vector; a zero vector stays zero (no exception).</summary>
        public Vector3d GetNormal() => Of(Acad.GetNormal());

        public Vector3d CrossProduct(Vector3d v) => Of(Acad.CrossProduct(v.Acad));

        public bool IsParallelTo(Vector3d v) => Acad.IsParallelTo(v.Acad);

        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.x * d, v.y * d, v.z * d);
        public static Vector3d operator *(double d, Vector3d v) => v * d;
    }

    public abstract class Curve3d
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }
    }

    public class LineSeg3d : Curve3d
    {
        readonly Point3d _start, _end;

        public LineSeg3d(Point3d start, Point3d end)
        {
            _start = start; _end = end;
        }

        public override Point3d StartPoint => _start;
        public override Point3d EndPoint => _end;
    }

    /// <summary>Open polyline through its vertices (a weld fillet's context polygon).</summary>
    public class Polyline3d : Curve3d
    {
        public Polyline3d(params Point3d[] vertices)
        {
            Vertices = vertices;
        }

        public Point3d[] Vertices { get; }
        public override Point3d StartPoint => Vertices[0];
        public override Point3d EndPoint => Vertices[Vertices.Length - 1];
    }

    internal static class Pattern
    {
        /// <summary>
        /// nx by ny points spaced dx along xDir and dy along yDir, centred on center, row by row.
        /// </summary>
        internal static Point3d[] Rectangular(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy)
        {
            Vector3d u = xDir.GetNormal(), v = yDir.GetNormal();
            return Enumerable.Range(0, nx * ny).Select(k => center + u * ((k % nx - (nx - 1) / 2.0) * dx) + v * ((k / nx - (ny - 1) / 2.0) * dy)).ToArray();
        }
    }
}
