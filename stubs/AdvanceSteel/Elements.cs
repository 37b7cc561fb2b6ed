// Stand-in for the Advance Steel model objects (Autodesk.AdvanceSteel.ConstructionTypes, .Modelling,
// .Connection, .ConstructionHelper, .BuildingStructure): the members IFCout_AS calls, as data a host
// or test fills in. No class derives from another that ADSEntity.SetEntityProps tests before it,
// except AnchorPattern : ScrewBoltPattern : BoltPattern, which it tests in that order.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modeler;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    /// <summary>Base of parts and of the features and constructions attached to them.</summary>
    public class ConstructionElement : FilerObject
    {
    }

    /// <summary>A part: mark, ten user attributes, solid bodies and features (holes, notches...).</summary>
    public class AtomicElement : ConstructionElement
    {
        readonly string[] _userAttributes = Enumerable.Repeat("", 10).ToArray();
        readonly List<FilerObject> _features = new List<FilerObject>();

        public string Assembly { get; set; } = "";
        public string MainPartPrefix { get; set; } = "";
        public string MainPartNumber { get; set; } = "";
        public List<ModelerBody> Bodies { get; } = new List<ModelerBody>();

        /// <summary>Slots 0 to 9; an unset slot is "".</summary>
        public string GetUserAttribute(int index) => _userAttributes[index];

        public void SetUserAttribute(int index, string value)
        {
            _userAttributes[index] = value ?? "";
        }

        /// <summary>Attaches a feature and stores it in the DatabaseManager, where GetFeatures' ids open it.</summary>
        public void AddFeature(FilerObject feature)
        {
            DatabaseManager.Add(feature);
            _features.Add(feature);
        }

        /// <summary>The ids of the attached features; the flag is accepted and not used here.</summary>
        public IEnumerable<ObjectId> GetFeatures(bool flag) => _features.Select(f => f.Id).ToList();

        /// <summary>Holes of all attached hole features together.</summary>
        public int NumberOfHoles => _features.OfType<ConnectionHoleFeature>().Sum(f => f.Origins.Length);
    }

    public class CompoundConstructionObject : ConstructionElement
    {
    }

    public class UserAutoConstructionObject : ConstructionElement
    {
    }

    public class AreaObject : ConstructionElement
    {
    }
}

namespace Autodesk.AdvanceSteel.Modelling
{
    using Autodesk.AdvanceSteel.ConstructionTypes;

    /// <summary>A beam from StartPoint to EndPoint; lengths in mm, paint area in m², weight in kg/m.</summary>
    public abstract class Beam : AtomicElement
    {
        protected Beam(Point3d start, Point3d end)
        {
            StartPoint = start; EndPoint = end;
        }

        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public string ProfSectionName { get; set; } = "";
        public string ProfSectionType { get; set; } = "";
        public string ProfName { get; set; } = "";
        public string Runname { get; set; } = "";
        public double Angle { get; set; }
        public double Deviation { get; set; }
        /// <summary>Perimeter of the cross-section, mm.</summary>
        public double ProfilePerimeter { get; set; }
        /// <summary>Area of the cross-section, mm².</summary>
        public double ProfileArea { get; set; }
        /// <summary>kg/m³.</summary>
        public double Density { get; set; } = 7850;

        public abstract double SysLength { get; }

        public double GetPaintArea() => ProfilePerimeter * SysLength * 1e-6;

        public double GetWeightPerMeter() => ProfileArea * 1e-6 * Density;
    }

    public class StraightBeam : Beam
    {
        public StraightBeam(Point3d start, Point3d end) : base(start, end)
        {
        }

        public override double SysLength => StartPoint.DistanceTo(EndPoint);
    }

    /// <summary>A beam bent along a circular arc of the given radius through its two end points.</summary>
    public class BentBeam : Beam
    {
        public BentBeam(Point3d start, Point3d end, double radius) : base(start, end)
        {
            if (2 * radius < start.DistanceTo(end)) throw new ArgumentException("radius below half the chord", nameof(radius));
            Radius = radius;
        }

        public double Radius { get; }

        public override double SysLength => 2 * Radius * Math.Asin(StartPoint.DistanceTo(EndPoint) / (2 * Radius));
    }

    /// <summary>Plates, slabs, footings and walls; mm. A Radius above 0 makes it round.</summary>
    public abstract class PlateBase : AtomicElement
    {
        public double Width { get; set; }
        public double Length { get; set; }
        public double Radius { get; set; }
        public double Thickness { get; set; }

        public double GetArea() => Radius > 0 ? Math.PI * Radius * Radius : Width * Length;
    }

    public class Plate : PlateBase
    {
    }

    public class Slab : PlateBase
    {
    }

    public class FootingIsolated : PlateBase
    {
    }

    public class Wall : PlateBase
    {
        public double Height { get; set; }
    }

    public class WeldPoint : AtomicElement
    {
        public string Prefix { get; set; } = "";
        public string DoubleWeldText { get; set; } = "";
        public string MainWeldText { get; set; } = "";
        public string AdditionalData { get; set; } = "";
        public double Length { get; set; }
        public double Thickness { get; set; }
        public double Pitch { get; set; }
    }

    public abstract class BoltPattern : AtomicElement
    {
        /// <summary>Where the bolts stand.</summary>
        public Point3d[] Positions { get; protected set; } = new Point3d[0];

        public int NumberOfScrews => Positions.Length;
    }

    /// <summary>nx by ny bolts, dx apart along xDir and dy along yDir, centred on center.</summary>
    public class ScrewBoltPattern : BoltPattern
    {
        public ScrewBoltPattern(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy)
        {
            Positions = Pattern.Rectangular(center, xDir, yDir, nx, ny, dx, dy);
        }

        public string Annotation { get; set; } = "";
        public string BoltAssembly { get; set; } = "";
        public string Grade { get; set; } = "";
        public string Standard { get; set; } = "";
        public double ScrewDiameter { get; set; }
        public double ScrewLength { get; set; }
    }

    public class AnchorPattern : ScrewBoltPattern
    {
        public AnchorPattern(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy)
            : base(center, xDir, yDir, nx, ny, dx, dy)
        {
        }

        public string AnchorPartName { get; set; } = "";
        public double Radius { get; set; }
    }

    public class SpecialPart : AtomicElement
    {
        public string BlockName { get; set; } = "";
        public double Depth { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public double PaintArea { get; set; }
        public double Scale { get; set; } = 1;
        public double Weight { get; set; }
    }

    /// <summary>A weld preparation along a plate edge; ContextPolygon is the edge region.</summary>
    public class PlateFeatWeldFillet : ConstructionElement
    {
        public double DistanceOnX { get; set; }
        public double DistanceOnY { get; set; }
        public FilerObject.eFilletTypes FilletType { get; set; }
        public Polyline3d ContextPolygon { get; set; } = new Polyline3d();
    }

    /// <summary>Holes made in a beam.</summary>
    public class ConnectionHoleBeam : ConnectionHoleFeature
    {
        public ConnectionHoleBeam(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy, double diameter, double depth)
            : base(center, xDir, yDir, nx, ny, dx, dy, diameter, depth)
        {
        }
    }

    /// <summary>Holes made in a plate.</summary>
    public class ConnectionHolePlate : ConnectionHoleFeature
    {
        public ConnectionHolePlate(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy, double diameter, double depth)
            : base(center, xDir, yDir, nx, ny, dx, dy, diameter, depth)
        {
        }
    }

    public class PlateContourNotch : ConstructionElement
    {
    }

    public class PlateFeatVertFillet : ConstructionElement
    {
    }

    public class PlateFeatShortening : ConstructionElement
    {
    }

    public class PlateFoldRelation : ConstructionElement
    {
    }

    public class BeamMultiContourNotch : ConstructionElement
    {
    }

    public class BeamShortening : ConstructionElement
    {
    }

    public class UserDefinedPoint : ConstructionElement
    {
    }

    /// <summary>
    /// Grid axes: AddAxis puts an axis among the U axes when there are none yet or it runs parallel
    /// to the first, else among the V axes.
    /// </summary>
    public class Grid : FilerObject
    {
        public Point3d Origin { get; set; } = new Point3d();
        public List<Curve3d> UAxes { get; } = new List<Curve3d>();
        public List<Curve3d> VAxes { get; } = new List<Curve3d>();
        public List<string> TagsU { get; } = new List<string>();
        public List<string> TagsV { get; } = new List<string>();

        public void AddAxis(string tag, Point3d start, Point3d end)
        {
            bool u = UAxes.Count == 0 || (end - start).IsParallelTo(UAxes[0].EndPoint - UAxes[0].StartPoint);
            (u ? UAxes : VAxes).Add(new LineSeg3d(start, end));
            (u ? TagsU : TagsV).Add(tag);
        }
    }

    /// <summary>A grid of one family of parallel axes.</summary>
    public class Grid1D : Grid
    {
    }
}

namespace Autodesk.AdvanceSteel.Connection
{
    using Autodesk.AdvanceSteel.ConstructionTypes;

    /// <summary>Name "Hole", "Slotted", ...; diameter in mm.</summary>
    public class Hole
    {
        public string Name { get; set; } = "Hole";
        public double Diameter { get; set; }
    }

    /// <summary>
    /// nx by ny holes of one diameter, dx apart along xDir and dy along yDir, centred on center,
    /// bored along xDir x yDir; depth in mm.
    /// </summary>
    public class ConnectionHoleFeature : ConstructionElement
    {
        readonly Point3d _center;
        readonly Vector3d _top;

        public ConnectionHoleFeature(Point3d center, Vector3d xDir, Vector3d yDir, int nx, int ny, double dx, double dy, double diameter, double depth)
        {
            _center = center;
            _top = xDir.CrossProduct(yDir).GetNormal();
            Origins = Pattern.Rectangular(center, xDir, yDir, nx, ny, dx, dy);
            Hole = new Hole { Diameter = diameter };
            Depth = depth;
        }

        public Point3d[] Origins { get; }
        public Hole Hole { get; }
        public double Depth { get; set; }

        public Point3d GetPatternCenter() => new Point3d(_center.x, _center.y, _center.z);

        /// <summary>Centroid of the hole origins.</summary>
        public Point3d GetCenterPoint() => new Point3d(Origins.Average(p => p.x), Origins.Average(p => p.y), Origins.Average(p => p.z));

        public void GetElementOrigins(out Point3d[] origins)
        {
            origins = (Point3d[])Origins.Clone();
        }

        /// <summary>The first and the last hole origin: two opposite corners of the pattern.</summary>
        public void GetDefinitionPoints(out Point3d[] points)
        {
            points = new[] { Origins[0], Origins[Origins.Length - 1] };
        }

        public Vector3d GetTopDirection() => new Vector3d(_top.x, _top.y, _top.z);
    }
}

namespace Autodesk.AdvanceSteel.ConstructionHelper
{
    public class Camera : Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
    }
}

namespace Autodesk.AdvanceSteel.BuildingStructure
{
    public class ModelViewObject : Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
    }
}
