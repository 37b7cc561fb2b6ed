// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.DatabaseServices (entities): the
// entity base with colour, layer, visibility and extended data, curves (line, arc, circle, polyline,
// 3D polyline, ellipse), texts, hatches, points, block references and 3D solids whose faces are data
// (Autodesk.AutoCAD.Brep.Face). Every entity can be moved by a matrix and copied; block references and
// entities that hold parts explode into transformed copies.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Entity : DBObject
    {
        string _layer = "0";
        public Entity() { }
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
        public int ColorIndex { get => Color.ColorIndex; set => Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value); }
        public string Layer { get => _layer; set => _layer = value ?? "0"; }
        public ObjectId LayerId
        {
            get => Database != null && Database.LayerTable.Has(_layer) ? Database.LayerTable[_layer] : ObjectId.Null;
            set => _layer = (value.Object as LayerTableRecord)?.Name ?? throw new Runtime.AcadException(ErrorStatus.InvalidInput, "not a layer");
        }
        public bool Visible { get; set; } = true;

        /// <summary>Stand-in data: the runtime class this entity reports when it stands for an object of a
        /// product whose classes are not loaded (set by the drawing file or a product stand-in).</summary>
        public RXClass StandInClass { get; set; }
        /// <summary>Stand-in data: named values a drawing file or a product stand-in gives the entity.</summary>
        public Dictionary<string, string> StandInProperties { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Stand-in data: the entities this one is made of, in drawing coordinates (what Explode gives).</summary>
        public List<Entity> StandInParts { get; private set; } = new List<Entity>();
        public override RXClass GetRXClass() => StandInClass ?? base.GetRXClass();

        public virtual void TransformBy(Matrix3d transform)
        {
            foreach (var p in StandInParts) p.TransformBy(transform);
        }
        public Entity GetTransformedCopy(Matrix3d transform) { var c = (Entity)Clone(); c.TransformBy(transform); return c; }
        /// <summary>Copies of the parts this entity is made of; an entity made of nothing can't be exploded.</summary>
        public virtual void Explode(DBObjectCollection entitySet)
        {
            if (StandInParts.Count == 0)
                throw new Runtime.AcadException(ErrorStatus.NotApplicable, GetRXClass().Name + " can't be exploded");
            foreach (var p in StandInParts) entitySet.Add((DBObject)p.Clone());
        }
        public override object Clone()
        {
            var c = (Entity)base.Clone();
            c.StandInProperties = new Dictionary<string, string>(StandInProperties, StringComparer.OrdinalIgnoreCase);
            c.StandInParts = StandInParts.Select(p => (Entity)p.Clone()).ToList();
            return c;
        }
    }

    public class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); Position = Position.TransformBy(m); }
    }

    public class Curve : Entity
    {
        public Curve() { }
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public virtual bool Closed { get => StartPoint.IsEqualTo(EndPoint); set { } }
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
        }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public override bool Closed { get => false; set { } }
    }

    /// <summary>A circle: angles on it are measured from the plane's arbitrary-axis X direction.</summary>
    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal.GetNormal(); Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        internal Point3d At(double angle) => new CircularArc3d(Center, Normal, Normal.GetPerpendicularVector(), Radius, 0, 2 * Math.PI).EvaluatePoint(angle);
        public override Point3d StartPoint { get => At(0); set { } }
        public override Point3d EndPoint { get => At(0); set { } }
        public override bool Closed { get => true; set { } }
        /// <summary>
        /// Radius is scaled by the cube root of the matrix determinant's size, so in this stub a
        /// non-uniform scale still leaves a circle. AutoCAD refuses a non-uniform scale on a circle
        /// with eCannotScaleNonUniformly.
        /// </summary>
        public override void TransformBy(Matrix3d m) { Radius *= m.GetScale(); Center = Center.TransformBy(m); base.TransformBy(m); }
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) { Center = center; Normal = normal.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        double TotalAngle { get { var a = (EndAngle - StartAngle) % (2 * Math.PI); return a <= 0 ? a + 2 * Math.PI : a; } }
        internal CircularArc3d Geometry => new CircularArc3d(Center, Normal, Normal.GetPerpendicularVector(), Radius, StartAngle, StartAngle + TotalAngle);
        public override Point3d StartPoint { get => Geometry.StartPoint; set { } }
        public override Point3d EndPoint { get => Geometry.EndPoint; set { } }
        public override bool Closed { get => false; set { } }
        public override void TransformBy(Matrix3d m)
        {
            Point3d s = StartPoint.TransformBy(m), e = EndPoint.TransformBy(m);
            if (m.Determinant < 0) { var t = s; s = e; e = t; }
            Center = Center.TransformBy(m); Radius *= m.GetScale();
            base.TransformBy(m);
            var x = Normal.GetPerpendicularVector();
            StartAngle = x.GetAngleTo(s - Center, Normal); EndAngle = x.GetAngleTo(e - Center, Normal);
        }
    }

    public class Ellipse : Curve
    {
        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        { Center = center; Normal = unitNormal.GetNormal(); MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle; }
        public Point3d Center { get; set; }
        public Vector3d MajorAxis { get; set; } = Vector3d.XAxis;
        public double RadiusRatio { get; set; } = 1;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis) * RadiusRatio;
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorAxis.Length * RadiusRatio;
        public Point3d At(double angle) => Center + MajorAxis * Math.Cos(angle) + MinorAxis * Math.Sin(angle);
        public override Point3d StartPoint { get => At(StartAngle); set { } }
        public override Point3d EndPoint { get => At(EndAngle); set { } }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); MajorAxis = MajorAxis.TransformBy(m); base.TransformBy(m); }
    }

    /// <summary>A lightweight polyline: vertices in its plane (Normal, Elevation), each with the bulge
    /// (tan of a quarter of the included angle) of the segment that starts there.</summary>
    public class Polyline : Curve
    {
        List<Point3d> _pts = new List<Point3d>();
        List<double> _bulges = new List<double>();
        double _elevation;
        bool _closed;
        public Polyline() { }
        public int NumberOfVertices => _pts.Count;
        public override bool Closed { get => _closed; set => _closed = value; }
        /// <summary>
        /// Once there are vertices, the elevation is read back from the first vertex, so in this
        /// stub the setter then changes nothing that can be seen. In AutoCAD, setting Elevation
        /// moves all the polyline's vertices to the new elevation.
        /// </summary>
        public double Elevation { get => _pts.Count > 0 ? ToPlane(_pts[0]).Z : _elevation; set => _elevation = value; }
        Point3d ToPlane(Point3d p) => p.TransformBy(Matrix3d.WorldToPlane(Normal));
        /// <summary>
        /// This stub ignores startWidth and endWidth. AutoCAD keeps them as the widths of the
        /// segment that starts at this vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _pts.Insert(index, new Point3d(pt.X, pt.Y, Elevation).TransformBy(Matrix3d.PlaneToWorld(Normal)));
            _bulges.Insert(index, bulge);
        }
        public Point3d GetPoint3dAt(int index) => _pts[index];
        public int NumberOfSegments => _closed ? _pts.Count : Math.Max(0, _pts.Count - 1);
        /// <summary>The arc of segment index, or null when the segment is straight.</summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            double b = _bulges[index];
            if (Math.Abs(b) < 1e-12) return null;
            Point3d a = _pts[index], e = _pts[(index + 1) % _pts.Count];
            var chord = e - a;
            var bulgePoint = a + chord * 0.5 - Normal.CrossProduct(chord).GetNormal() * (b * chord.Length / 2);
            return new CircularArc3d(a, bulgePoint, e);
        }
        public override Point3d StartPoint { get => _pts.Count > 0 ? _pts[0] : Point3d.Origin; set { } }
        public override Point3d EndPoint { get => _pts.Count == 0 ? Point3d.Origin : _closed ? _pts[0] : _pts[_pts.Count - 1]; set { } }
        public override void TransformBy(Matrix3d m)
        {
            _pts = _pts.Select(p => p.TransformBy(m)).ToList();
            if (m.Determinant < 0) _bulges = _bulges.Select(b => -b).ToList();
            base.TransformBy(m);
        }
        public override object Clone() { var c = (Polyline)base.Clone(); c._pts = new List<Point3d>(_pts); c._bulges = new List<double>(_bulges); return c; }
    }

    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }

    public class Polyline3d : Curve
    {
        List<Point3d> _pts = new List<Point3d>();
        bool _closed;
        public Polyline3d() { }
        /// <summary>
        /// This stub ignores the Poly3dType argument, so every polyline is a plain one through the
        /// vertices. AutoCAD keeps the type as the polyline's PolyType.
        /// </summary>
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed) { _pts.AddRange(vertices); _closed = closed; }
        public override bool Closed { get => _closed; set => _closed = value; }
        /// <summary>Stand-in: the vertex positions (AutoCAD keeps them as vertex sub-objects).</summary>
        public IList<Point3d> Vertices => _pts;
        public override Point3d StartPoint { get => _pts.Count > 0 ? _pts[0] : Point3d.Origin; set { } }
        public override Point3d EndPoint { get => _pts.Count == 0 ? Point3d.Origin : _closed ? _pts[0] : _pts[_pts.Count - 1]; set { } }
        public override void TransformBy(Matrix3d m) { _pts = _pts.Select(p => p.TransformBy(m)).ToList(); base.TransformBy(m); }
        public override object Clone() { var c = (Polyline3d)base.Clone(); c._pts = new List<Point3d>(_pts); return c; }
    }

    /// <summary>Rotation is measured in the text's plane from the plane's arbitrary-axis X direction.</summary>
    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override void TransformBy(Matrix3d m)
        {
            var dir = Normal.GetPerpendicularVector().RotateBy(Rotation, Normal).TransformBy(m);
            Position = Position.TransformBy(m); Height *= m.GetScale(); Normal = Normal.TransformBy(m).GetNormal();
            Rotation = Normal.GetPerpendicularVector().GetAngleTo(dir, Normal);
            base.TransformBy(m);
        }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        /// <summary>The contents without formatting codes (\P paragraph breaks become line breaks).</summary>
        public string Text => System.Text.RegularExpressions.Regex.Replace(Contents.Replace("\\P", "\n"), @"\\[A-Za-z][^;\\{}]*;|[{}]", "");
        public double TextHeight { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double Width { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d Direction => Normal.GetPerpendicularVector().RotateBy(Rotation, Normal);
        public override void TransformBy(Matrix3d m)
        {
            var dir = Direction.TransformBy(m);
            Location = Location.TransformBy(m); TextHeight *= m.GetScale(); Width *= m.GetScale(); Normal = Normal.TransformBy(m).GetNormal();
            Rotation = Normal.GetPerpendicularVector().GetAngleTo(dir, Normal);
            base.TransformBy(m);
        }
    }

    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }

    /// <summary>A hatch: polyline loops in its plane and a pattern of parallel lines (angle, spacing);
    /// the pattern SOLID is a fill without lines.</summary>
    public class Hatch : Entity
    {
        List<Polyline> _loops = new List<Polyline>();
        public string PatternName { get; private set; } = "SOLID";
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        public double PatternAngle { get; set; }
        public double PatternSpace { get; set; } = 1;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Elevation { get; set; }
        public bool IsSolidFill => PatternName.Equals("SOLID", StringComparison.OrdinalIgnoreCase);
        public void SetHatchPattern(HatchPatternType type, string name) { PatternType = type; PatternName = name; }
        public int NumberOfLoops => _loops.Count;
        /// <summary>
        /// This stub ignores loopType. AutoCAD keeps it as the type of the appended loop.
        /// </summary>
        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            var p = new Polyline { Normal = Normal, Elevation = Elevation };
            for (int i = 0; i < vertices.Count; i++)
                p.AddVertexAt(i, vertices[i], bulges != null && i < bulges.Count ? bulges[i] : 0, 0, 0);
            p.Closed = true;
            _loops.Add(p);
        }
        /// <summary>Stand-in: loop index as a closed polyline in drawing coordinates.</summary>
        public Polyline GetLoopPolyline(int index) => (Polyline)_loops[index].Clone();
        public override void TransformBy(Matrix3d m)
        {
            var dir = Normal.GetPerpendicularVector().RotateBy(PatternAngle, Normal).TransformBy(m);
            foreach (var l in _loops) l.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal(); PatternSpace *= m.GetScale();
            if (_loops.Count > 0) Elevation = _loops[0].Elevation;
            PatternAngle = Normal.GetPerpendicularVector().GetAngleTo(dir, Normal) % Math.PI;
            base.TransformBy(m);
        }
        public override object Clone() { var c = (Hatch)base.Clone(); c._loops = _loops.Select(l => (Polyline)l.Clone()).ToList(); return c; }
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] pts) : base(pts) { }
    }

    public class DoubleCollection : List<double> { }

    public class BlockReference : Entity
    {
        public BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        public string Name => (BlockTableRecord.Object as BlockTableRecord)?.Name ?? "";
        /// <summary>Block coordinates to drawing coordinates: scale, rotate in the block's plane, move to Position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.PlaneToWorld(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * scale;
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            var dir = Normal.GetPerpendicularVector().RotateBy(Rotation, Normal).TransformBy(m);
            double k = m.GetScale();
            Position = Position.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal();
            ScaleFactors = new Scale3d(ScaleFactors.X * k, ScaleFactors.Y * k, ScaleFactors.Z * k);
            Rotation = Normal.GetPerpendicularVector().GetAngleTo(dir, Normal);
            base.TransformBy(m);
        }
        /// <summary>The block's entities, each copied into drawing coordinates (nested references stay references).</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var btr = BlockTableRecord.Object as BlockTableRecord ?? throw new Runtime.AcadException(ErrorStatus.NullObjectId, "block of " + Name);
            var m = BlockTransform * Matrix3d.Displacement(Point3d.Origin - btr.Origin);
            foreach (var id in btr)
                if (!id.IsErased && id.Object is Entity e)
                    entitySet.Add(e.GetTransformedCopy(m));
        }
    }

    /// <summary>A 3D solid whose boundary is a list of faces that the host or a test fills, or that the
    /// Create* methods build (centred on the origin, as AutoCAD builds them).</summary>
    public class Solid3d : Entity
    {
        public Solid3d() { }
        /// <summary>Stand-in data: the boundary faces of the solid, in drawing coordinates.</summary>
        public List<Face> Faces { get; private set; } = new List<Face>();
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            double x = xLen / 2, y = yLen / 2, z = zLen / 2;
            Func<double, double, double, Point3d> P = (a, b, c) => new Point3d(a, b, c);
            Faces = new List<Face> {
                Face.Planar(P(-x, -y, -z), P(-x, y, -z), P(x, y, -z), P(x, -y, -z)), Face.Planar(P(-x, -y, z), P(x, -y, z), P(x, y, z), P(-x, y, z)),
                Face.Planar(P(-x, -y, -z), P(x, -y, -z), P(x, -y, z), P(-x, -y, z)), Face.Planar(P(x, y, -z), P(-x, y, -z), P(-x, y, z), P(x, y, z)),
                Face.Planar(P(-x, y, -z), P(-x, -y, -z), P(-x, -y, z), P(-x, y, z)), Face.Planar(P(x, -y, -z), P(x, y, -z), P(x, y, z), P(x, -y, z)) };
        }
        public void CreateSphere(double radius) => Faces = new List<Face> { new Face(SurfaceKind.Sphere) { Radius = radius } };
        /// <summary>A cylinder (topXRadius == xRadius), a cone frustum, or a cone (topXRadius 0), along Z.</summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            // This stub ignores yRadius, so the base is always a circle of xRadius. AutoCAD uses
            // yRadius for an elliptical base.
            var b = new Point3d(0, 0, -height / 2);
            var side = Math.Abs(topXRadius - xRadius) < 1e-12
                ? new Face(SurfaceKind.Cylinder) { Origin = b, Radius = xRadius, Upper = height }
                : new Face(SurfaceKind.Cone) { Origin = b, Radius = xRadius, HalfAngle = Math.Atan2(xRadius - topXRadius, height), Upper = height };
            Faces = new List<Face> { side, Face.Disc(b, -Vector3d.ZAxis, xRadius) };
            if (topXRadius > 0) Faces.Add(Face.Disc(new Point3d(0, 0, height / 2), Vector3d.ZAxis, topXRadius));
        }
        public void CreateTorus(double majorRadius, double minorRadius) => Faces = new List<Face> { new Face(SurfaceKind.Torus) { Radius = majorRadius, MinorRadius = minorRadius } };
        public override void TransformBy(Matrix3d m) { foreach (var f in Faces) f.TransformBy(m); base.TransformBy(m); }
        public override object Clone() { var c = (Solid3d)base.Clone(); c.Faces = Faces.Select(f => f.Clone()).ToList(); return c; }
    }
}
