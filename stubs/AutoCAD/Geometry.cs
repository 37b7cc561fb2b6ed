// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Geometry: points, vectors, matrices,
// planes and the 3D curves the plug-ins and EllaVioDBX use, with the real arithmetic.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    /// <summary>What Point3d and Vector3d share: the hash and the text of their coordinates.</summary>
    static class Xyz
    {
        internal static int Hash(double x, double y, double z) => x.GetHashCode() ^ (y.GetHashCode() * 31) ^ (z.GetHashCode() * 17);
        internal static string Text(double x, double y, double z) => "(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture) + ")";
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (this - p).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public bool IsEqualTo(Point3d p) => DistanceTo(p) <= 1e-10;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => Xyz.Hash(X, Y, Z);
        public override string ToString() => Xyz.Text(X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetAngleTo(Vector3d v) { var d = Length * v.Length; return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d))); }
        /// <summary>Angle from this vector to v, measured counter-clockwise about reference (0..2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference) { var a = GetAngleTo(v); return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - a : a; }
        /// <summary>Same or opposite direction; false when either vector is zero.</summary>
        public bool IsParallelTo(Vector3d v) => Length > 0 && v.Length > 0 && GetNormal().CrossProduct(v.GetNormal()).Length <= 1e-9;
        /// <summary>The AutoCAD arbitrary-axis rule: the X direction of the plane whose normal this is.</summary>
        public Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            var x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis.CrossProduct(n) : ZAxis.CrossProduct(n);
            return x.GetNormal();
        }
        public Vector3d RotateBy(double angle, Vector3d axis) => Matrix3d.Rotation(angle, axis, Point3d.Origin).Apply(this);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator *(double d, Vector3d v) => v * d;
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => Xyz.Hash(X, Y, Z);
        public override string ToString() => Xyz.Text(X, Y, Z);
    }

    public struct Scale3d
    {
        public Scale3d(double s) : this(s, s, s) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>A 4x4 affine matrix acting on column vectors.</summary>
    public struct Matrix3d
    {
        readonly double[] _m;
        public Matrix3d(double[] data) { _m = (double[])data.Clone(); }
        /// <summary>
        /// In this stub a default Matrix3d, whose array is null, acts as the identity. In AutoCAD a
        /// default Matrix3d has all sixteen entries zero.
        /// </summary>
        double[] M => _m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public double this[int row, int col] => M[row * 4 + col];
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public Vector3d Translation => new Vector3d(M[3], M[7], M[11]);
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Rotation(double a, Vector3d axis, Point3d c)
        {
            var n = axis.GetNormal(); double x = n.X, y = n.Y, z = n.Z, co = Math.Cos(a), s = Math.Sin(a), t = 1 - co;
            var r = new Matrix3d(new double[] { t * x * x + co, t * x * y - s * z, t * x * z + s * y, 0, t * x * y + s * z, t * y * y + co, t * y * z - s * x, 0, t * x * z - s * y, t * y * z + s * x, t * z * z + co, 0, 0, 0, 0, 1 });
            return Displacement(c.GetAsVector()) * r * Displacement(-c.GetAsVector());
        }
        public static Matrix3d PlaneToWorld(Vector3d normal) { var z = normal.GetNormal(); var x = z.GetPerpendicularVector(); return FromAxes(Point3d.Origin, x, z.CrossProduct(x), z); }
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) => new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }
        public double Determinant => M[0] * (M[5] * M[10] - M[6] * M[9]) - M[1] * (M[4] * M[10] - M[6] * M[8]) + M[2] * (M[4] * M[9] - M[5] * M[8]);
        /// <summary>The uniform scale of the matrix (cube root of the 3x3 determinant's size).</summary>
        public double GetScale() => Math.Pow(Math.Abs(Determinant), 1.0 / 3);
        public Matrix3d Inverse()
        {
            double d = Determinant; var m = M;
            var r = new double[] {
                (m[5] * m[10] - m[6] * m[9]) / d, (m[2] * m[9] - m[1] * m[10]) / d, (m[1] * m[6] - m[2] * m[5]) / d, 0,
                (m[6] * m[8] - m[4] * m[10]) / d, (m[0] * m[10] - m[2] * m[8]) / d, (m[2] * m[4] - m[0] * m[6]) / d, 0,
                (m[4] * m[9] - m[5] * m[8]) / d, (m[1] * m[8] - m[0] * m[9]) / d, (m[0] * m[5] - m[1] * m[4]) / d, 0, 0, 0, 0, 1 };
            var t = new Matrix3d(r).Apply(new Vector3d(m[3], m[7], m[11]));
            r[3] = -t.X; r[7] = -t.Y; r[11] = -t.Z;
            return new Matrix3d(r);
        }
        internal Point3d Apply(Point3d p) { var m = M; return new Point3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3], m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7], m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]); }
        internal Vector3d Apply(Vector3d p) { var m = M; return new Vector3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z, m[4] * p.X + m[5] * p.Y + m[6] * p.Z, m[8] * p.X + m[9] * p.Y + m[10] * p.Z); }
    }

    public class Plane
    {
        /// <summary>
        /// This stub keeps only the normal. The AutoCAD Plane also holds a point on the plane.
        /// </summary>
        public Plane(Point3d p1, Point3d p2, Point3d p3) { Normal = (p2 - p1).CrossProduct(p3 - p1).GetNormal(); }
        public Vector3d Normal { get; }
    }

    public class PointOnCurve3d
    {
        public PointOnCurve3d(Curve3d curve, double parameter) { Curve = curve; Parameter = parameter; Point = curve.EvaluatePoint(parameter); }
        public Curve3d Curve { get; }
        public double Parameter { get; }
        public Point3d Point { get; }
    }

    public abstract class Curve3d
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }
        public abstract double StartParameter { get; }
        public abstract double EndParameter { get; }
        public abstract Point3d EvaluatePoint(double parameter);
        /// <summary>numSample points spaced evenly in parameter from start to end.</summary>
        public PointOnCurve3d[] GetSamplePoints(int numSample)
        {
            var r = new PointOnCurve3d[Math.Max(numSample, 2)];
            for (int i = 0; i < r.Length; i++)
                r[i] = new PointOnCurve3d(this, StartParameter + (EndParameter - StartParameter) * i / (r.Length - 1));
            return r;
        }
    }

    /// <summary>A circle or arc: angles are measured about Normal from ReferenceVector.</summary>
    public class CircularArc3d : Curve3d
    {
        public CircularArc3d() : this(Point3d.Origin, Vector3d.ZAxis, 1) { }
        public CircularArc3d(Point3d center, Vector3d normal, double radius) : this(center, normal, normal.GetPerpendicularVector(), radius, 0, 2 * Math.PI) { }
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d refVec, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
            ReferenceVector = (refVec - Normal * refVec.DotProduct(Normal)).GetNormal();
        }
        /// <summary>The arc from p1 through p2 to p3.</summary>
        public CircularArc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            Vector3d a = p1 - p3, b = p2 - p3, n = a.CrossProduct(b);
            if (n.Length < 1e-12)
                throw new Runtime.AcadException(Runtime.ErrorStatus.InvalidInput, "The three points lie on one line.");
            var c = ((b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(n)) / (2 * n.DotProduct(n));
            Center = p3 + c; Normal = (p2 - p1).CrossProduct(p3 - p2).GetNormal(); Radius = c.Length;
            ReferenceVector = (p1 - Center).GetNormal(); StartAngle = 0;
            EndAngle = ReferenceVector.GetAngleTo(p3 - Center, Normal);
        }
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public override double StartParameter => StartAngle;
        public override double EndParameter => EndAngle;
        public override Point3d EvaluatePoint(double a) => Center + ReferenceVector * (Radius * Math.Cos(a)) + Normal.CrossProduct(ReferenceVector) * (Radius * Math.Sin(a));
        public override Point3d StartPoint => EvaluatePoint(StartAngle);
        public override Point3d EndPoint => EvaluatePoint(EndAngle);
    }

    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] pts) : base(pts) { }
    }
}
