/*
 * Builds IFC geometry and property entities for one exported part at a time inside the GeometryGym
 * database _db. Primitive shapes such as cones, tori, spheres, cylinders, half cylinders,
 * tessellated faces, NURBS surface curves and text are turned into IFC representation items. Their
 * points are shared through the _pi lookup, and AddShape wraps each item in a Body shape
 * representation appended to ShapeArray, coloured from _currentPart when colour display is on. The
 * property methods read the parallel name and value lists of _currentPart and relate property sets
 * to an element, either one set per tag or customised groups in Tabbed mode. The Set* methods
 * store options first, and _currentPart, ShapeArray and _pi are read by the later geometry and
 * property calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GeometryGym.Ifc;
using GeometryGym.STEP;
using System.Windows.Media.Animation;

namespace IFCoutCommon
{
    /// <summary>
    /// Holds the export options and the per-part state (_db, _currentPart, ShapeArray, _pi) that
    /// the geometry and property methods read and write. Most fields are protected or internal and
    /// are filled either by the small setters below or directly.
    /// </summary>
    class IFCGenerator
    { //length的单位为毫米
       
        
        /// <summary>
        /// When true, AddShape and AddShapeAll style each item from the part colour, but only if at
        /// least one of Red, Green and Blue is above zero.
        /// </summary>
        protected bool m_bShowColor;
        
        /// <summary>
        /// CreateText builds its font model name from this count, so a value of 3 gives the name
        /// "3_x".
        /// </summary>
        protected int _iNumAdded = 0;
        protected List<List<PointXYZ>> AllPoints;
        protected List<int> AllPointsIndexes;
        protected List<IfcCartesianPoint> cartpts;
        protected Dictionary<int, IfcCartesianPoint> pointsDict;
        private IfcUtils_ADVS _IfcUtils_ADVS;
        private IfcUtils _IfcUtils;
       
        /// <summary>
        /// Chooses the helper that Set creates: 0 selects IfcUtils and any other value selects
        /// IfcUtils_ADVS.
        /// </summary>
        private int _imode;
        protected bool _IsQuazi = false;
        
        /// <summary>
        /// SetFacesFromNurbSurface sets this to Curve3D for every curve it adds. AddShape takes its
        /// representation type from its own stype argument instead.
        /// </summary>
        protected ShapeRepresentationType shaprep = ShapeRepresentationType.Tessellation;
        
        private string _sFile = "";

        protected double PI = 3.14159265358979323846;

        /// <summary>
        /// The part being exported. Its colour, transparency, GUID, XDATA and the
        /// PropNames/PropValues lists, matched by index, feed the colour and property methods.
        /// </summary>
        protected Plant3DPartData _currentPart = new Plant3DPartData();

        /// <summary>
        /// Database that receives every entity created here, either through constructors that take
        /// it or through the entities passed in.
        /// </summary>
        protected DatabaseIfc _db;
        protected IfcProductDefinitionShape _rep;

        protected IfcBuilding _building;
        protected IfcProject _project;

        internal int _iCounter = 0;
        private int NumOFEntities = 0;
        /// <summary>
        /// Collects the shape representations made by AddShape, AddShapeAll and CreateText1. While
        /// it is null, AddShape and AddShapeAll drop their items without error.
        /// </summary>
        protected List<IfcShapeRepresentation> ShapeArray;

        protected ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        public string csMessage = "";
        
        /// <summary>
        /// Representation type that ExportHalfCylinder passes to AddShape for its revolved solid.
        /// </summary>
        protected string SolidModel = "SweptSolid";

        /// <summary>
        /// Decimal places used by Prec, so 0.1234567 becomes 0.12346.
        /// </summary>
        protected int RoundVal = 5;
        /// <summary>
        /// Incremented once for each shape representation that AddShape or AddShapeAll creates.
        /// </summary>
        protected int identifier = 1; //used for shape identifiers
        protected bool _bCombineSolids = false;
        protected List<IfcSolidModel> _AllSolidsUnion;
        protected List<IfcSolidModel> _AllSolidsSubtract;
        protected IfcAdvancedBrep _PlanesAdvancedBrep = null;
        protected StringCollection entNames;

        protected const string CurrentVersion = "IFCout / IFCout Cloud version 2025.02.19";

        /// <summary>
        /// SetFilePath writes this field, while Set keeps its path in _sFile and hands that one to
        /// the helper it creates.
        /// </summary>
        protected string sFile = "";

        protected IFCUnits _IFCUnits = IFCUnits.Millimetre;

        /// <summary>
        /// SetColor reads the insulation flag and the RED, GREEN and BLUE values from this object
        /// when a part is transparent.
        /// </summary>
        protected BrepSimpleClone _brepSimpleClone = new BrepSimpleClone();

        protected bool _SetUsecustomProps = false;
      
        /// <summary>
        /// When true, AddCustomProps and AddAllProps skip every property whose trimmed value is
        /// empty.
        /// </summary>
        private bool _bExportWithValueOnly = false;

        /// <summary>
        /// Set by SetColor to true when it takes the transparent insulation path and to false
        /// otherwise.
        /// </summary>
        private bool isinsilation = false;

        internal IFCGenerator()
        {
        }

        internal void ReduceFileSize(bool bval)
        {
            _bReduceFileSize = bval;
        }
        /// <summary>
        /// Defaults to true until ReduceFileSize changes it.
        /// </summary>
        bool _bReduceFileSize = true;
        internal int GetCount()
        {
            return _iCounter;
        }

        /// <summary>
        /// Stores the path in sFile only. The helpers created by Set keep using the path stored in
        /// _sFile.
        /// </summary>
        internal void SetFilePath(string s)
        {
            sFile = s;
        }

        /// <summary>
        /// Uses Math.Round to RoundVal places with the default midpoint rule of Math.Round, e.g.
        /// 2.718281828 becomes 2.71828.
        /// </summary>
        protected double Prec(double d)
        {
            return Math.Round(d, RoundVal);
        }

        /// <summary>
        /// Rounds each component separately and returns a new vector, leaving the argument
        /// unchanged.
        /// </summary>
        protected VectorXYZ PrecV(VectorXYZ vec)
        {
            return new VectorXYZ(Prec(vec.x), Prec(vec.y), Prec(vec.z));
        }

        /// <summary>
        /// Returns a fixed 15 whatever the state of the generator.
        /// </summary>
        protected int GetNumPoints()
        {
            return 15;
        }

        internal void SetExportWithValueOnly(bool b)
        {
            _bExportWithValueOnly = b;
        }

        internal void SetUsecustomProps(bool b)
        {
            _SetUsecustomProps = b;
        }
        /// <summary>
        /// When true, the property methods add a LAYER entry read through
        /// _currentPart.Find("LAYER") and a Color entry that joins Red, Green and Blue with commas.
        /// </summary>
        protected bool _bExportLayer = false;
        internal void SetExportLayer(bool b)
        {
            _bExportLayer = b;
        }
        /// <summary>
        /// Component, the default, names the property set after the part tag. In Tabbed mode a
        /// non-empty _customProps sends SetProperties to the customised groups instead; otherwise a
        /// non-empty _GroupTabName names the set.
        /// </summary>
        ExportedPropertyMode _ExportedPropertyMode = ExportedPropertyMode.Component;
        internal void SetExportedPropertyMode(ExportedPropertyMode mode)
        {
            _ExportedPropertyMode = mode;
        }
        /// <summary>
        /// Name of the single property set in any mode other than Component, used only when it is
        /// not empty.
        /// </summary>
        internal string _GroupTabName = "";
        internal void SetGroupTabName(string sname)
        {
             _GroupTabName = sname;
        }

        /// <summary>
        /// Customised groups for Tabbed mode. A group whose OrignalName is ALL applies to every
        /// tag, the others match a tag ignoring case, and groups with no _PropData are skipped.
        /// </summary>
        List<CustomizedProps> _customProps = new List<CustomizedProps>();
        /// <summary>
        /// Stores the list reference as given. A null list is allowed, and SetProperties then takes
        /// its normal single-set path.
        /// </summary>
        internal void SetcustomProps(List<CustomizedProps> customProps)
        {
            _customProps = customProps;
        }
        internal List<Feature> _uFeatures = new List<Feature>();
        internal List<Feature> _vFeatures = new List<Feature>();
        /// <summary>
        /// Keeps both list references as passed; the lists are not copied.
        /// </summary>
        internal void SetFeatures(List<Feature> uFeatures, List<Feature> vFeatures)
        {
            _uFeatures = uFeatures;
            _vFeatures = vFeatures;
        }

        internal void SetNumOFEntities(int num)
        {
            NumOFEntities = num;
        }

        internal void SetQuazi(bool b)
        {
            _IsQuazi = b;
        }
        /// <summary>
        /// Builds a text literal placed at origin with refDirection as its X direction, styles it
        /// with a fixed font model named XX at size 15, and appends a Text representation to
        /// ShapeArray. This differs from CreateText, which makes a standalone annotation.
        /// </summary>
        protected void CreateText1(string text, IfcCartesianPoint origin, IfcDirection refDirection)
        {
            IfcAxis2Placement3D textPlacement = new IfcAxis2Placement3D(origin);
            textPlacement.Location = origin;
            // Only RefDirection is set, so the placement's Axis stays unset here.
            textPlacement.RefDirection = refDirection;

            IfcTextLiteral literal = new IfcTextLiteral(text, textPlacement, IfcTextPath.LEFT);
            List<string> fontfamily = new List<string>();
            fontfamily.Add("Arial Black");
            IfcTextStyle shapestyle = new IfcTextStyle(new IfcTextStyleFontModel(_db, "XX", fontfamily, new IfcPositiveLengthMeasure(15.0)));
            // The styled item is created only for its effect in _db; no reference to it is kept.
            new IfcStyledItem(literal, shapestyle);
            IfcShapeRepresentation shape = new IfcShapeRepresentation(literal, ShapeRepresentationType.Text);
            ShapeArray.Add(shape);

        }


        /// <summary>
        /// Makes an IfcAnnotation of type TEXT under _building rather than adding a shape to
        /// ShapeArray. The text normal becomes the placement Z axis, and the planar extent takes
        /// the text height and twice the height, so a height of 2.5 gives 2.5 by 5, anchored bottom
        /// left.
        /// </summary>
        protected void CreateText(CEText txt)
        {
            string text = txt.Text;
            IfcCartesianPoint origin = new IfcCartesianPoint(_db, txt.Point.x, txt.Point.y, txt.Point.z);
            IfcDirection refDirection = new IfcDirection(_db, txt.Normal.x, txt.Normal.y, txt.Normal.z);

            IfcAxis2Placement3D textPlacement = new IfcAxis2Placement3D(origin);
            textPlacement.Location = origin;
            textPlacement.Axis = refDirection;
            double val = txt.height;

            IfcPlanarExtent extent = new IfcPlanarExtent(_db, val, val * 2);
            IfcTextLiteralWithExtent literal = new IfcTextLiteralWithExtent(text, textPlacement, IfcTextPath.LEFT,
                extent, IfcBoxAlignment.BOTTOM_LEFT);
            List<string> fontfamily = new List<string> { "Arial", "sans-serif" };

            // Both the font size and the extent come from txt.height, and the style is bold and
            // normal.
            IfcTextStyle shapestyle = new IfcTextStyle(new IfcTextStyleFontModel(_db, _iNumAdded.ToString() + "_x", fontfamily, new IfcLengthMeasure(txt.height)) { FontWeight = "bold", FontStyle = "normal" });
            new IfcStyledItem(literal, shapestyle);
            IfcProductDefinitionShape rep = new IfcProductDefinitionShape(new IfcShapeRepresentation(literal, ShapeRepresentationType.Text));


            // Created with _building as host and no object placement. Only Name and PredefinedType
            // are set afterwards, and the reference is not kept.
            IfcAnnotation annotation = new IfcAnnotation(_building, null, rep);
            annotation.Name = text;
            annotation.PredefinedType = IfcAnnotationTypeEnum.TEXT;

        }

        /// <summary>
        /// Writes one property set, named after PnPClassName, holding each name in PropNames whose
        /// value at the same index exists and is not blank. For example, names A, B, C with values
        /// "1" and "  " give a set containing only A. Any exception while the set is built is
        /// swallowed, so the element may end up with no set.
        /// </summary>
        protected void SetProperties(IfcElement ps)
        {
            string sName1 = _currentPart.PnPClassName;
            int index = 0;


            List<IfcProperty> props = new List<IfcProperty>();
            foreach (string s in _currentPart.PropNames)
            {
                if (_currentPart.PropValues.Count > index &&
                    _currentPart.PropValues[index].Trim().Length > 0)
                {
                    string sValue = _currentPart.PropValues[index];
                    // A 151-character value is cut to its first 149 characters, while a value of
                    // exactly 150 characters is kept whole.
                    if (_currentPart.PropValues[index].Length > 150)
                    {
                        sValue = _currentPart.PropValues[index].Substring(0, 149);
                    }
                    props.Add(new IfcPropertySingleValue(_db, s, sValue));
                }
                index++;
            }
            try
            {
                // No set is made when every value is blank, so the LAYER and Color entries are not
                // written either.
                if (props.Count > 0)
                {
                    IfcPropertySet ifcProps = new IfcPropertySet(sName1, props);
                    if (_bExportLayer)
                    {
                        ifcProps.AddProperty(new IfcPropertySingleValue(_db, "LAYER", _currentPart.Find("LAYER")));
                        ifcProps.AddProperty(new IfcPropertySingleValue(_db, "Color", _currentPart.Red.ToString() + "," + _currentPart.Green.ToString() + "," + _currentPart.Blue.ToString()));
                    }
                    new IfcRelDefinesByProperties(ps, ifcProps);
                }
            }
            catch { }
            return;
        }
        /// <summary>
        /// Adds a ClassName property holding tag1 to every set in the group when the group's Name
        /// equals tag1 with exact case. The test does not depend on i1, so either all of the
        /// group's sets get the property or none does.
        /// </summary>
        void SetOneCustomizedGroup(CustomizedProps groupcustomprop, string tag1)
        {
            for (int i1 = 0; i1 < groupcustomprop.groupProps.Count; i1++)
            {
                IfcPropertySet iprop = groupcustomprop.groupProps[i1];
                if (groupcustomprop.Name.Equals(tag1))
                {
                    iprop.AddProperty(new IfcPropertySingleValue(_db, "ClassName", tag1));
                }
            }
          
        }
        /// <summary>
        /// For each requested property, finds the first part property whose trimmed name equals the
        /// trimmed requested name and writes its trimmed value. Requested names missing from the
        /// part are skipped, and later duplicates in PropNames are ignored. PropValues needs an
        /// entry at every matched index.
        /// </summary>
        private void AddCustomProps(List<PropData> _PropData, IfcPropertySet iprop)
        {
            for (int i = 0; i < _PropData.Count; i++)
            {
                string currentprop = _PropData[i].Property;
                // A property renamed in the settings is written under its new name.
                string name = _PropData[i].ModifiedProperty.Length > 0 ? _PropData[i].ModifiedProperty : currentprop;
                for (int j = 0; j < _currentPart.PropNames.Count; j++)
                {
                    if (_currentPart.PropNames[j].Trim().Equals(currentprop.Trim()))
                    {
                        string value = _currentPart.PropValues[j].Trim();
                        // In value-only mode an empty trimmed value writes nothing. Otherwise the
                        // property is written even when it is empty.
                        if (_bExportWithValueOnly)
                        {
                            if (value.Length > 0)
                            {
                                iprop.AddProperty(new IfcPropertySingleValue(_db, name, value));
                            }
                        }
                        else
                        {
                            iprop.AddProperty(new IfcPropertySingleValue(_db, name, value));
                        }
                        break;
                    }
                }
            }
        }

    /// <summary>
    /// Copies every part property except LAYER, in any case, into iprop, and for some tags uses a
    /// value as the element name: SPECIALPART takes BLOCK NAME, PLATE and BOLT take NAME, BEAM
    /// takes BOM: NAME. Comparisons ignore case, and a later match overwrites an earlier name.
    /// Indexes beyond PropValues are skipped, as are blank values in value-only mode.
    /// </summary>
    private void AddAllProps(IfcPropertySet iprop, string tag, IfcElement ps, bool bSP)
    {
            for (int j = 0; j < _currentPart.PropNames.Count; j++)
            {
                string currentprop = _currentPart.PropNames[j];
                if (currentprop.ToUpper().Equals("LAYER"))
                {
                    continue;
                }
                if (_currentPart.PropValues.Count <= j)
                    continue;
              
                {
                    if (_bExportWithValueOnly)
                    {
                        if (_currentPart.PropValues[j].Trim().Length == 0)
                        {
                            continue;
                        }
                    }
                }
                {
                    string value = _currentPart.PropValues[j];

                    // Values longer than 150 characters keep their first 149, the same cut as in
                    // SetProperties(IfcElement).
                    if (value.Length > 150)
                    {
                        value = _currentPart.PropValues[j].Substring(0, 149);
                    }
                        if (bSP)
                        {
                            if (currentprop.ToUpper().Equals("BLOCK NAME"))
                            {
                                ps.Name = value;
                            }
                        }
                        if (tag.ToUpper().Equals("PLATE"))
                        {
                            if (currentprop.ToUpper().Equals("NAME"))
                            {
                                ps.Name = value;
                            }
                        }
                        // For a PLATE the BOM: NAME property is left out of the set entirely; the
                        // continue skips the writes below.
                        if (tag.ToUpper().Equals("PLATE"))
                        {
                            if (currentprop.ToUpper().Equals("BOM: NAME"))
                            {
                                continue;
                            }
                        }
                        if (tag.ToUpper().Equals("BEAM"))
                        {
                            if (currentprop.ToUpper().Equals("BOM: NAME"))
                            {
                                ps.Name = value;
                            }
                        }
                    if (tag.ToUpper().Equals("BOLT"))
                    {
                        if (currentprop.ToUpper().Equals("NAME"))
                        {
                            ps.Name = value;
                        }
                    }
                    // Names starting with WSA_ or "WSA " in any case are written with underscores
                    // turned into spaces and their original case kept, so wsa_part_id becomes "wsa
                    // part id"; other names are written unchanged.
                    if (currentprop.ToUpper().StartsWith("WSA_") || currentprop.ToUpper().StartsWith("WSA "))
                    {
                        string currentProp1 = currentprop.Replace("_", " ");
                        if (currentprop.Contains("ID"))
                        {
                            iprop.AddProperty(new IfcPropertySingleValue(_db, currentProp1, value));
                        }
                        else
                        {
                            iprop.AddProperty(new IfcPropertySingleValue(_db, currentProp1, value));
                        }
                    }
                    else
                    {
                        iprop.AddProperty(new IfcPropertySingleValue(_db, currentprop, value));
                    }
                
                }
            
        }
    }
        /// <summary>
        /// Adds LAYER and the Color string to iprop only when layer export is on, and ps is not
        /// used. For Red 255, Green 128 and Blue 0 the Color value is "255,128,0".
        /// </summary>
        private void SetAutoCADProp(IfcElement ps, IfcPropertySet iprop)
        {
            if (_bExportLayer)
            {
                iprop.AddProperty(new IfcPropertySingleValue(_db, "LAYER", _currentPart.Find("LAYER")));
                iprop.AddProperty(new IfcPropertySingleValue(_db, "Color", _currentPart.Red.ToString() +
                     "," + _currentPart.Green.ToString() + "," + _currentPart.Blue.ToString()));
            }
        }
        /// <summary>
        /// Returns the stored helper or null. The setter assigns only when the new value differs
        /// from the stored one.
        /// </summary>
        internal IfcUtils_ADVS IfcUtils_ADVS
        {
            get
            {
                if(_IfcUtils_ADVS != null)
                {
                    return _IfcUtils_ADVS;
                }
                return null;
            }
            set
            {
                if(_IfcUtils_ADVS != value)
                {
                    _IfcUtils_ADVS = value;
                }
            }
        }
        /// <summary>
        /// Same get and set pattern as IfcUtils_ADVS, for the mode-0 helper.
        /// </summary>
        internal IfcUtils IfcUtils
        {
            get
            {
                if (_IfcUtils != null)
                {
                    return _IfcUtils;
                }
                return null;
            }
            set
            {
                if (_IfcUtils != value)
                {
                    _IfcUtils = value;
                }
            }
        }
        /// <summary>
        /// Stores the mode, file and release, then creates exactly one helper: IfcUtils for mode 0,
        /// IfcUtils_ADVS otherwise, leaving the other helper as it was. The colour flag and units
        /// go only to the new helper; m_bShowColor is not changed here.
        /// </summary>
        internal void Set(int imode, ReleaseVersion release, string sFile, bool bShowColor, IFCUnits units)
        {
            _imode = imode;
            _sFile = sFile;
            _ReleaseVersion = release;
            if(_imode == 0)
            {
                _IfcUtils = new IfcUtils(_ReleaseVersion, _sFile, bShowColor, units);
            }
            else
            {
                _IfcUtils_ADVS = new IfcUtils_ADVS(_ReleaseVersion, _sFile, bShowColor, units);
            }
        }
        /// <summary>
        /// Coordinates are rounded to 5 decimals only for the lookup in _pi, so 10.0000049 matches
        /// a stored 10.0 and shares its point entity. On a miss a new point is made from the
        /// unrounded coordinates and is not added to _pi; with no _pi every call misses.
        /// </summary>
        protected void GetPointFromList(ref IfcCartesianPoint cpt, PointXYZ pt0)
        {
            Point3D ptData = new Point3D(Math.Round(pt0.x, 5), Math.Round(pt0.y, 5), Math.Round(pt0.z, 5));
            int index = _pi?.FindIndex(ptData) ?? -1;

            if (index != -1)
            {
                cpt = _pi.UniquePoints[index];
            }
            else
            {
                cpt = new IfcCartesianPoint(_db, pt0.x, pt0.y, pt0.z);
            }
        }
        /// <summary>
        /// Same lookup and fallback as GetPointFromList.
        /// </summary>
        protected void GetPointFromListAll(ref IfcCartesianPoint cpt, PointXYZ pt0)
        {
            Point3D ptData = new Point3D(Math.Round(pt0.x, 5), Math.Round(pt0.y, 5), Math.Round(pt0.z, 5));
            int index = _pi?.FindIndex(ptData) ?? -1;

            if (index != -1)
            {
                cpt = _pi.UniquePoints[index];
            }
            else
            {
                cpt = new IfcCartesianPoint(_db, pt0.x, pt0.y, pt0.z);
            }
        }
        /// <summary>
        /// Returns the solid from CreateTorus, or null when that returns null or throws, so callers
        /// get null instead of an exception.
        /// </summary>
        protected IfcSolidModel DoSingleTorus(IFCTorus cy)
        {
            try
            {
                IfcRevolvedAreaSolid revSolid = CreateTorus(cy);
                if (revSolid != null)
                {
                    return revSolid;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the solid from CreateCone, or null when the cone is too short or construction
        /// throws.
        /// </summary>
        protected IfcSolidModel DoSingleCone(IFCCone cy)
        {
            try
            {
                IfcRevolvedAreaSolid revSolid = CreateCone(cy);

                if (revSolid != null)
                {
                    return revSolid;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
       /// <summary>
       /// The profile polyline is revolved by angle, a full 2 pi unless given, about the local X
       /// axis. zaxis becomes the placement Axis and xaxis its RefDirection, and the origin pt1 is
       /// rounded first.
       /// </summary>
       protected  IfcRevolvedAreaSolid GetRevolvedSolid(VectorXYZ xaxis, VectorXYZ zaxis, List<PointXYZ> Profile, PointXYZ pt1, double angle = 2 * Math.PI)
        {

            // Every profile vertex goes through the point lookup, so a vertex equal to a stored
            // point after rounding reuses that entity.
            List<IfcCartesianPoint> Points = new List<IfcCartesianPoint>();
            foreach (PointXYZ pt in Profile)
            {
                IfcCartesianPoint cpt = null;
                GetPointFromList(ref cpt, new PointXYZ(pt.x, pt.y, pt.z));
                Points.Add(cpt);
            }


            // Direction components are rounded with Prec, so 0.99999999 becomes 1.0 before the
            // direction entity is made.
            IfcDirection refDirection = new IfcDirection(_db, Prec(zaxis.x), Prec(zaxis.y), Prec(zaxis.z));
            IfcDirection refDirection2 = new IfcDirection(_db, Prec(xaxis.x), Prec(xaxis.y), Prec(xaxis.z));

            IfcCartesianPoint pt11 = null;
            GetPointFromList(ref pt11, new PointXYZ(Prec(pt1.x), Prec(pt1.y), Prec(pt1.z)));
            IfcAxis2Placement3D pl = new IfcAxis2Placement3D(pt11, refDirection, refDirection2);
            //利用多断线进行创建
            IfcAxis1Placement a1 = new IfcAxis1Placement(new IfcDirection(_db, 1, 0, 0));
            // The profile must already be closed: callers such as ExportHalfCylinder and
            // CreateCone repeat the first point at the end.
            IfcPolyline poly = new IfcPolyline(Points);
            IfcArbitraryClosedProfileDef pol = new IfcArbitraryClosedProfileDef("pol2", poly);
            pol.ProfileType = IfcProfileTypeEnum.AREA;
            return new IfcRevolvedAreaSolid(pol, pl, a1, angle);
        }
        /// <summary>
        /// The rectangle from the first arc's centre along the axis to the second arc's centre,
        /// radius wide, is revolved about the axis through the first arc's sweep from its start
        /// point: local X is the arc normal, local Y the start direction.
        /// </summary>
        protected void ExportHalfCylinder(IFCHalfCylinder cy)
        {
            CEArc a = cy._curves[0];
            // s runs from the arc centre Pt1 to its start point Pt2, and n is the arc normal.
            VectorXYZ n = a.Normal, s = new VectorXYZ(a.Pt2.x - a.Pt1.x, a.Pt2.y - a.Pt1.y, a.Pt2.z - a.Pt1.z);
            // h is the offset from the first arc's centre to the second arc's Pt1, projected on
            // the normal. With normal (0,0,1) and centres at z = 0 and z = 40, h = 40.
            double h = (cy._curves[1].Pt1.x - a.Pt1.x) * n.x + (cy._curves[1].Pt1.y - a.Pt1.y) * n.y + (cy._curves[1].Pt1.z - a.Pt1.z) * n.z;
            // Local profile corners (0,0), (h,0), (h,r), (0,r) and back to (0,0), where r is the
            // arc's CalculatedRadius.
            List<PointXYZ> Points = new List<PointXYZ> { new PointXYZ(), new PointXYZ(h, 0, 0), new PointXYZ(h, a.CalculatedRadius, 0), new PointXYZ(0, a.CalculatedRadius, 0), new PointXYZ() };
            // The Axis passed is n × s, so with RefDirection n the local Y follows s. The sweep is
            // Angle2 − Angle1, so angles 0 and π give a half turn.
            AddShape(GetRevolvedSolid(n, new VectorXYZ(n.y * s.z - n.z * s.y, n.z * s.x - n.x * s.z, n.x * s.y - n.y * s.x), Points, a.Pt1, a.Angle2 - a.Angle1), SolidModel);
        }
        /// <summary>
        /// The boundary points become one closed polyline, the first point repeated at the end, in
        /// a curve set of its own.
        /// </summary>
        protected void ExportExtenalSurface(IFCExternalSurface extsur)
        {
            List<IfcCartesianPoint> Points = new List<IfcCartesianPoint>();
            foreach (PointXYZ pt in extsur._points)
            {
                IfcCartesianPoint cpt = null;
                GetPointFromList(ref cpt, new PointXYZ(pt.x, pt.y, pt.z));
                Points.Add(cpt);
            }
            // Points[0] is read to close the loop, so an empty point list throws here.
            Points.Add(Points[0]);
            AddShape(new IfcGeometricCurveSet(new List<IfcGeometricSetSelect> { new IfcPolyline(Points) }), "GeometricCurveSet");
        }

        /// <summary>
        /// Each NURBS, arc, circle and line curve of the surface becomes its own Curve3D shape
        /// through AddShape; the faces list is not touched. Curves are added in that group order.
        /// </summary>
        protected void SetFacesFromNurbSurface(IFCNurbSurface ns, ref List<IfcAdvancedFace> faces)
        {
            int num = 0;
            foreach (IFCNurbCurve nc in ns.nurbCurves)
            {
                int degree = nc.degree;
                List<IfcCartesianPoint> controlpts = new List<IfcCartesianPoint>();
                foreach (PointXYZ pt in nc.ControlPoints)
                {
                    IfcCartesianPoint cpt = null;
                    GetPointFromList(ref cpt, new PointXYZ(pt.x, pt.y, pt.z));

                    controlpts.Add(cpt);
                }

                // Knot multiplicities are counted against each distinct knot value, so knots
                // 0,0,0,1,1,1 give the distinct values 0 and 1 with multiplicities 3 and 3.
                List<int> Multiplicites = new List<int>();
                HashSet<double> uniquekNots = new HashSet<double>();
                foreach (double knot in nc.uKnots)
                {
                    uniquekNots.Add(knot);
                }
                num = 0;
                foreach (double knod in uniquekNots)
                {
                    foreach (double k in nc.uKnots)
                    {
                        if(Math.Abs(knod - k) < 0.001)
                        {
                            num++;
                        }
                    }
                    Multiplicites.Add(num);
                    num = 0;
                }

                double len = nc.StartPt.DistanceTo(nc.EndPt);
                IfcCartesianPoint sp = null;
                GetPointFromList(ref sp, new PointXYZ(nc.StartPt.x, nc.StartPt.y, nc.StartPt.z));
                IfcCartesianPoint ep = null;
                GetPointFromList(ref ep, new PointXYZ(nc.EndPt.x, nc.EndPt.y, nc.EndPt.z));

                IfcVertexPoint v1 = new IfcVertexPoint(sp);
                IfcVertexPoint v2 = new IfcVertexPoint(ep);
                // The knot type is always PIECEWISE_BEZIER_KNOTS, whatever the source curve.
                IfcBSplineCurveWithKnots bs = new IfcBSplineCurveWithKnots(degree, controlpts, Multiplicites, uniquekNots, IfcKnotType.PIECEWISE_BEZIER_KNOTS);
                shaprep = ShapeRepresentationType.Curve3D;
                AddShape(bs, "Curve3D");

            }

            
            foreach (CEArc arc in ns.arcleCurves)
            {
                // For arcs, Pt1 is the centre and Pt2 and Pt3 are the Cartesian trim points on a
                // circle of CalculatedRadius in the plane of Normal.
                IfcCartesianPoint centerpt = null;
                GetPointFromList(ref centerpt, new PointXYZ(arc.Pt1.x, arc.Pt1.y, arc.Pt1.z));
                IfcCartesianPoint startpt = null;
                GetPointFromList(ref startpt, new PointXYZ(arc.Pt2.x, arc.Pt2.y, arc.Pt2.z));
                IfcCartesianPoint endpt = null;
                GetPointFromList(ref endpt, new PointXYZ(arc.Pt3.x, arc.Pt3.y, arc.Pt3.z));

                IfcAxis2Placement3D planepoint = new IfcAxis2Placement3D(centerpt);
                planepoint.Axis = new IfcDirection(_db, arc.Normal.x, arc.Normal.y, arc.Normal.z);
                IfcCircle iartc = new IfcCircle(planepoint, arc.CalculatedRadius);
                iartc.Position = planepoint;
                bool SenseAgreement = false;
                PointXYZ startsweepPoint = new PointXYZ(arc.Pt2.x, arc.Pt2.y, arc.Pt2.z);
                PointXYZ endsweepPoint = new PointXYZ(arc.Pt3.x, arc.Pt3.y, arc.Pt3.z);
                IfcCartesianPoint startpointcrt = null;
                GetPointFromList(ref startpointcrt, new PointXYZ(startsweepPoint.x, startsweepPoint.y, startsweepPoint.z));
                IfcCartesianPoint endpointcrt = null;
                GetPointFromList(ref endpointcrt, new PointXYZ(endsweepPoint.x, endsweepPoint.y, endsweepPoint.z));
                IfcVertexPoint p1 = new IfcVertexPoint(startpointcrt);
                IfcVertexPoint p2 = new IfcVertexPoint(endpointcrt);

                IfcTrimmingSelect sp1 = new IfcTrimmingSelect(startpt);
                IfcTrimmingSelect ep1 = new IfcTrimmingSelect(endpt);
                IfcTrimmedCurve trimcurve = new IfcTrimmedCurve(iartc, sp1, ep1, SenseAgreement, IfcTrimmingPreference.CARTESIAN);
                if (!trimcurve.SenseAgreement)
                {
                    trimcurve = new IfcTrimmedCurve(iartc, sp1, ep1, !SenseAgreement, IfcTrimmingPreference.CARTESIAN);
                }
                shaprep = ShapeRepresentationType.Curve3D;
                AddShape(trimcurve, "Curve3D");



            }
           

            // Each full circle gets Radius about Center with Normal as its axis and no reference
            // direction.
            foreach (CECircle ci in ns.circleCurves)
            {
                //创建了圆
                PointXYZ cent = new PointXYZ(ci.Center.x, ci.Center.y, ci.Center.z);
                IfcCartesianPoint centerpt = null;
                GetPointFromList(ref centerpt, new PointXYZ(cent.x, cent.y, cent.z));
                IfcVertexPoint v1 = new IfcVertexPoint(centerpt);

                IfcAxis2Placement3D planepoint = new IfcAxis2Placement3D(centerpt);
                planepoint.Axis = new IfcDirection(_db, ci.Normal.x, ci.Normal.y, ci.Normal.z);
                IfcCircle iartc = new IfcCircle(planepoint, ci.Radius);
                iartc.Position = planepoint;
                shaprep = ShapeRepresentationType.Curve3D;
                AddShape(iartc, "Curve3D");
            }


            // The line starts at StartPt. Its direction is the curve's Perp vector, and the vector
            // magnitude is the start-to-end distance, so (0,0,0) to (3,4,0) gives 5.
            foreach (CELine cl in ns.lineCurves)
            {
                PointXYZ pt1 = new PointXYZ(cl.StartPt.x, cl.StartPt.y, cl.StartPt.z);
                PointXYZ pt2 = new PointXYZ(cl.EndPt.x, cl.EndPt.y, cl.EndPt.z);
                VectorXYZ Perp = cl.Perp;

                IfcCartesianPoint p1 = null;
                GetPointFromList(ref p1, new PointXYZ(pt1.x, pt1.y, pt1.z));



                IfcVector v = new IfcVector(new IfcDirection(_db, Perp.x, Perp.y, Perp.z), pt1.DistanceTo(pt2));
                IfcLine iline = new IfcLine(p1, v);
                shaprep = ShapeRepresentationType.Curve3D;
                AddShape(iline, "Curve3D");
            }


        }

        /// <summary>
        /// Only cones with |Length| above 1 give a solid; shorter ones return null. The closed
        /// profile origin, pt1, pt3, pt4 (X along the axis, Y the radius) is revolved about conebase,
        /// with AxisOfSymmetry passed as xaxis and ReferenceAxis as zaxis.
        /// </summary>
        protected  IfcRevolvedAreaSolid CreateCone(IFCCone cy)
        {
            PointXYZ Basept = cy.BaseCenter;
            double len = cy.Length;
            if (Math.Abs(len) > 1)
            {
                double apexLeg = cy.apexLength;
                double halfA = Math.Tan(cy.HalfAngle);
                double radiusright = cy.Radius;
                PointXYZ pt1 = cy.pt1;
                PointXYZ pt4 = cy.pt4;
                
                double conelegright = Math.Abs(cy.totlaleng - cy.apexLength);
                double totleg = cy.totlaleng;

                List<PointXYZ> Points = new List<PointXYZ>();
                Points.Add(new PointXYZ());
                Points.Add(pt1);
                Points.Add(cy.pt3);
                Points.Add(pt4);
                Points.Add(new PointXYZ());



                return  GetRevolvedSolid(cy.AxisOfSymmetry, cy.ReferenceAxis, Points, cy.conebase);
            }
            return null;
        }

        /// <summary>
        /// Closes the SamplePoints polyline by repeating the first point, places it at Center with
        /// default axes, and revolves it a full turn about local X. An empty sample list or any
        /// exception gives null.
        /// </summary>
        protected IfcRevolvedAreaSolid CreateSphere(IFCSphere cy)
        {
            try
            {
                List<IfcCartesianPoint> Points = new List<IfcCartesianPoint>();
                if (cy.SamplePoints.Count == 0)
                {
                    return null;
                }
                foreach (PointXYZ pt in cy.SamplePoints)
                {
                    IfcCartesianPoint cpt = null;
                    GetPointFromList(ref cpt, new PointXYZ(pt.x, pt.y, pt.z));
                    Points.Add(cpt);
                }
                IfcCartesianPoint cpt1 = null;
                // The first sample is looked up again. With _pi this finds the same entity as
                // Points[0]; without it, a second point entity with equal coordinates is made.
                GetPointFromList(ref cpt1, new PointXYZ(cy.SamplePoints[0].x, cy.SamplePoints[0].y, cy.SamplePoints[0].z));

                Points.Add(cpt1);
                IfcPolyline poly = new IfcPolyline(Points);
                IfcArbitraryClosedProfileDef pol = new IfcArbitraryClosedProfileDef("pol2", poly);
                IfcCartesianPoint cpt3 = null;
                GetPointFromList(ref cpt3, new PointXYZ(cy.Center.x, cy.Center.y, cy.Center.z));

                IfcAxis2Placement3D pl = new IfcAxis2Placement3D(cpt3);
                IfcAxis1Placement a1 = new IfcAxis1Placement(new IfcDirection(_db, 1, 0, 0));
                return new IfcRevolvedAreaSolid(pol, pl, a1, 2 * Math.PI);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Wraps CreateSphere and maps any exception to null.
        /// </summary>
        protected IfcSolidModel DoSingleSphere(IFCSphere cy)
        {

            try
            {

                IfcRevolvedAreaSolid revSolid = CreateSphere(cy);
                if (revSolid != null)
                {
                    return revSolid;
                }
                return null;
            }
            catch
            {
                return null;
            }


        }
        /// <summary>
        /// A cylinder whose start equals its end gives null; otherwise it becomes a swept disk
        /// along the start-to-end segment.
        /// </summary>
        protected IfcSolidModel CreateCylinder(IFCCylinder cy)
        {
            if (cy.startPt.DistanceTo(cy.endPt) > 0)
            {
                return GetExtrusion(cy);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Leaves c1 untouched unless cy is a CECircle. For a circle it builds one at Center with
        /// Normal as axis and Perp as reference direction.
        /// </summary>
        protected void SetCircle(ref IfcCircle c1, CECurve cy)
        {
            IfcAxis2Placement3D place = null;
            CECircle cc = cy as CECircle;
            if (cc != null)
            {
                VectorXYZ Normal = new VectorXYZ(cc.Normal.x, cc.Normal.y, cc.Normal.z);
                VectorXYZ Perp = new VectorXYZ(cc.Perp.x, cc.Perp.y, cc.Perp.z);
                IfcCartesianPoint cpt = null;
                GetPointFromList(ref cpt, new PointXYZ(cc.Center.x, cc.Center.y, cc.Center.z));
                //创建Circle

                place = new IfcAxis2Placement3D(cpt,
                   new IfcDirection(_db, cc.Normal.x, cc.Normal.y, cc.Normal.z),
                   new IfcDirection(_db, Perp.x, Perp.y, Perp.z));
                c1 = new IfcCircle(place, cc.Radius);

            }


        }
        /// <summary>
        /// Leaves tc untouched unless cy is a CEArc. For an arc it builds the same trimmed circle
        /// as the arc loop in SetFacesFromNurbSurface: Pt1 is the centre and Pt2 and Pt3 are the
        /// Cartesian trims.
        /// </summary>
        protected void SetArc(ref IfcTrimmedCurve tc, CECurve cy)
        {

            CEArc ce = cy as CEArc;
            if (ce != null)
            {
                IfcCartesianPoint centerpt = null;
                GetPointFromList(ref centerpt, new PointXYZ(ce.Pt1.x, ce.Pt1.y, ce.Pt1.z));
                IfcAxis2Placement3D planepoint = new IfcAxis2Placement3D(centerpt);
                planepoint.Axis = new IfcDirection(_db, ce.Normal.x, ce.Normal.y, ce.Normal.z);
                IfcCircle iartc = new IfcCircle(planepoint, ce.CalculatedRadius);
                iartc.Position = planepoint;
                IfcCartesianPoint startpt = null;
                GetPointFromList(ref startpt, new PointXYZ(ce.Pt2.x, ce.Pt2.y, ce.Pt2.z));
                IfcCartesianPoint endpt = null;
                GetPointFromList(ref endpt, new PointXYZ(ce.Pt3.x, ce.Pt3.y, ce.Pt3.z));
                bool SenseAgreement = false;

                IfcTrimmingSelect sp1 = new IfcTrimmingSelect(startpt);
                IfcTrimmingSelect ep1 = new IfcTrimmingSelect(endpt);
                tc = new IfcTrimmedCurve(iartc, sp1, ep1, SenseAgreement, IfcTrimmingPreference.CARTESIAN);
                if (!tc.SenseAgreement)
                {
                    tc = new IfcTrimmedCurve(iartc, sp1, ep1, !SenseAgreement, IfcTrimmingPreference.CARTESIAN);
                }

            }

        }
        /// <summary>
        /// Leaves c1 untouched unless cy is a CEEllipse. MajorAxis is the reference direction, so
        /// MajorRadius lies along it and MinorRadius across it in the Normal plane.
        /// </summary>
        protected void SetEllipse(ref IfcEllipse c1, CECurve cy)
        {
            IfcAxis2Placement3D place = null;
            CEEllipse cc = cy as CEEllipse;
            if (cc != null)
            {
                VectorXYZ MajorAxis = new VectorXYZ(cc.MajorAxis.x, cc.MajorAxis.y, cc.MajorAxis.z);
                IfcCartesianPoint cpt = null;
                GetPointFromList(ref cpt, new PointXYZ(cc.Center.x, cc.Center.y, cc.Center.z));

                place = new IfcAxis2Placement3D(cpt,
                   new IfcDirection(_db, cc.Normal.x, cc.Normal.y, cc.Normal.z),
                   new IfcDirection(_db, MajorAxis.x, MajorAxis.y, MajorAxis.z));
                c1 = new IfcEllipse(place, cc.MajorRadius, cc.MinorRadius);

            }


        }

        /// <summary>
        /// Wraps CreateCylinder and maps any exception to null.
        /// </summary>
        protected IfcSolidModel DoSingleCylinder(IFCCylinder cy)
        {
            try
            {
                IfcSolidModel revSolid = CreateCylinder(cy);
                if (revSolid != null)
                {
                    return revSolid;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sweeps a disk of Radius along a two-point polyline from startPt to endPt. cls always
        /// holds two entries, so only a Radius of 0 or less gives null.
        /// </summary>
        protected IfcSolidModel GetExtrusion(IFCCylinder cy)
        {
            List<Tuple<double, double, double>> cls = new List<Tuple<double, double, double>>();
            cls.Add(new Tuple<double, double, double>(cy.startPt.x, cy.startPt.y, cy.startPt.z));
            cls.Add(new Tuple<double, double, double>(cy.endPt.x, cy.endPt.y, cy.endPt.z));
            if (cy.Radius > 0 && cls.Count > 1)
            {
                return new IfcSweptDiskSolid(new IfcPolyline(_db, cls), cy.Radius);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Revolves a circle of MinorRadius, centred at (0, MajorRadius) in the profile plane,
        /// about the local X axis through Center. The placement takes ReferenceAxis as its Axis and
        /// AxisOfSymmetry as RefDirection, so the revolution runs about AxisOfSymmetry, and
        /// MajorRadius 100 puts the tube centre 100 from it.
        /// </summary>
        protected IfcRevolvedAreaSolid CreateTorus(IFCTorus cy)
        {
            double MajorRadius = cy.MajorRadius;
            double MinorRadius = cy.MinorRadius;
            PointXYZ Center = cy.Center;
            VectorXYZ ReferenceAxis = cy.ReferenceAxis;
            VectorXYZ AxisOfSymmetry = cy.AxisOfSymmetry;
            IfcCartesianPoint cpt = null;
            GetPointFromList(ref cpt, new PointXYZ(Center.x, Center.y, Center.z));

            IfcAxis2Placement3D axisPlace = new IfcAxis2Placement3D(cpt);
            axisPlace.Axis = new IfcDirection(_db, AxisOfSymmetry.x, AxisOfSymmetry.y, AxisOfSymmetry.z);
            axisPlace.RefDirection = new IfcDirection(_db, ReferenceAxis.x, ReferenceAxis.y, ReferenceAxis.z);
            IfcAxis2Placement place = axisPlace;
            IfcCircle iaxisCircle = new IfcCircle(place, MajorRadius);

            IfcConic conic = iaxisCircle;
            conic.Position = place;

            // The sweep is the negated cy.Angle. An Angle of −1.57 gives 1.57, which lies inside
            // (1.5, 1.58) and is snapped to exactly π/2, and FullTorus overrides the sweep with
            // 2π.
            double angle = 0 - cy.Angle;
            double QA = MajorRadius;
            if (angle > 1.5 && angle < 1.58)
            {
                angle = Math.PI / 2;
            }
            if (cy.FullTorus)
            {
                angle = Math.PI * 2;
            }

            IfcDirection refDirection = new IfcDirection(_db, Prec(AxisOfSymmetry.x), Prec(AxisOfSymmetry.y), Prec(AxisOfSymmetry.z));
            IfcDirection refDirection2 = new IfcDirection(_db, Prec(ReferenceAxis.x), Prec(ReferenceAxis.y), Prec(ReferenceAxis.z));

            IfcCartesianPoint cpt3 = null;
            GetPointFromList(ref cpt3, new PointXYZ(Prec(Center.x), Prec(Center.y), Prec(Center.z)));

            IfcAxis2Placement3D pl = new IfcAxis2Placement3D(cpt3, refDirection2, refDirection);
            IfcCircleProfileDef cir = new IfcCircleProfileDef(_db, "Default", MinorRadius);
            IfcAxis2Placement2D place1 = new IfcAxis2Placement2D(new IfcCartesianPoint(_db, Prec(0), Prec(QA)));
            place1.RefDirection = new IfcDirection(_db, 1.0, 0.0);
            cir.Position = place1;
            IfcAxis1Placement a1 = new IfcAxis1Placement(new IfcDirection(_db, 1, 0, 0));
            IfcRevolvedAreaSolid revSolid = new IfcRevolvedAreaSolid(cir, pl, a1, angle);
            return revSolid;
        }

        /// <summary>
        /// Overload by index into cartpts: it sets cpt when the index is below the count and
        /// otherwise leaves it as passed. A negative index or a null cartpts throws inside the try
        /// and is swallowed, which also leaves cpt unchanged.
        /// </summary>
        protected void GetPointFromList(ref IfcCartesianPoint cpt, int index)
        {
            try
            {
                if (cartpts.Count > index)
                {
                    cpt = cartpts[index];

                }
                return;
            }
            catch (Exception)
            {

            }



        }
        /// <summary>
        /// Two colour paths. A part with Transparency above 0 that the clone marks as insulation
        /// takes the clone's RGB, and a transparency above 1 is read as a percentage, so 40 becomes
        /// 0.4. Its class name becomes Insulation, which SetProperties(IfcElement) reads for its
        /// set name. Any other part takes its own opaque RGB.
        /// </summary>
        private void SetColor(IfcGeometricRepresentationItem model)
        {

            if (_currentPart.Transparency > 0.0 && _brepSimpleClone._IsInsulation)
            {
                double transparency = _currentPart.Transparency;
                if (transparency > 1)
                {
                    transparency = transparency / 100;
                }
                // Each 0–255 component is divided by 255.0, so 128 becomes about 0.502.
                IfcSurfaceStyleRendering rendering = new IfcSurfaceStyleRendering(new IfcColourRgb(_db, _brepSimpleClone.RED / 255.0, _brepSimpleClone.GREEN / 255.0, _brepSimpleClone.BLUE / 255.0));

                rendering.Transparency = transparency;
                IfcSurfaceStyle contextSurfaceStyle = new IfcSurfaceStyle(rendering);
                new IfcStyledItem(model, contextSurfaceStyle);
                isinsilation = true;
                _currentPart.PnPClassName = "Insulation";
            }
            else
            {
                IfcSurfaceStyle contextSurfaceStyle = new IfcSurfaceStyle(
                            new IfcSurfaceStyleRendering(new IfcColourRgb(_db, _currentPart.Red / 255.0, _currentPart.Green / 255.0, _currentPart.Blue / 255.0)));

                new IfcStyledItem(model, contextSurfaceStyle);
                isinsilation = false;
            }

        }

        /// <summary>
        /// Leaves pl untouched unless cy is a CELine. For a line it makes a two-point polyline with
        /// a curve colour from the part RGB, whether or not m_bShowColor is set.
        /// </summary>
        protected void SetLine(ref IfcPolyline pl, CECurve cy)
        {
            CELine dd = cy as CELine;
            if (dd != null)
            {
                IfcCartesianPoint pt1 = null;
                GetPointFromList(ref pt1, new PointXYZ(dd.StartPt.x, dd.StartPt.y, dd.StartPt.z));

                IfcCartesianPoint pt2 = null;
                GetPointFromList(ref pt2, new PointXYZ(dd.EndPt.x, dd.EndPt.y, dd.EndPt.z));

                pl = new IfcPolyline(pt1, pt2);
                IfcColourRgb surfaceColour = new IfcColourRgb(_db, _currentPart.Red / 255.0, _currentPart.Green / 255.0, _currentPart.Blue / 255.0);
                IfcCurveStyle cs = new IfcCurveStyle(_db);
                cs.CurveColour = surfaceColour;
                new IfcStyledItem(pl, cs);
            }
        }

        /// <summary>
        /// Same steps, checks and colouring as AddShape.
        /// </summary>
        protected void AddShapeAll(IfcGeometricRepresentationItem model, string stype)
        {

            if (ShapeArray == null)
            {
                return;
            }
            if (model == null)
            {
                return;
            }

            try
            {
                IfcShapeRepresentation shape = new IfcShapeRepresentation(model, ShapeRepresentationType.Tessellation);

                // The Tessellation passed to the constructor is replaced here by stype.
                shape.RepresentationType = stype;
                shape.RepresentationIdentifier = "Body";
                identifier++;
                if (m_bShowColor)
                {
                    if (_currentPart.Red > 0 || _currentPart.Green > 0 || _currentPart.Blue > 0)
                    {
                        SetColor(model);
                    }
                }

                ShapeArray.Add(shape);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Wraps model in a Body representation whose RepresentationType is stype, styles it when
        /// colour display is on, and appends it to ShapeArray. A null ShapeArray or model, or any
        /// exception, drops the item without error, and an exception before the append leaves it
        /// out of ShapeArray.
        /// </summary>
        protected void AddShape(IfcGeometricRepresentationItem model, string stype)
        {

            if (ShapeArray == null)
            {
                return;
            }

            if (model == null)
            {
                return;
            }

            try
            {
                IfcShapeRepresentation shape = new IfcShapeRepresentation(model, ShapeRepresentationType.Tessellation);

                shape.RepresentationType = stype;
                shape.RepresentationIdentifier = "Body";
                identifier++;
                if (m_bShowColor)
                {
                    // Black (0,0,0) counts as no colour, so such parts stay unstyled even with
                    // colour display on.
                    if (_currentPart.Red > 0 || _currentPart.Green > 0 || _currentPart.Blue > 0)
                    {
                        SetColor(model);
                    }
                }

                ShapeArray.Add(shape);
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Turns each point list of tesel into a face bounded by a polygon loop through its points
        /// and appends it to faces. Lists with fewer than 3 points make no face, but their points
        /// are still looked up or created in _db.
        /// </summary>
        protected void DoTesselate(IFCTessellate tesel, ref List<IfcFace> faces)
        {
            for (int j = 0; j < tesel._AllPoints.Count; j++)
            {
                List<PointXYZ> points = tesel._AllPoints[j];
                List<IfcCartesianPoint> ptList = new List<IfcCartesianPoint>();

                for (int z = 0; z < points.Count; z++)
                {
                    PointXYZ sd = points[z];
                    IfcCartesianPoint cpt = null;

                    GetPointFromList(ref cpt, new PointXYZ(sd.x, sd.y, sd.z));
                    ptList.Add(cpt);
                }
                if (points.Count >= 3)
                {
                    IfcFace face = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(ptList), true));
                    faces.Add(face);
                }

            }
        }

        /// <summary>
        /// Like DoTesselate but keeps only triangles: a list of exactly 3 points gives a face,
        /// while quads and larger lists are dropped after their points are resolved.
        /// </summary>
        protected void DoTesselateAll(IFCTessellate tesel, ref List<IfcFace> faces)
        {
            for (int j = 0; j < tesel._AllPoints.Count; j++)
            {
                List<PointXYZ> points = tesel._AllPoints[j];
                List<IfcCartesianPoint> ptList = new List<IfcCartesianPoint>();
                bool OK = true;
                for (int z = 0; z < points.Count; z++)
                {
                    PointXYZ sd = points[z];
                    IfcCartesianPoint cpt = null;

                    GetPointFromList(ref cpt, new PointXYZ(sd.x, sd.y, sd.z));
                    ptList.Add(cpt);
                }
                int countzero = points.Count;
                if (OK && points.Count == 3)
                {
                    IfcFace face = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(ptList), true));
                    faces.Add(face);
                }
            }
        }

        /// <summary>
        /// Relates a set named after tag, which holds LAYER and Color only with layer export on and
        /// is empty otherwise. It then adds one set per XDATA list, named after its AppName.
        /// Exceptions are swallowed, so sets made before a failure remain.
        /// </summary>
        protected void SetPropertiesAcad(IfcElement ps, string tag)
        {
            try
            {
                string sName = _currentPart.PnPClassName;

                IfcPropertySet ifcProps = new IfcPropertySet(_db, tag);
                if (_bExportLayer)
                {
                    ifcProps.AddProperty(new IfcPropertySingleValue(_db, "LAYER", _currentPart.Find("LAYER")));
                    ifcProps.AddProperty(new IfcPropertySingleValue(_db, "Color", _currentPart.Red.ToString() + "," + _currentPart.Green.ToString() + "," + _currentPart.Blue.ToString()));
                }

                new IfcRelDefinesByProperties(ps, ifcProps);

                if (_currentPart.XDATAListCol.Count > 0)
                {
                    foreach (XDATAList xlists1 in _currentPart.XDATAListCol)
                    {
                        List<IfcProperty> props = new List<IfcProperty>();
                        string AppName = xlists1.AppName;
                        foreach (string xdatavalue in xlists1.PropValues)
                        {
                           // A string of the form key=value splits into key and value, so
                           // "SIZE=50" gives key SIZE and value 50. Any other string, such as
                           // "A=B=C" or "PLAIN", is used as both key and value. The element Name
                           // is overwritten with each raw string, so it ends as the last one.
                           string valuestring = xdatavalue;
                            string keystring = xdatavalue;
                            ps.Name = valuestring;
                            string[] keyvalue = valuestring.Split('=');
                            if (xlists1.AppName.Equals("EXPORTPLANTO3XDATA") || keyvalue.Length == 2)
                            {
                                if (keyvalue.Length == 2)
                                {
                                    valuestring = keyvalue[1];
                                    keystring = keyvalue[0];
                                    ps.Name = xdatavalue;
                                }
                            }
                            props.Add(new IfcPropertySingleValue(_db, keystring, valuestring));
                        }
                        IfcPropertySet ifcXDATAProps = new IfcPropertySet(AppName, props);
                        new IfcRelDefinesByProperties(ps, ifcXDATAProps);
                    }
                }
            }
            catch { }
            return;
        }

        /// <summary>
        /// For each non-empty group, writes a set named after the group's Name when its OrignalName
        /// is exactly ALL or equals the tag ignoring case, so one tag can get several sets. Each
        /// set gets the layer entries first when they are enabled, then the group's chosen
        /// properties.
        /// </summary>
        private void SetComponentSpecificProp(IfcElement ps, string tag)
        {
            IfcPropertySet iprop = null; 
            foreach (CustomizedProps groupcustomprop in _customProps)
            {
               
                if (groupcustomprop._PropData.Count == 0)
                {
                    continue;
                }


                if (groupcustomprop.OrignalName.Equals("ALL"))
                {
                    iprop = new IfcPropertySet(_db, groupcustomprop.Name);
                    SetAutoCADProp(ps, iprop);   //添加自动参数
                    AddCustomProps(groupcustomprop._PropData, iprop);
                    new IfcRelDefinesByProperties(ps, iprop);
                }
            else if (tag.ToUpper().Equals(groupcustomprop.OrignalName.ToUpper()))
                    {
                        iprop = new IfcPropertySet(_db, groupcustomprop.Name);
                    SetAutoCADProp(ps, iprop);   //添加自动参数
                    AddCustomProps(groupcustomprop._PropData, iprop);
                    new IfcRelDefinesByProperties(ps, iprop);
                }
            }
            

        }
        /// <summary>
        /// Set for each part from its tag: only a SPECIALPART gets its BLOCK NAME value as the element name.
        /// </summary>
        private bool bSP = false;
        /// <summary>
        /// Shared point index searched by GetPointFromList. While it is null, every point is
        /// created afresh.
        /// </summary>
        protected PointIndex _pi = null;
        /// <summary>
        /// Entry point for tagged properties. In Tabbed mode with customised groups it writes only
        /// those groups and returns, without touching the GUID. Otherwise it sets the element GUID
        /// from PnPGuid when that is not blank, then builds one set with the layer entries followed
        /// by all part properties and relates it to ps.
        /// </summary>
        protected void SetProperties(IfcElement ps, string tag)
        {
            // The tag test ignores case, so "specialpart" also counts.
            bSP = tag.ToUpper().Equals("SPECIALPART");
            if (_customProps != null && _ExportedPropertyMode == ExportedPropertyMode.Tabbed)
            {
                if (_customProps.Count > 0)
                {
                    SetComponentSpecificProp(ps, tag);
                    return;
                }
            }
            try
            {
                if (_currentPart.PnPGuid.Trim().Length > 0)
                {
                    // A PnPGuid that does not parse as a Guid throws here, and the catch below
                    // then leaves the part with no property set.
                    ps.Guid = new System.Guid(_currentPart.PnPGuid);
                }
                IfcPropertySet iprop = null;

                // The set is named after the tag in Component mode or when no group tab name is set,
                // otherwise after _GroupTabName.
                if (_GroupTabName.Length == 0 || _ExportedPropertyMode == ExportedPropertyMode.Component)
                {
                    iprop = new IfcPropertySet(_db, tag);
                }
                else
                {
                    iprop = new IfcPropertySet(_db, _GroupTabName);
                }
                SetAutoCADProp(ps, iprop);   //添加自动参数
                AddAllProps(iprop, tag, ps, bSP);
                new IfcRelDefinesByProperties(ps, iprop);

            }
            catch
            {
            }
            return;
        }
    }
}
