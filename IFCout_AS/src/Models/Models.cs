/*
 * Defines plain data carriers for exported drawing geometry and element data. The CE* curve
 * classes, ElementData, SteelData and Plant3DPartData inherit a colour and a normal/perpendicular
 * vector pair from CECurve. ElementDataFile gathers these into typed lists, and its Clear method
 * resets them together. Positions use the local PointXYZ and VectorXYZ types, while Feature,
 * ModelBody and IFCoutGrid use Advance Steel geometry and the IFC surface classes use AutoCAD
 * geometry. Plant3DPartData.SetProperties_Acad is the only member that reads outside state: it
 * copies the checked entries of EllaVioGV.PropertyList into its name and value lists.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using IFCout_AS.HelperClasses;


namespace IFCout_AS.Models
{
    #region ClassesFromServer

    /// <summary>
    /// Flat set of named double parameters. Every member starts at 0, and nothing here validates
    /// them or relates them to each other, so their meaning comes from the code that fills them.
    /// </summary>
    [Serializable]
    public class BaseValues
    {
        public double B1 { get; set; }
        public double B2 { get; set; }
        public double D1 { get; set; }
        public double D2 { get; set; }
        public double H1 { get; set; }
        public double H2 { get; set; }
        public double L { get; set; }
        public double LS { get; set; }
        public double OF { get; set; }
        public double W1 { get; set; }
        public double W2 { get; set; }
        public double DO { get; set; }
        public double HA { get; set; }
        public double LA { get; set; }
        public double D { get; set; }
        public double DISP { get; set; }
        public double D3 { get; set; }
        public double D4 { get; set; }
        public double L1 { get; set; }
        public double L2 { get; set; }
        public double L3 { get; set; }
        public double L4 { get; set; }
        public double A { get; set; }
        public double R { get; set; }
        public double DA { get; set; }
        public double l1 { get; set; }
        public double l2 { get; set; }
    }




    /// <summary>
    /// Common base for each serializable drawing item. Red, Green and Blue are separate ints with
    /// no range checks. Normal and Perp start as zero vectors rather than null, so derived objects
    /// can read them without a null test.
    /// </summary>
    [Serializable]
    public class CECurve
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public VectorXYZ Normal { get; set; } = new VectorXYZ();
        public VectorXYZ Perp { get; set; } = new VectorXYZ();
    }

    /// <summary>
    /// StartPt and EndPt have no initializer and stay null until assigned.
    /// </summary>
    [Serializable]
    public class CELine : CECurve
    {
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }
    /// <summary>
    /// Has the same end points as CELine plus the Bubble label; both points start null.
    /// </summary>
    [Serializable]
    public class CEGrid : CECurve
    {
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string Bubble { get; set; }
    }
    /// <summary>
    /// Three points, two angles and a radius are stored side by side. Nothing here computes
    /// CalculatedRadius or checks it against the points, so the code that fills an arc must keep
    /// them consistent.
    /// </summary>
    [Serializable]
    public class CEArc : CECurve
    {

        public PointXYZ Pt1 { get; set; }
        public PointXYZ Pt2 { get; set; }
        public PointXYZ Pt3 { get; set; }
        public double Angle1 { get; set; }
        public double Angle2 { get; set; }
        public double CalculatedRadius { get; set; }

    }
    /// <summary>
    /// Center starts null while Radius starts at 0.
    /// </summary>
    [Serializable]
    public class CECircle : CECurve
    {
        public PointXYZ Center { get; set; }

        public double Radius { get; set; }

    }
    /// <summary>
    /// Unlike the other curve types, every point member starts as a PointXYZ at the origin, so an
    /// unfilled ellipse reads as zero coordinates instead of null.
    /// </summary>
    [Serializable]
    public class CEEllipse : CECurve
    {
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ MajorAxis { get; set; } = new PointXYZ();
        public PointXYZ MinorAxis { get; set; } = new PointXYZ();
        public double MajorRadius { get; set; }

        public double MinorRadius { get; set; }
    }
    [Serializable]
    public class CEPolyline : CECurve
    {
        /// <summary>
        /// Creates empty segment lists so pieces can be appended at once. Arcs and lines are held
        /// in two separate lists, so the order in which arc and line pieces alternate along the
        /// polyline is not recorded here.
        /// </summary>
        public CEPolyline()
        {
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
        }
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
    }
    /// <summary>
    /// Point starts null; rotation and height are plain doubles with no unit conversion done here.
    /// </summary>
    [Serializable]
    public class CEText : CECurve
    {
        public PointXYZ Point { get; set; }
        public string Text { get; set; }
        public double rotation { get; set; }
        public double height { get; set; }
    }
    /// <summary>
    /// Mutable vector; the parameterless constructor leaves all three components at 0.
    /// </summary>
    [Serializable]

    public class VectorXYZ
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        public VectorXYZ() { }
        public VectorXYZ(double _x, double _y, double _z)
        {
            x = _x; y = _y; z = _z;
        }
    }

    [Serializable]
    public class PointXYZ
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        public PointXYZ()
        {
            x = 0;
            y = 0;
            z = 0;
        }
        public PointXYZ(double _x, double _y, double _z)
        {
            x = _x; y = _y; z = _z;
        }
        /// <summary>
        /// Converts both points to AutoCAD Point3d and returns their straight-line distance; for
        /// example, (0,0,0) to (3,4,0) gives 5. p must not be null.
        /// </summary>
        public double DistanceTo(PointXYZ p)
        {
            Point3d pt2 = new Point3d(p.x, p.y, p.z);
            Point3d pt1 = new Point3d(this.x, this.y, this.z);
            return pt2.DistanceTo(pt1);
        }
    }

        /// <summary>
        /// Container for one export. Each list holds one kind of item and starts empty, so callers
        /// can add to it without a null check.
        /// </summary>
        [Serializable]
    public class ElementDataFile 
    {
        public string RevitFile = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        public string _time = "";
        public List<CELine> _Lines = new List<CELine>();
        public List<CEArc> _Arcs = new List<CEArc>();
        public List<CECircle> _Circles = new List<CECircle>();
        public List<CEEllipse> _Ellipses = new List<CEEllipse>();
        public List<CEPolyline> _Splines = new List<CEPolyline>();
        public List<CEText> _Texts = new List<CEText>();
        public List<CEGrid> _Grids = new List<CEGrid>();

        public List<ElementData> _ElementDataCollection = new List<ElementData>();
        public List<SteelData> _SteelShapes = new List<SteelData>();
        public List<Plant3DPartData> _Plant3DPartDataCollection = new List<Plant3DPartData>();

        /// <summary>
        /// Excluded by formatters that honour [NonSerialized], so levels have to be rebuilt after
        /// loading. Clear also leaves this list as it is.
        /// </summary>
        [NonSerialized]
        public List<LINKo7Level> _Levels = new List<LINKo7Level>();
        public ElementDataFile() { }

        /// <summary>
        /// Empties each serialized list in place and resets the four strings to empty. References
        /// that other code holds to these lists therefore stay valid but become empty.
        /// </summary>
        public void Clear()
        {
            RevitFile = ""; AcadFile = ""; ProtoclID = ""; _time = "";
            
            _Lines.Clear(); _Arcs.Clear(); _Circles.Clear(); _Ellipses.Clear();
            _Splines.Clear(); _Texts.Clear(); _Grids.Clear(); _ElementDataCollection.Clear();
            _SteelShapes.Clear();  _Plant3DPartDataCollection.Clear();
        }
    }

    /// <summary>
    /// Holds one feature in Advance Steel coordinates. All points and vectors start as
    /// default-constructed values rather than null, and Tag1 starts empty.
    /// </summary>
    public class Feature
    {
        public eFilletTypes type { get; set; }
        public bool IsHole { get; set; }
        public double HoleDimOrXDist { get; set; }
        public double HoleDepthOrYDist { get; set; }
        public string Tag1 { get; set; } = "";

        public Autodesk.AdvanceSteel.Geometry.Point3d StartPt { get; set; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        public Autodesk.AdvanceSteel.Geometry.Point3d EndPt { get; set; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        public Autodesk.AdvanceSteel.Geometry.Point3d Center { get; set; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        
        public Autodesk.AdvanceSteel.Geometry.Point3d HoleOrigin { get; set; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
       
        public List<Autodesk.AdvanceSteel.Geometry.Point3d> FeaturesPts { get; set; } = new List<Autodesk.AdvanceSteel.Geometry.Point3d>();
        public Autodesk.AdvanceSteel.Geometry.Vector3d Normal { get; set; } = new Autodesk.AdvanceSteel.Geometry.Vector3d();
        public Autodesk.AdvanceSteel.Geometry.Vector3d PerpVector { get; set; } = new Autodesk.AdvanceSteel.Geometry.Vector3d();
    }

    public class PolyFaces
    {
        public List<int> Indices { get; set; } = new List<int>();
        public int NumVertices { get; set; }
    }   
    /// <summary>
    /// Holds a body in two forms side by side: vertex and face arrays in Advance Steel types, and a
    /// list of point lists in AutoCAD types. None of the three is initialized here, so each is null
    /// until assigned, and UsePolyFaces starts false.
    /// </summary>
    public class ModelBody
    {
        public Autodesk.AdvanceSteel.Geometry.Point3d[] vertices { get; set; }
        public Autodesk.AdvanceSteel.Modeler.ModelerBody.FaceInfo[] faces { get; set; }
        public bool UsePolyFaces { get; set; }
        public List<List<Autodesk.AutoCAD.Geometry.Point3d>> PolyFaces { get; set; }

    }
    /// <summary>
    /// The axis lists and tag lists all start empty. Nothing here keeps TagsU the same length as
    /// uAxes, or TagsV the same length as vAxes.
    /// </summary>
    public class IFCoutGrid
    {
        public Autodesk.AdvanceSteel.Geometry.Point3d Origin { get; set; }
        public List<Autodesk.AdvanceSteel.Geometry.Curve3d> uAxes = new List<Autodesk.AdvanceSteel.Geometry.Curve3d>();//List of U-axes
        public List<Autodesk.AdvanceSteel.Geometry.Curve3d> vAxes = new List<Autodesk.AdvanceSteel.Geometry.Curve3d>();//List of V-axes
        public List<string> TagsU { get; set; } = new List<string>(); //List of Tags for Uaxes
        public List<string> TagsV { get; set; } = new List<string>(); //List of Tags for Vaxes
    }


    /// <summary>
    /// Groups string values under one application name; AppName starts empty and PropValues starts
    /// as an empty list.
    /// </summary>
    public class XDATAList
    {
        public string AppName { get; set; } = "";
        public List<string> PropValues { get; set; } = new List<string>();
    }

    /// <summary>
    /// Per-part record whose Mat starts as the identity matrix, so an unset transform leaves
    /// coordinates unchanged. PropNames and PropValues are kept index-aligned by
    /// SetProperties_Acad, which adds to both at once.
    /// </summary>
    [Serializable]
    public class Plant3DPartData : CECurve
    {
        public ObjectId ObjectId { get; set; } = ObjectId.Null;
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public List<string> propDisplayKeys { get; set; } = new List<string>();
        public List<Feature> Features { get; set; } = new List<Feature>();
        public string Mark { get; set; } = "";
        public string PnPClassName { get; set; } = "";
        public string StructuralName { get; set; } = "";
        /// <summary>
        /// Unlike the other lists, this field has no initializer and is null until assigned.
        /// </summary>
        public List<ModelBody> modelbodies;
        public Autodesk.AdvanceSteel.Geometry.Point3d Origin { get; set; }
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public string Category { get; set; } = "";
        public string PreRole { get; set; } = "";
        public string PureRole { get; set; } = "";
        public string RoleDescription { get; set; } = "";
        public string ExtendedType { get; set; } = "";
        public string PnPGuid { get; set; } = "";
        public double InsulationDiameter { get; set; }
        public double Transparency { get; set; }
        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }
        public bool IsBlock { get; set; }
        
        public List<XDATAList> XDATAListCol = new List<XDATAList>();


        /// <summary>
        /// Appends the Name and Value of each checked Topic in the shared EllaVioGV.PropertyList,
        /// in list order. The lists are not cleared first, so calling this twice duplicates every
        /// entry. With nothing checked, both lists are left as they were.
        /// </summary>
        public void SetProperties_Acad()
        {
            foreach (Topic t in EllaVioGV.PropertyList)
            {
                if (t.IsChecked)
                {
                    PropNames.Add(t.Name);
                    PropValues.Add(t.Value);
                }
            }
        }
    }
    

    [Serializable]
    public class ElementData : CECurve
    {
        /// <summary>
        /// Starts Arcs and Lines as empty lists and HostUId as empty. Points, Name and the
        /// single-curve members stay null.
        /// </summary>
        public ElementData()
        { Arcs = new List<CEArc>(); Lines = new List<CELine>(); HostUId = ""; }

        /// <summary>
        /// Kept out of serialization like ElementDataFile._Levels; LevelName and LevelElevation
        /// below are ordinary serialized members.
        /// </summary>
        [NonSerialized]
         public LINKo7Level level;

        public string LevelName { get; set; } = "";
        public double LevelElevation { get; set; }
        public string HostUId { get; set; }
        public string Name { get; set; }
        public List<PointXYZ> Points { get; set; }
        public IFCout_AS.HelperClasses.BuiltInCategory Category { get; set; }
        public int EID { get; set; }
        public double Height { get; set; }
        public string FamilyName { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, so an unset value can be told apart from a real 0.
        /// </summary>
        public int FamilyCurveType { get; set; } = -1;
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
        public CEArc Arc { get; set; }
        public CECircle Circle { get; set; }
        public CEEllipse Ellipse { get; set; }
        public CEPolyline Polyline { get; set; }
        public CELine Line { get; set; }
        public string FullPath { get; set; }
        public int SpecType { get; set; }


        
        //For StructuralSteelFramework
        public string StructuralCodeName { get; set; }
        public string StructuralFamilyNameKey { get; set; }
        public int StructuralMaterialType1 { get; set; }
        public int StructuralSectionShape1 { get; set; }
    }

    /// <summary>
    /// EID is a long here but an int in ElementData. The start and end points and the three axis
    /// vectors start null.
    /// </summary>
    [Serializable]
    public class SteelData : CECurve
    {
        public SteelData() { }
        public string Name { get; set; }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public long EID { get; set; }
        public string FullPath { get; set; }

        public string Materialcode { get; set; }
        public string MaterialStandard { get; set; }

        public VectorXYZ XAxis { get; set; }
        public VectorXYZ YAxis { get; set; }
        public VectorXYZ ZAxis { get; set; }
    }

    #endregion

    #region IFCClasses

    /// <summary>
    /// Base for IFC surface descriptions. _surfaceType starts at SurfaceType.None and bIsVoid at
    /// false, so derived objects must set the type themselves.
    /// </summary>
    public class IFCSurface
    {
        public SurfaceType _surfaceType { get; set; } = SurfaceType.None;
        public bool bIsVoid { get; set; }
    }

    /// <summary>
    /// The axis end points are AutoCAD Point3d values that start at the origin, so an unset
    /// cylinder has zero length.
    /// </summary>
    public class IFCCylinder : IFCSurface
    {
        public double Radius { get; set; }
        public Point3d startPt { get; set; } = Point3d.Origin;
        public Point3d endPt { get; set; } = Point3d.Origin;
    }
    /// <summary>
    /// AxisOfSymmetry and ReferenceAxis both start as the X axis, so a caller that sets only one
    /// leaves them parallel. The PointXYZ members start at the origin rather than null.
    /// </summary>
    public class IFCCone : IFCSurface
    {
        public double Length { get; set; }
        public double LowerBound { get; set; }
        public double HalfAngle { get; set; }
        public Point3d BaseCenter { get; set; } = Point3d.Origin;
        public double Radius { get; set; }
        public Point3d Apex { get; set; } = Point3d.Origin;
        public Vector3d AxisOfSymmetry { get; set; } = Vector3d.XAxis;
        public Vector3d ReferenceAxis { get; set; } = Vector3d.XAxis;
        
        public double totlaleng { get; set; }
        public PointXYZ conebase { get; set; } = new PointXYZ ();
        public double apexLength { get; set; }
        public PointXYZ pt1 { get; set; } = new PointXYZ();
        public PointXYZ pt3 { get; set; } = new PointXYZ();
        public PointXYZ pt4 { get; set; } = new PointXYZ();
    }

    #endregion
}
