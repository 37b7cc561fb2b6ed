// Stand-in for GeometryGym.Ifc (see DatabaseIfc.cs): the geometry, topology, style and representation entities
// IFCoutCommon builds. Each writes its attributes in the IFC schema's order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    /// <summary>
    /// Each class keeps the values passed to its constructor, and its Args returns them in the IFC
    /// schema's attribute order for the release being written; DatabaseIfc.WriteFile and Step.Value
    /// turn those values into STEP text and numbers. A new entity takes its model from an entity or
    /// list it is built on (through DbOf for lists and selects), so geometry built from points made
    /// with a database is registered there. Entities made inside Args with a null database are
    /// numbered only when WriteFile first reaches them. Where IFC2X3 and IFC4 differ, Args or
    /// StepName branch on the release: indexed curves become polylines, 2D point lists are written
    /// as $, swept disks gain a parameter range and styled items wrap their style in an assignment.
    /// The empty interfaces stand for the schema's select types.
    /// </summary>
    public interface IfcAxis2Placement { }
    public interface IfcGeometricSetSelect { }
    public interface IfcShell { }

    public abstract class IfcGeometricRepresentationItem : IfcEntity
    {
        internal IfcGeometricRepresentationItem(DatabaseIfc db) : base(db) { }
    }

    public class IfcCartesianPoint : IfcGeometricRepresentationItem
    {
        internal readonly double[] Coordinates;
        public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : base(db) => Coordinates = new[] { x, y, z };
        public IfcCartesianPoint(DatabaseIfc db, double x, double y) : base(db) => Coordinates = new[] { x, y };
        internal override object[] Args(ReleaseVersion v) => new object[] { Coordinates };
    }

    public class IfcDirection : IfcGeometricRepresentationItem
    {
        internal readonly double[] Ratios;
        public IfcDirection(DatabaseIfc db, double x, double y, double z) : base(db) => Ratios = new[] { x, y, z };
        public IfcDirection(DatabaseIfc db, double x, double y) : base(db) => Ratios = new[] { x, y };
        internal override object[] Args(ReleaseVersion v) => new object[] { Ratios };
    }

    public class IfcVector : IfcGeometricRepresentationItem
    {
        readonly IfcDirection _orientation;
        readonly double _magnitude;
        public IfcVector(IfcDirection orientation, double magnitude) : base(orientation?.Db)
        {
            _orientation = orientation;
            _magnitude = magnitude;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _orientation, _magnitude };
    }

    /// <summary>
    /// IFC requires Axis and RefDirection together: when only Axis is set, the RefDirection the schema would derive
    /// (X projected off Axis, or Y when Axis is X) is written; when only RefDirection is set, Axis is Z.
    /// </summary>
    public class IfcAxis2Placement3D : IfcGeometricRepresentationItem, IfcAxis2Placement
    {
        public IfcCartesianPoint Location { get; set; }
        public IfcDirection Axis { get; set; }
        public IfcDirection RefDirection { get; set; }

        public IfcAxis2Placement3D(IfcCartesianPoint location, IfcDirection axis = null, IfcDirection refDirection = null) : base(location?.Db)
        {
            Location = location;
            Axis = axis;
            RefDirection = refDirection;
        }

        internal override object[] Args(ReleaseVersion v)
        {
            if (Axis == null && RefDirection == null)
                return new object[] { Location, null, null };
            if (Axis == null)
                return new object[] { Location, new IfcDirection(null, 0, 0, 1), RefDirection };
            if (RefDirection != null)
                return new object[] { Location, Axis, RefDirection };
            double[] z = Axis.Ratios;
            double len = Math.Sqrt(z.Sum(c => c * c));
            double[] a = (len > 0 ? z.Select(c => c / len) : z).ToArray();
            double[] x = Math.Abs(a[0]) > 1 - 1e-9 && a[1] == 0 && a[2] == 0 ? new double[] { 0, 1, 0 } : new double[] { 1, 0, 0 };
            double dot = x[0] * a[0] + x[1] * a[1] + x[2] * a[2];
            return new object[] { Location, Axis, new IfcDirection(null, x[0] - dot * a[0], x[1] - dot * a[1], x[2] - dot * a[2]) };
        }
    }

    public class IfcAxis2Placement2D : IfcGeometricRepresentationItem, IfcAxis2Placement
    {
        readonly IfcCartesianPoint _location;
        public IfcDirection RefDirection { get; set; }
        public IfcAxis2Placement2D(IfcCartesianPoint location) : base(location?.Db) => _location = location;
        internal override object[] Args(ReleaseVersion v) => new object[] { _location, RefDirection };
    }

    /// <summary>
    /// An axis through the origin of the placement it is used in.
    /// </summary>
    public class IfcAxis1Placement : IfcGeometricRepresentationItem
    {
        readonly IfcDirection _axis;
        readonly IfcCartesianPoint _location;
        public IfcAxis1Placement(IfcDirection axis) : base(axis?.Db)
        {
            _axis = axis;
            _location = new IfcCartesianPoint(axis?.Db, 0, 0, 0);
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _location, _axis };
    }

    public class IfcLocalPlacement : IfcEntity
    {
        internal IfcLocalPlacement PlacementRelTo;
        readonly IfcAxis2Placement3D _relative;
        public IfcLocalPlacement(IfcAxis2Placement3D relativePlacement) : base(relativePlacement?.Db) => _relative = relativePlacement;
        internal override object[] Args(ReleaseVersion v) => new object[] { PlacementRelTo, _relative };
    }

    public class IfcVertexPoint : IfcEntity
    {
        readonly IfcCartesianPoint _point;
        public IfcVertexPoint(IfcCartesianPoint point) : base(point?.Db) => _point = point;
        internal override object[] Args(ReleaseVersion v) => new object[] { _point };
    }

    // Curves

    public abstract class IfcCurve : IfcGeometricRepresentationItem, IfcGeometricSetSelect
    {
        internal IfcCurve(DatabaseIfc db) : base(db) { }
    }

    public class IfcPolyline : IfcCurve
    {
        internal readonly List<IfcCartesianPoint> Points;
        public IfcPolyline(IfcCartesianPoint start, IfcCartesianPoint end) : this(new List<IfcCartesianPoint> { start, end }) { }
        public IfcPolyline(List<IfcCartesianPoint> points) : base(DbOf(points)) => Points = new List<IfcCartesianPoint>(points);
        public IfcPolyline(DatabaseIfc db, List<Tuple<double, double, double>> points)
            : this(points.Select(p => new IfcCartesianPoint(db, p.Item1, p.Item2, p.Item3)).ToList()) { }
        internal override object[] Args(ReleaseVersion v) => new object[] { Points };
    }

    public class IfcLine : IfcCurve
    {
        readonly IfcCartesianPoint _pnt;
        readonly IfcVector _dir;
        public IfcLine(IfcCartesianPoint pnt, IfcVector dir) : base(pnt?.Db)
        {
            _pnt = pnt;
            _dir = dir;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _pnt, _dir };
    }

    public abstract class IfcConic : IfcCurve
    {
        public IfcAxis2Placement Position { get; set; }
        internal IfcConic(IfcAxis2Placement position) : base(DbOf(position)) => Position = position;
    }

    public class IfcCircle : IfcConic
    {
        readonly double _radius;
        public IfcCircle(IfcAxis2Placement position, double radius) : base(position) => _radius = radius;
        internal override object[] Args(ReleaseVersion v) => new object[] { Position, _radius };
    }

    public class IfcEllipse : IfcConic
    {
        readonly double _semiAxis1, _semiAxis2;
        public IfcEllipse(IfcAxis2Placement3D position, double semiAxis1, double semiAxis2) : base(position)
        {
            _semiAxis1 = semiAxis1;
            _semiAxis2 = semiAxis2;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { Position, _semiAxis1, _semiAxis2 };
    }

    /// <summary>
    /// This holds only a point, so IfcTrimmedCurve writes each trim as a one-element set containing
    /// that point. The IFC trimming select can also hold a parameter value, which this stub cannot
    /// carry.
    /// </summary>
    public class IfcTrimmingSelect
    {
        internal readonly IfcCartesianPoint Point;
        public IfcTrimmingSelect(IfcCartesianPoint point) => Point = point;
    }

    public class IfcTrimmedCurve : IfcCurve
    {
        readonly IfcCurve _basis;
        readonly IfcTrimmingSelect _trim1, _trim2;
        readonly IfcTrimmingPreference _preference;
        public bool SenseAgreement { get; }

        public IfcTrimmedCurve(IfcCurve basis, IfcTrimmingSelect trim1, IfcTrimmingSelect trim2, bool senseAgreement, IfcTrimmingPreference preference) : base(basis?.Db)
        {
            _basis = basis;
            _trim1 = trim1;
            _trim2 = trim2;
            SenseAgreement = senseAgreement;
            _preference = preference;
        }

        internal override object[] Args(ReleaseVersion v) =>
            new object[] { _basis, new[] { _trim1.Point }, new[] { _trim2.Point }, SenseAgreement, _preference };
    }

    public class IfcBSplineCurveWithKnots : IfcCurve
    {
        readonly int _degree;
        readonly List<IfcCartesianPoint> _points;
        readonly List<int> _multiplicities;
        readonly List<double> _knots;
        readonly IfcKnotType _knotSpec;

        public IfcBSplineCurveWithKnots(int degree, List<IfcCartesianPoint> controlPoints, List<int> multiplicities, IEnumerable<double> knots, IfcKnotType knotSpec)
            : base(DbOf(controlPoints))
        {
            _degree = degree;
            _points = new List<IfcCartesianPoint>(controlPoints);
            _multiplicities = new List<int>(multiplicities);
            _knots = knots.ToList();
            _knotSpec = knotSpec;
        }

        internal override object[] Args(ReleaseVersion v) => new object[] { _degree, _points, StepEntity.Enum("UNSPECIFIED"),
            _points.Count > 1 && _points[0] == _points[_points.Count - 1], new Step.Raw(".U."), _multiplicities, _knots, _knotSpec };
    }

    public class IfcCartesianPointList2D : IfcEntity
    {
        internal readonly List<double[]> Coordinates;
        public IfcCartesianPointList2D(DatabaseIfc db, List<Tuple<double, double>> points) : base(db) =>
            Coordinates = points.Select(p => new[] { p.Item1, p.Item2 }).ToList();
        internal override bool Skip => Db != null && Db.Release < ReleaseVersion.IFC4;
        internal override object[] Args(ReleaseVersion v) => v < ReleaseVersion.IFC4X3 ? new object[] { Coordinates } : new object[] { Coordinates, null };
    }

    /// <summary>
    /// IFC2X3 has no indexed curves: there it is written as the polyline through the same points.
    /// </summary>
    public class IfcIndexedPolyCurve : IfcCurve
    {
        readonly IfcCartesianPointList2D _points;
        public IfcIndexedPolyCurve(IfcCartesianPointList2D points) : base(points?.Db) => _points = points;
        internal override string StepName(ReleaseVersion v) => v < ReleaseVersion.IFC4 ? "IFCPOLYLINE" : base.StepName(v);
        internal override object[] Args(ReleaseVersion v) => v < ReleaseVersion.IFC4
            ? new object[] { _points.Coordinates.Select(c => new IfcCartesianPoint(null, c[0], c[1])).ToList() }
            : new object[] { _points, null, null };
    }

    // Topology and solids

    public class IfcPolyLoop : IfcEntity
    {
        readonly List<IfcCartesianPoint> _polygon;
        public IfcPolyLoop(List<IfcCartesianPoint> polygon) : base(DbOf(polygon)) => _polygon = new List<IfcCartesianPoint>(polygon);
        internal override object[] Args(ReleaseVersion v) => new object[] { _polygon };
    }

    public class IfcFaceBound : IfcEntity
    {
        readonly IfcPolyLoop _bound;
        readonly bool _orientation;
        public IfcFaceBound(IfcPolyLoop bound, bool orientation) : base(bound?.Db)
        {
            _bound = bound;
            _orientation = orientation;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _bound, _orientation };
    }

    public class IfcFaceOuterBound : IfcFaceBound
    {
        public IfcFaceOuterBound(IfcPolyLoop bound, bool orientation) : base(bound, orientation) { }
    }

    public class IfcFace : IfcEntity
    {
        readonly List<IfcFaceBound> _bounds;
        public IfcFace(IfcFaceBound bound) : this(new List<IfcFaceBound> { bound }) { }
        public IfcFace(List<IfcFaceBound> bounds) : base(DbOf(bounds)) => _bounds = new List<IfcFaceBound>(bounds);
        internal override object[] Args(ReleaseVersion v) => new object[] { _bounds };
    }

    /// <summary>
    /// This is abstract with no attributes here, so it can be neither created nor written. In IFC4,
    /// IfcAdvancedFace is a concrete face entity.
    /// </summary>
    public abstract class IfcAdvancedFace : IfcEntity { }

    public class IfcClosedShell : IfcEntity, IfcShell
    {
        readonly List<IfcFace> _faces;
        public IfcClosedShell(List<IfcFace> faces) : base(DbOf(faces)) => _faces = new List<IfcFace>(faces);
        internal override object[] Args(ReleaseVersion v) => new object[] { _faces };
    }

    public abstract class IfcSolidModel : IfcGeometricRepresentationItem
    {
        internal IfcSolidModel(DatabaseIfc db) : base(db) { }
    }

    /// <summary>
    /// This is abstract here, and its constructor joins no model, so no advanced brep can be made
    /// or written. In IFC4, IfcAdvancedBrep is a concrete solid bounded by a closed shell.
    /// </summary>
    public abstract class IfcAdvancedBrep : IfcSolidModel
    {
        internal IfcAdvancedBrep() : base(null) { }
    }

    public class IfcFacetedBrep : IfcSolidModel
    {
        readonly IfcClosedShell _outer;
        public IfcFacetedBrep(IfcClosedShell outer) : base(outer?.Db) => _outer = outer;
        internal override object[] Args(ReleaseVersion v) => new object[] { _outer };
    }

    public class IfcShellBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        readonly IfcShell _shell;
        public IfcShellBasedSurfaceModel(IfcShell shell) : base(DbOf(shell)) => _shell = shell;
        internal override object[] Args(ReleaseVersion v) => new object[] { new[] { _shell } };
    }

    /// <summary>
    /// IFC2X3 requires the parameter range of the directrix: a polyline of n points runs from 0 to n-1.
    /// </summary>
    public class IfcSweptDiskSolid : IfcSolidModel
    {
        readonly IfcCurve _directrix;
        readonly double _radius;
        public IfcSweptDiskSolid(IfcCurve directrix, double radius) : base(directrix?.Db)
        {
            _directrix = directrix;
            _radius = radius;
        }
        internal override object[] Args(ReleaseVersion v) => v >= ReleaseVersion.IFC4
            ? new object[] { _directrix, _radius, null, null, null }
            : new object[] { _directrix, _radius, null, 0.0, (double)((_directrix as IfcPolyline)?.Points.Count - 1 ?? 1) };
    }

    public abstract class IfcProfileDef : IfcEntity
    {
        public IfcProfileTypeEnum ProfileType { get; set; } = IfcProfileTypeEnum.AREA;
        internal readonly string ProfileName;
        internal IfcProfileDef(DatabaseIfc db, string name) : base(db) => ProfileName = name;
    }

    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        readonly IfcCurve _outer;
        public IfcArbitraryClosedProfileDef(string name, IfcCurve outerCurve) : base(outerCurve?.Db, name) => _outer = outerCurve;
        internal override object[] Args(ReleaseVersion v) => new object[] { ProfileType, ProfileName, _outer };
    }

    public class IfcCircleProfileDef : IfcProfileDef
    {
        readonly double _radius;
        public IfcAxis2Placement2D Position { get; set; }
        public IfcCircleProfileDef(DatabaseIfc db, string name, double radius) : base(db, name) => _radius = radius;
        internal override object[] Args(ReleaseVersion v) => new object[] { ProfileType, ProfileName, Position, _radius };
    }

    /// <summary>
    /// The swept area and its position, then what the sweep takes (an axis and angle, or a direction and depth).
    /// </summary>
    public abstract class IfcSweptAreaSolid : IfcSolidModel
    {
        readonly object[] _args;
        internal IfcSweptAreaSolid(IfcProfileDef sweptArea, IfcAxis2Placement3D position, IfcEntity sweep, double extent) : base(sweptArea?.Db) =>
            _args = new object[] { sweptArea, position, sweep, extent };
        internal override object[] Args(ReleaseVersion v) => _args;
    }

    public class IfcRevolvedAreaSolid : IfcSweptAreaSolid
    {
        public IfcRevolvedAreaSolid(IfcProfileDef sweptArea, IfcAxis2Placement3D position, IfcAxis1Placement axis, double angle) : base(sweptArea, position, axis, angle) { }
    }

    public class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        public IfcExtrudedAreaSolid(IfcProfileDef sweptArea, IfcAxis2Placement3D position, IfcDirection direction, double depth) : base(sweptArea, position, direction, depth) { }
    }

    public class IfcBooleanResult : IfcGeometricRepresentationItem
    {
        readonly IfcBooleanOperator _operator;
        readonly IfcGeometricRepresentationItem _first, _second;
        public IfcBooleanResult(IfcBooleanOperator op, IfcGeometricRepresentationItem first, IfcGeometricRepresentationItem second) : base(first?.Db ?? second?.Db)
        {
            _operator = op;
            _first = first;
            _second = second;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _operator, _first, _second };
    }

    public class IfcGeometricSet : IfcGeometricRepresentationItem
    {
        readonly List<IfcGeometricSetSelect> _elements;
        public IfcGeometricSet(IEnumerable<IfcGeometricSetSelect> elements) : base(DbOf(elements)) => _elements = elements.ToList();
        internal override object[] Args(ReleaseVersion v) => new object[] { _elements };
    }

    public class IfcGeometricCurveSet : IfcGeometricSet
    {
        public IfcGeometricCurveSet(IEnumerable<IfcGeometricSetSelect> elements) : base(elements) { }
    }

    // Text

    public class IfcPlanarExtent : IfcGeometricRepresentationItem
    {
        readonly double _x, _y;
        public IfcPlanarExtent(DatabaseIfc db, double sizeInX, double sizeInY) : base(db)
        {
            _x = sizeInX;
            _y = sizeInY;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _x, _y };
    }

    public class IfcTextLiteral : IfcGeometricRepresentationItem
    {
        readonly string _literal;
        readonly IfcAxis2Placement3D _placement;
        readonly IfcTextPath _path;
        public IfcTextLiteral(string literal, IfcAxis2Placement3D placement, IfcTextPath path) : base(placement?.Db)
        {
            _literal = literal;
            _placement = placement;
            _path = path;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _literal, _placement, _path };
    }

    /// <summary>
    /// The box alignment is written as the schema's label, so BOTTOM_LEFT gives 'bottom-left'.
    /// </summary>
    public class IfcTextLiteralWithExtent : IfcTextLiteral
    {
        readonly IfcPlanarExtent _extent;
        readonly IfcBoxAlignment _alignment;
        public IfcTextLiteralWithExtent(string literal, IfcAxis2Placement3D placement, IfcTextPath path, IfcPlanarExtent extent, IfcBoxAlignment alignment)
            : base(literal, placement, path)
        {
            _extent = extent;
            _alignment = alignment;
        }
        internal override object[] Args(ReleaseVersion v) =>
            Join(base.Args(v), _extent, _alignment.ToString().ToLowerInvariant().Replace('_', '-'));
    }

    // Measures, styles and representations

    public class IfcLengthMeasure
    {
        internal readonly double Value;
        internal virtual string StepType => "IFCLENGTHMEASURE";
        public IfcLengthMeasure(double value) => Value = value;
    }

    public class IfcPositiveLengthMeasure : IfcLengthMeasure
    {
        internal override string StepType => "IFCPOSITIVELENGTHMEASURE";
        public IfcPositiveLengthMeasure(double value) : base(value) { }
    }

    public class IfcColourRgb : IfcEntity
    {
        readonly double _red, _green, _blue;
        public IfcColourRgb(DatabaseIfc db, double red, double green, double blue) : base(db)
        {
            _red = red;
            _green = green;
            _blue = blue;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { null, _red, _green, _blue };
    }

    public abstract class IfcPresentationStyle : IfcEntity
    {
        internal IfcPresentationStyle(DatabaseIfc db) : base(db) { }
        internal object[] Draughting(ReleaseVersion v, params object[] args) => v >= ReleaseVersion.IFC4 ? Join(args, (object)null) : args;
    }

    public class IfcCurveStyle : IfcPresentationStyle
    {
        public IfcColourRgb CurveColour { get; set; }
        public IfcCurveStyle(DatabaseIfc db) : base(db) { }
        internal override object[] Args(ReleaseVersion v) => Draughting(v, null, null, null, CurveColour);
    }

    public class IfcTextStyleFontModel : IfcEntity
    {
        readonly string _name;
        readonly List<string> _family;
        readonly IfcLengthMeasure _size;
        public string FontStyle { get; set; }
        public string FontWeight { get; set; }
        public IfcTextStyleFontModel(DatabaseIfc db, string name, List<string> fontFamily, IfcLengthMeasure fontSize) : base(db)
        {
            _name = name;
            _family = new List<string>(fontFamily);
            _size = fontSize;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _name, _family, FontStyle, null, FontWeight, _size };
    }

    public class IfcTextStyle : IfcPresentationStyle
    {
        readonly IfcTextStyleFontModel _font;
        public IfcTextStyle(IfcTextStyleFontModel font) : base(font?.Db) => _font = font;
        internal override object[] Args(ReleaseVersion v) => Draughting(v, null, null, null, _font);
    }

    public class IfcSurfaceStyleRendering : IfcEntity
    {
        readonly IfcColourRgb _colour;
        public double? Transparency { get; set; }
        public IfcSurfaceStyleRendering(IfcColourRgb surfaceColour) : base(surfaceColour?.Db) => _colour = surfaceColour;
        internal override object[] Args(ReleaseVersion v) =>
            new object[] { _colour, Transparency, null, null, null, null, null, null, StepEntity.Enum("NOTDEFINED") };
    }

    public class IfcSurfaceStyle : IfcPresentationStyle
    {
        readonly IfcSurfaceStyleRendering _rendering;
        public IfcSurfaceStyle(IfcSurfaceStyleRendering rendering) : base(rendering?.Db) => _rendering = rendering;
        internal override object[] Args(ReleaseVersion v) => new object[] { null, StepEntity.Enum("BOTH"), new[] { _rendering } };
    }

    /// <summary>
    /// IFC2X3 styles an item through a presentation style assignment; IFC4 names the style itself.
    /// </summary>
    public class IfcStyledItem : IfcEntity
    {
        readonly IfcGeometricRepresentationItem _item;
        readonly IfcPresentationStyle _style;
        public IfcStyledItem(IfcGeometricRepresentationItem item, IfcPresentationStyle style) : base(item?.Db ?? style?.Db)
        {
            _item = item;
            _style = style;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _item,
            new[] { v >= ReleaseVersion.IFC4 ? (IfcEntity)_style : new StepEntity(null, "IFCPRESENTATIONSTYLEASSIGNMENT", new object[] { new[] { _style } }) }, null };
    }

    /// <summary>
    /// The representation type defaults to the enum's name and the identifier to Body (Annotation for text).
    /// </summary>
    public class IfcShapeRepresentation : IfcEntity
    {
        readonly IfcGeometricRepresentationItem _item;
        public string RepresentationIdentifier { get; set; }
        public string RepresentationType { get; set; }
        public IfcShapeRepresentation(IfcGeometricRepresentationItem item, ShapeRepresentationType type) : base(item?.Db)
        {
            _item = item;
            RepresentationType = type.ToString();
            RepresentationIdentifier = type == ShapeRepresentationType.Text ? "Annotation" : "Body";
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { Db.Context, RepresentationIdentifier, RepresentationType, new[] { _item } };
    }

    public class IfcProductDefinitionShape : IfcEntity
    {
        readonly List<IfcShapeRepresentation> _representations;
        public IfcProductDefinitionShape(IfcShapeRepresentation representation) : this(new List<IfcShapeRepresentation> { representation }) { }
        public IfcProductDefinitionShape(List<IfcShapeRepresentation> representations) : base(DbOf(representations)) =>
            _representations = new List<IfcShapeRepresentation>(representations);
        internal override object[] Args(ReleaseVersion v) => new object[] { null, null, _representations };
    }
}
