/*
 * Defines the data records that the code serializes, exports and binds to WPF views. Exported
 * geometry is built from CECurve subclasses, which carry an RGB colour plus Normal and Perp
 * vectors. Those subclasses locate themselves with PointXYZ, VectorXYZ or AutoCAD Point3d values.
 * ElementDataFile gathers one list per shape kind, together with ElementData, SteelData and
 * Plant3DPartData records, and its Clear method empties it for reuse. Property customization nests
 * PropData inside CustomizedProps inside CustomizedPropsFile. TVDWGNode and UserProperties notify
 * bound views through RaisePropertyChanged, Translation takes its language from the registry when
 * it is built, and Plant3DPartData.SetProperties appends to earlier calls rather than replacing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using System.ComponentModel;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Media;
using System.Windows;
using Autodesk.AutoCAD.Windows;

using static EllaVio.HelperClasses.GeneralUtils;
using static EllaVio.HelperClasses.EllaVioGV;
using EllaVio.HelperClasses;

namespace EllaVio.Models
{
    /// <summary>
    /// Holds one property entry: its class name, property name, modified name and a list of xdata
    /// strings. The strings start empty and the list starts allocated, so readers need no null
    /// check on a new instance.
    /// </summary>
    [Serializable]
    public class PropData
    {
        public string ClassName { get; set; } = "";
        public string Property { get; set; } = "";
        public string ModifiedProperty { get; set; } = "";
        public List<string> XdataList = new List<string>();
        public PropData()
        {

        }
    }
    /// <summary>
    /// PropertyNames drops duplicate names, while DisplayedNames keeps order and duplicates;
    /// nothing here keeps the two in step.
    /// </summary>
    public class PropDataUinq
    {
        /// <summary>
        /// The HashSet uses the default string comparer, which is case-sensitive, so "Length" and
        /// "length" are kept as two separate names.
        /// </summary>
        public HashSet<string> PropertyNames { get; set; } = new HashSet<string>();
        public List<string> DisplayedNames { get; set; } = new List<string>();
        public PropDataUinq()
        {

        }
    }
    /// <summary>
    /// The outer level of the customization nesting. A file holds a tab type, a group name and a
    /// list of CustomizedProps, and each of those holds its own list of PropData.
    /// </summary>
    [Serializable]
    public class CustomizedPropsFile
    {
        public string TabType { get; set; } = "";
        /// <summary>
        /// New files start in "Group-1" unless a name is set.
        /// </summary>
        public string GroupName { get; set; } = "Group-1";
        public List<CustomizedProps> _CustomizedProps { get; set; } = new List<CustomizedProps>();
        public CustomizedPropsFile()
        {

        }
    }
    /// <summary>
    /// Name and OrignalName are independent strings that both start empty; nothing here copies one
    /// into the other.
    /// </summary>
    [Serializable]
    public class CustomizedProps
    {
        public string Name { get; set; } = "";
        public List<PropData> _PropData { get; set; } = new List<PropData>();
        public string OrignalName { get; set; } = "";
        public CustomizedProps()
        {

        }
    }
    /// <summary>
    /// Mat starts as identity, which leaves points unchanged if applied before a real transform is
    /// set.
    /// </summary>
    class SelectedEntity
    {
        /// <summary>
        /// Id starts as ObjectId.Null and IsBlock starts false, so an entry that was never filled
        /// refers to no drawing object.
        /// </summary>
        internal ObjectId Id { get; set; } = ObjectId.Null;
        internal Matrix3d Mat { get; set; } = Matrix3d.Identity;
        internal bool IsBlock { get; set; }
        public SelectedEntity()
        {

        }
    }

    //UI classes
    public class TVDWGNode : ViewModelBase
    {
        public TVDWGNode()
        {

        }

        /// <summary>
        /// Starts empty, so child nodes can be added without a null check.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TVDWGNode> Nodes { get; set; }
            = new System.Collections.ObjectModel.ObservableCollection<TVDWGNode>();



        /// <summary>
        /// Unlike IsSelected, the properties FullPath, Name, bIsDWG and ForeColor raise no
        /// PropertyChanged. A binding reads their value once and does not see later changes to it.
        /// </summary>
        public string FullPath { get; set; } = "";
        public string Name { get; set; } = "";
        /// <summary>
        /// This private auto-property is the backing store that IsSelected reads and writes.
        /// </summary>
        private bool _IsSelected { get; set; }
        public bool bIsDWG { get; set; }
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // Notifies only on a real change, so setting the same value again raises no
                // PropertyChanged.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        /// <summary>
        /// Brushes.Black is a shared frozen brush, so replace it rather than change its colour.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ForeColor { get; set; } = Brushes.Black;

    }
    /// <summary>
    /// Symbol stays "en" when the Language key is missing or the registry read throws.
    /// </summary>
    class Translation
    {
        internal string Symbol { get; set; } = "en";
        /// <summary>
        /// The properties name, nativeName and dir are never assigned here, so they stay null on
        /// every new instance.
        /// </summary>
        internal string name { get; set; }
        internal string nativeName { get; set; }
        internal string dir { get; set; }

        internal Translation()
        {
            try
            {
                // The value starts empty and is passed by ref so that ReadFromRegistry can fill
                // it. Symbol changes only when that call returns true.
                string value = "";
                if (ReadFromRegistry("Language", "Key", ref value))
                {
                    Symbol = value;
                }
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// Plain internal fields with no change notification. The strings start empty and EID starts as
    /// ObjectId.Null.
    /// </summary>
    class EntityData
    {
        internal string Name = "";
        internal string LongDescription = "";
        internal string Category = "";
        internal string LineNumber = "";
        internal ObjectId EID = ObjectId.Null;
        public EntityData()
        {

        }
    }
    /// <summary>
    /// Holds the same nine text values as UserProperties, but as plain fields that start empty and
    /// raise no notification. Nothing here copies values between the two classes.
    /// </summary>
    [Serializable]
    class UserProp
    {
        internal string ShortDescription = "";
        internal string LongDescription = "";
        internal string NominalDiameter = "";
        internal string Standard = "";
        internal string Material = "";
        internal string PressureClass = "";
        internal string Specification = "";
        internal string Weight = "";
        internal string Schedule = "";
        public UserProp()
        {
        }
    }
    /// <summary>
    /// Wraps the nine UserProp values in properties that raise PropertyChanged, so bound views
    /// refresh when a value changes.
    /// </summary>
    class UserProperties : ViewModelBase
    {
        /// <summary>
        /// Backing fields are set directly, so construction raises no PropertyChanged.
        /// </summary>
        internal UserProperties()
        {
            _ShortDescription = "";
            _LongDescription = "";
            _NominalDiameter = "";
            _Standard = "";
            _Material = "";
            _PressureClass = "";
            _Specification = "";
            _Weight = "";
            _Schedule = "";
        }



        /// <summary>
        /// Category and DisplayName, from System.ComponentModel, supply the group and caption that
        /// attribute-aware tools read. Only the first five properties carry them; PressureClass,
        /// Specification, Weight and Schedule carry neither.
        /// </summary>
        [Category("ShortDescription")]
        [DisplayName("Short Description")]
        internal string ShortDescription
        {
            get
            {
                return _ShortDescription;
            }
            set
            {
                // Each setter raises PropertyChanged only when the value differs, and the
                // remaining properties follow the same rule.
                if (_ShortDescription != value)
                {
                    _ShortDescription = value;
                    RaisePropertyChanged(() => ShortDescription);
                }
            }
        }

        [Category("LongDescription")]
        [DisplayName("Long Description")]
        internal string LongDescription
        {
            get
            {
                return _LongDescription;
            }
            set
            {
                // String != compares content, not reference. Assigning equal text held in a
                // different string instance therefore counts as no change. Assigning null over ""
                // does count as a change and is stored.
                if (_LongDescription != value)
                {
                    _LongDescription = value;
                    RaisePropertyChanged(() => LongDescription);
                }
            }
        }

        [Category("NominalDiameter")]
        [DisplayName("Nominal Diameter")]
        internal string NominalDiameter
        {
            get
            {
                return _NominalDiameter;
            }
            set
            {
                if (_NominalDiameter != value)
                {
                    _NominalDiameter = value;
                    RaisePropertyChanged(() => NominalDiameter);
                }
            }
        }


        [Category("Standard")]
        [DisplayName("Standard")]
        internal string Standard
        {
            get
            {
                return _Standard;
            }
            set
            {
                if (_Standard != value)
                {
                    _Standard = value;
                    RaisePropertyChanged(() => Standard);
                }
            }
        }

        [Category("Material")]
        [DisplayName("Material")]
        internal string Material
        {
            get
            {
                return _Material;
            }
            set
            {
                if (_Material != value)
                {
                    _Material = value;
                    RaisePropertyChanged(() => Material);
                }
            }
        }
        internal string PressureClass
        {
            get
            {
                return _PressureClass;
            }
            set
            {
                if (_PressureClass != value)
                {
                    _PressureClass = value;
                    RaisePropertyChanged(() => PressureClass);
                }
            }
        }

        internal string Specification
        {
            get
            {
                return _Specification;
            }
            set
            {
                if (_Specification != value)
                {
                    _Specification = value;
                    RaisePropertyChanged(() => Specification);
                }
            }
        }
        internal string Weight
        {
            get
            {
                return _Weight;
            }
            set
            {
                if (_Weight != value)
                {
                    _Weight = value;
                    RaisePropertyChanged(() => Weight);
                }
            }
        }
        internal string Schedule
        {
            get
            {
                return _Schedule;
            }
            set
            {
                if (_Schedule != value)
                {
                    _Schedule = value;
                    RaisePropertyChanged(() => Schedule);
                }
            }
        }
        /// <summary>
        /// The constructor sets these fields to "", so every getter returns an empty string rather
        /// than null until a setter stores something else.
        /// </summary>
        private string _ShortDescription;
        private string _LongDescription;
        private string _NominalDiameter;
        private string _Standard;
        private string _Material;
        private string _PressureClass;
        private string _Specification;
        private string _Weight;
        private string _Schedule;


    }

    /// <summary>
    /// Every value is 0 until set.
    /// </summary>
    [Serializable]
    public class BaseValues
    {
        /// <summary>
        /// The properties l1 and l2 differ from L1 and L2 only by case; C# treats them as separate
        /// properties with separate values.
        /// </summary>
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
    /// Base of every exported shape: an RGB colour plus two vectors that start at zero rather than
    /// null.
    /// </summary>
    [Serializable]
    public class CECurve
    {
        /// <summary>
        /// Red, Green and Blue are plain ints with no range check, so values outside 0 to 255 are
        /// stored as given. A new curve is 0,0,0.
        /// </summary>
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        /// <summary>
        /// Each instance allocates its own VectorXYZ for Normal and Perp, so two new curves never
        /// share a vector object.
        /// </summary>
        public VectorXYZ Normal { get; set; } = new VectorXYZ();
        public VectorXYZ Perp { get; set; } = new VectorXYZ();

    }

    [Serializable]
    public class CELine : CECurve
    {
        public CELine()
        {

        }
        /// <summary>
        /// Both points are null until assigned.
        /// </summary>
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    [Serializable]
    public class CEGrid : CECurve
    {
        public CEGrid()
        {

        }
        /// <summary>
        /// Same layout as CELine plus a Bubble string, all null until set. CEGrid derives from
        /// CECurve rather than CELine, so a CEGrid is not a CELine.
        /// </summary>
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string Bubble { get; set; }
    }

    [Serializable]
    public class CEArc : CECurve
    {
        public CEArc()
        {

        }
        public PointXYZ Pt1 { get; set; }
        public PointXYZ Pt2 { get; set; }
        public PointXYZ Pt3 { get; set; }

        public double Angle1 { get; set; }
        public double Angle2 { get; set; }


        /// <summary>
        /// The three points, two angles and the radius are stored independently. Nothing here
        /// derives CalculatedRadius from the points or checks that the values agree.
        /// </summary>
        public double CalculatedRadius { get; set; }
    }

    [Serializable]
    public class CECircle : CECurve
    {
        public CECircle()
        {

        }
        /// <summary>
        /// Center is null until set, unlike CEEllipse.Center, which is allocated at construction.
        /// </summary>
        public PointXYZ Center { get; set; }
        public double Radius { get; set; }
    }


    [Serializable]
    public class CEEllipse : CECurve
    {
        /// <summary>
        /// Each point starts at (0,0,0) through the PointXYZ default constructor, so a new ellipse
        /// never has a null point. The axes are stored as PointXYZ, not VectorXYZ.
        /// </summary>
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ MajorAxis { get; set; } = new PointXYZ();
        public PointXYZ MinorAxis { get; set; } = new PointXYZ();
        public CEEllipse()
        {
        }
        /// <summary>
        /// Both radii start at 0; nothing here ties them to the lengths of MajorAxis or MinorAxis.
        /// </summary>
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
    }
    [Serializable]
    public class CEPolyline : CECurve
    {
        public CEPolyline()
        {
            // Arcs and lines sit in separate lists, so this type does not keep the order of mixed
            // segments.
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
        }
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }

    }
    [Serializable]
    public class CEText : CECurve
    {
        public CEText()
        {

        }
        /// <summary>
        /// Point is null until set, while rotation and height start at 0.
        /// </summary>
        public PointXYZ Point { get; set; }
        public string Text { get; set; }
        public double rotation { get; set; }
        public double height { get; set; }

    }
    [Serializable]
    public class VectorXYZ
    {
        /// <summary>
        /// x, y and z keep the double default of 0, so this gives the same result as PointXYZ's
        /// explicit zeroing.
        /// </summary>
        public VectorXYZ()
        {

        }
        public VectorXYZ(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

    }
    [Serializable]
    public class PointXYZ
    {
        public PointXYZ()
        {
            x = 0;
            y = 0;
            z = 0;
        }
        public PointXYZ(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        /// <summary>
        /// Straight-line distance, the same in either direction; (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        public double DistanceTo(PointXYZ p)
        {
            // Both points are converted to AutoCAD Point3d so that Point3d.DistanceTo does the
            // calculation. A null p throws NullReferenceException when p.x is read.
            Point3d a = new Point3d(p.x, p.y, p.z);
            Point3d b = new Point3d(x, y, z);
            return a.DistanceTo(b);
        }
    }

    [Serializable]
    public class ElementDataFile
    {
        /// <summary>
        /// These four strings start empty, and Clear resets them to empty.
        /// </summary>
        public string RevitFile = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        public string _time = "";
        /// <summary>
        /// Every shape list starts allocated, so items can be added to a new file without any
        /// setup.
        /// </summary>
        public List<CELine> _Lines = new List<CELine>();
        public List<CEArc> _Arcs = new List<CEArc>();
        public List<CECircle> _Circles = new List<CECircle>();
        public List<CEEllipse> _Ellipses = new List<CEEllipse>();
        /// <summary>
        /// Splines are stored as polylines made of arcs and lines.
        /// </summary>
        public List<CEPolyline> _Splines = new List<CEPolyline>();
        public List<CEText> _Texts = new List<CEText>();
        public List<CEGrid> _Grids = new List<CEGrid>();
        public List<ElementData> _ElementDataCollection = new List<ElementData>();
        public List<SteelData> _SteelShapes = new List<SteelData>();
        /// <summary>
        /// Binary serialization skips this field, and field initializers do not run on
        /// deserialization, so it comes back null.
        /// </summary>
        [NonSerialized]
        public List<LINKo7Level> _Levels = new List<LINKo7Level>();
        public List<Plant3DPartData> _Plant3DPartDataCollection = new List<Plant3DPartData>();
        public ElementDataFile()
        {

        }
        /// <summary>
        /// The lists are cleared in place, so anything holding them sees them empty; _Levels is
        /// left as it is.
        /// </summary>
        public void Clear()
        {
            RevitFile = "";
            AcadFile = "";
            ProtoclID = "";
            _time = "";
            _Lines.Clear();
            _Arcs.Clear();
            _Circles.Clear();
            _Ellipses.Clear();
            _Splines.Clear();
            _Texts.Clear();
            _Grids.Clear();
            _ElementDataCollection.Clear();
            _SteelShapes.Clear();
            _Plant3DPartDataCollection.Clear();
        }
    }
    /// <summary>
    /// Groups a block name, an application name and the values read for them. Plant3DPartData keeps
    /// a list of these in XDATAListCol.
    /// </summary>
    public class XDATAList
    {
        public string BlockName { get; set; } = "";
        public string AppName { get; set; } = "";
        public List<string> PropValues { get; set; } = new List<string>();
    }
    [Serializable]
    public class Plant3DPartData : CECurve
    {
        public bool IsStructural { get; set; }
        public bool IsOnLockedLayer { get; set; }
        public bool IsPlant3d { get; set; }
        public bool IsBlock { get; set; }
        public double InsulationDiameter { get; set; }
        public double Transparency { get; set; }
        /// <summary>
        /// PropNames and PropValues are parallel: entry i of one belongs with entry i of the other.
        /// SetProperties depends on this, and so does any code that reads the pairs back.
        /// </summary>
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        /// <summary>
        /// Pairs keys[i] with vals[i] and appends to any entries already held; blank values are
        /// skipped, so PropNames and PropValues always grow together and stay the same length.
        /// </summary>
        public void SetProperties(StringCollection keys, StringCollection vals)
        {
            // keys.Count is read outside the try block, so a null keys collection throws to the
            // caller before any pair is added.
            for (int i = 0; i < keys.Count; i++)
            {
                try
                {
                    // A null value, or vals shorter than keys, throws here and only that pair is
                    // skipped. Example: keys {"A","PnPClassName","B"} with vals {"1","Pipe"," "}
                    // gives PropNames {"A","PnPClassName"}, PropValues {"1","Pipe"} and
                    // PnPClassName "Pipe".
                    if (vals[i].Trim().Length > 0)
                    {
                        // If keys[i] is null but the value is not blank, the pair is still added
                        // to both lists. keys[i].Equals then throws, and the catch skips only the
                        // PnPClassName check.
                        PropNames.Add(keys[i]);
                        PropValues.Add(vals[i]);
                        // Duplicate keys are all kept, and the last non-blank PnPClassName wins.
                        if (keys[i].Equals("PnPClassName"))
                        {
                            // string.Equals is ordinal and case-sensitive, so a key such as
                            // "pnpclassname" leaves PnPClassName unchanged.
                            PnPClassName = vals[i];
                        }
                    }
                }
                catch
                {
                    // Catching every exception lets the loop continue with the next index, so one
                    // bad pair never stops the rest.
                    ;
                }
            }
        }
        public string PnPClassName { get; set; } = "";
        /// <summary>
        /// StartPt and EndPt are AutoCAD Point3d structs, unlike the PointXYZ classes used by
        /// CELine, so assigning them copies the value.
        /// </summary>
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin;
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public string StructuralName { get; set; } = "";
        public string PnPGuid { get; set; } = "";
        public ObjectId ObjectId { get; set; } = ObjectId.Null;
        public string ExtendedType { get; set; } = "";
        public List<XDATAList> XDATAListCol = new List<XDATAList>();
        /// <summary>
        /// A copy of every value; the lists are the same lists, not copies of them.
        /// </summary>
        public Plant3DPartData Copy()
        {
            // MemberwiseClone copies value members such as Point3d, Matrix3d, ObjectId, bools and
            // doubles. The inherited Normal and Perp vectors are shared, so setting copy.Normal.x
            // = 1 also changes the original's Normal.x.
            return (Plant3DPartData)MemberwiseClone();
        }
    }
    [Serializable]
    public class ElementData : CECurve
    {
        /// <summary>
        /// Not serialized, so this is null after deserialization, while LevelName and
        /// LevelElevation are kept.
        /// </summary>
        [NonSerialized]
        public LINKo7Level level;
        /// <summary>
        /// Points, Arc, Circle, Ellipse, Polyline and Line stay null until set.
        /// </summary>
        public ElementData()
        {
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
            // HostUId and LevelName start empty. Name, FamilyName, FullPath, StructuralCodeName
            // and StructuralFamilyNameKey stay null until set.
            HostUId = "";
        }

        public string LevelName { get; set; } = "";
        public double LevelElevation { get; set; }
        public string HostUId { get; set; }
        public string Name { get; set; }

        public List<PointXYZ> Points { get; set; }
        /// <summary>
        /// Category starts at the zero value of BuiltInCategory, and EID, SpecType and the two
        /// structural ints start at 0.
        /// </summary>
        public BuiltInCategory Category { get; set; }
        public int EID { get; set; }

        public double Height { get; set; }
        public string FamilyName { get; set; }
        /// <summary>
        /// Stays -1 until a curve type is assigned.
        /// </summary>
        public int FamilyCurveType { get; set; } = -1;
        /// <summary>
        /// The Arcs and Lines lists exist alongside the single Arc and Line properties, and nothing
        /// here keeps the list form and the single form in step.
        /// </summary>
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
        public CEArc Arc { get; set; }
        public CECircle Circle { get; set; }
        public CEEllipse Ellipse { get; set; }
        public CEPolyline Polyline { get; set; }
        public CELine Line { get; set; }
        public string FullPath { get; set; }
        public int SpecType { get; set; }

        public string StructuralCodeName { get; set; }
        public string StructuralFamilyNameKey { get; set; }
        public int StructuralMaterialType1 { get; set; }
        public int StructuralSectionShape1 { get; set; }

    }
    [Serializable]
    public class SteelData : CECurve
    {
        public SteelData()
        {
        }

        public string Name { get; set; }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public long EID { get; set; }
        public string FullPath { get; set; }
        public string Materialcode { get; set; }
        public string MaterialStandard { get; set; }
        /// <summary>
        /// XAxis, YAxis and ZAxis start null, unlike the Normal and Perp vectors inherited from
        /// CECurve, which start as zero vectors.
        /// </summary>
        public VectorXYZ XAxis { get; set; }
        public VectorXYZ YAxis { get; set; }
        public VectorXYZ ZAxis { get; set; }
    }
    /// <summary>
    /// Holds a level name, its elevation and an AutoCAD layer name together. The strings start
    /// null, the elevation starts at 0, and the class is not marked Serializable.
    /// </summary>
    public class LevelLayerMapper
    {
        public string LevelName { get; set; }
        public double LevelElevation { get; set; }
        public string AcadLayer { get; set; }

    }
    public class IFCSurface
    {
        /// <summary>
        /// bIsVoid starts false, so a new surface is treated as solid until it is marked as a void.
        /// </summary>
        public bool bIsVoid { get; set; }
        /// <summary>
        /// Stays None until a surface type is assigned.
        /// </summary>
        public SurfaceType _surfaceType { get; set; } = SurfaceType.None;
    }
    public class IFCCylinder : IFCSurface
    {
        /// <summary>
        /// Radius starts at 0 and both end points start at the origin, so a new cylinder has zero
        /// length and zero size until its values are set.
        /// </summary>
        public double Radius { get; set; }
        public Autodesk.AutoCAD.Geometry.Point3d startPt { get; set; } = Autodesk.AutoCAD.Geometry.Point3d.Origin;
        public Autodesk.AutoCAD.Geometry.Point3d endPt { get; set; } = Autodesk.AutoCAD.Geometry.Point3d.Origin;
    }
}
