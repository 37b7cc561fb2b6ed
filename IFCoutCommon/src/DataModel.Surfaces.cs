/*
 * Plain data classes hold the faces of one solid body, each kind with its own geometry: cylinders,
 * cones, tori, spheres, half cylinders, flat planes, NURBS and tessellated faces. BrepSimpleClone
 * collects these faces in one list per kind, together with a colour, a name and part data. Its
 * AddTo methods append a face and raise _iFaceCount at the same time. The Is methods then classify
 * the body from those counts. The second constructor shares, rather than copies, either the plane
 * list or the other face lists of an existing instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using GeometryGym.Ifc;

namespace IFCoutCommon
{
	/// <summary>
	/// Base of every face kind: _surfaceType starts as SurfaceType.None and bIsVoid starts as false
	/// until the producer sets them.
	/// </summary>
	public class IFCSurface
    {
        public SurfaceType _surfaceType { get; set; }= SurfaceType.None;        public bool bIsVoid { get; set; }
    } 
    /// <summary>
    /// The cylinder is defined by its Radius and by the axis segment from startPt to endPt; both
    /// points start at the origin rather than null.
    /// </summary>
    public class IFCCylinder : IFCSurface
	{
	
        public double Radius { get; set; }
        public PointXYZ startPt { get; set; } = new PointXYZ();
        public PointXYZ endPt { get; set; } = new PointXYZ();
    }

    /// <summary>
    /// Holds the cone's size, placement and axes; every point and vector starts as a new zero
    /// instance, so readers need no null checks.
    /// </summary>
    public class IFCCone : IFCSurface
    {
        public double Length{ get; set; }
        public double LowerBound{ get; set; }
        public double HalfAngle { get; set; }
        public double Radius { get; set; }
        public PointXYZ BaseCenter { get; set; } = new PointXYZ();
        public PointXYZ Apex { get; set; } = new PointXYZ();
        public VectorXYZ AxisOfSymmetry { get; set; } = new VectorXYZ();
        public VectorXYZ ReferenceAxis { get; set; } = new VectorXYZ();
        public double totlaleng { get; set; }
        public double apexLength { get; set; }
        public PointXYZ conebase { get; set; } = new PointXYZ();
        public PointXYZ pt1 { get; set; } = new PointXYZ();
        public PointXYZ pt3 { get; set; } = new PointXYZ();
        public PointXYZ pt4 { get; set; } = new PointXYZ();
    }
    /// <summary>
    /// A torus by its Center, its axes and its two radii, plus the shown flags; every point and
    /// vector starts non-null at zero.
    /// </summary>
    public class IFCTorus : IFCSurface
    {
        public double ds21 { get; set; }
        public double ds22 { get; set; }
        public double Angle { get; set; }
        public bool IsLemon { get; set; }
        public bool FullTorus { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
        public PointXYZ Center { get; set; } = new PointXYZ();
        public VectorXYZ AxisOfSymmetry { get; set; } = new VectorXYZ();
        public VectorXYZ ReferenceAxis { get; set; } = new VectorXYZ();

    }
    /// <summary>
    /// A sphere by its Center and Radius; the two poles and SamplePoints start at the origin and
    /// empty until filled.
    /// </summary>
    public class IFCSphere : IFCSurface
    {
        public double Radius { get; set; }
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ northPole { get; set; } = new PointXYZ();
        public PointXYZ southPole { get; set; } = new PointXYZ();
        public List<PointXYZ> SamplePoints { get; set; }= new List<PointXYZ>();
    }
    public class IFCHalfCylinder : IFCSurface
    {
        public bool _isReducer = false;
        /// <summary>
        /// The face's two end arcs, each with centre Pt1, start Pt2, end Pt3 and its sweep
        /// Angle2 - Angle1 counter-clockwise about the unit Normal.
        /// </summary>
        public List<CEArc> _curves = new List<CEArc>();
    }
    /// <summary>
    /// A planar face: _points holds one point list and _innerpoints one further point list per
    /// extra loop; _indexes starts empty.
    /// </summary>
    public class IFCFlatPlane: IFCSurface
    {
        public List<int> _indexes = new List<int>();        public List<PointXYZ> _points = new List<PointXYZ>();
        public List<List<PointXYZ>> _innerpoints = new List<List<PointXYZ>>();
    }
    /// <summary>
    /// A face kept only as a point list, with no analytic form.
    /// </summary>
    public class IFCExternalSurface
    {
        public List<PointXYZ> _points = new List<PointXYZ>();
    }
    
    
    /// <summary>
    /// A NURBS edge curve: ControlPoints, uKnots and weights start as empty lists and degree as 0
    /// until the producer fills them.
    /// </summary>
    public class IFCNurbCurve
    {
        public PointXYZ  StartPt{ get; set; }= new PointXYZ();
        public PointXYZ  EndPt{ get; set; }= new PointXYZ();
        public int degree { get; set; }
        public List<PointXYZ> ControlPoints { get; set; }= new List<PointXYZ>();
        public List<double> uKnots { get; set; }= new List<double>();
        public List<double> weights { get; set; }= new List<double>();
    }
    /// <summary>
    /// The grid size of the surface is numControlPointsInU by numControlPointsInV, while
    /// ControlPoints is one flat list; for 4 by 3, it holds 12 points. The edge curves are kept in
    /// one list per curve type.
    /// </summary>
    public class IFCNurbSurface : IFCSurface
    {
        public int degreeInU { get; set; }
        public int degreeInV { get; set; }
        public int numControlPointsInU { get; set; }
        public int numControlPointsInV { get; set; }
        public List<PointXYZ> ControlPoints { get; set; }= new List<PointXYZ>();
        public List<double> uKnots { get; set; }= new List<double>();
        public List<double> vKnots { get; set; }= new List<double>();
        public List<double> weights { get; set; }= new List<double>();
        public List<IFCNurbCurve> nurbCurves { get; set; }= new List<IFCNurbCurve>();
        public List<CECircle> circleCurves { get; set; }= new List<CECircle>();
        public List<CEEllipse> ellipsCurves { get; set; }= new List<CEEllipse>();
        public List<CELine> lineCurves { get; set; }= new List<CELine>();
        public List<CEArc> arcleCurves { get; set; }= new List<CEArc>();
    }
    /// <summary>
    /// A face given only as polygons, with one point list per polygon in _AllPoints.
    /// </summary>
    public class IFCTessellate : IFCSurface
    {
        public List<List<PointXYZ>> _AllPoints { get; set; } = new List<List<PointXYZ>>();
    }
    /// <summary>
    /// One body's faces grouped by kind, with its colour (RED, GREEN, BLUE), Name, entity names and
    /// part data.
    /// </summary>
    public class BrepSimpleClone
    {
        public bool _IsInsulation = false;        public int iEllipCylinder = 0;
        public int RED, BLUE, GREEN;
        public string Name = "";
        public Plant3DPartData _plnt = new Plant3DPartData();
        /// <summary>
        /// Only the AddTo methods raise this count. Items added straight to a list leave it
        /// unchanged, and the Is methods read it.
        /// </summary>
        public int _iFaceCount = 0;
        public List<IFCFlatPlane> _planes = new List<IFCFlatPlane>();
        public  List<List<IFCFlatPlane>> _Multiplanes = new List<List<IFCFlatPlane>>();

        public List<IFCSphere> _spheres = new List<IFCSphere>();
        public List<IFCTorus> _toruses = new List<IFCTorus>();
        public List<IFCCone> _cones = new List<IFCCone>();
        public List<IFCHalfCylinder> _halfCylinders = new List<IFCHalfCylinder>();
        public List<IFCCylinder> _cylinders = new List<IFCCylinder>();
        public List<IFCExternalSurface> _externalSurfaces = new List<IFCExternalSurface>();
        public List<CECurve> _curves = new List<CECurve>();
        public List<IFCNurbSurface> _nurbSurfaces = new List<IFCNurbSurface>();
        public List<IFCTessellate> _tesselates = new List<IFCTessellate>();

        public List<CEText> Texts = new List<CEText>();

        public StringCollection entNames = new StringCollection();

        public List<List<PointXYZ>> _AllPoints = new List<List<PointXYZ>>();

        /// <summary>
        /// The face lists stay empty, _plnt keeps its default instance, and entNames refers to the
        /// caller's collection rather than a copy.
        /// </summary>
        public BrepSimpleClone(StringCollection _entNames,int _iEllipCylinder, string _Name, int _RED, 
            int _BLUE, int _GREEN, int iFaceCount)
        {
            iEllipCylinder=_iEllipCylinder;
            entNames = _entNames;
            Name = _Name;
            RED = _RED;
            BLUE = _BLUE;
            GREEN = _GREEN;
            _iFaceCount= iFaceCount;
        }

        /// <summary>
        /// Lists are assigned by reference, so later changes through either instance show in both.
        /// _Multiplanes, Texts and _AllPoints are not carried over, and iEllipCylinder is reset to
        /// 0.
        /// </summary>
        public BrepSimpleClone(BrepSimpleClone brepSimpleClone,bool bAddPlanes)
        {
            _plnt = brepSimpleClone._plnt;
            iEllipCylinder = 0;
            Name =brepSimpleClone.Name;
            RED = brepSimpleClone.RED;
            BLUE = brepSimpleClone.BLUE;
            GREEN = brepSimpleClone.GREEN;
            entNames = brepSimpleClone.entNames;
            // Copied as is, so the Is methods see the source's total even when only part of its
            // lists is taken over.
            _iFaceCount = brepSimpleClone._iFaceCount;
            // With bAddPlanes, only the planes are shared and the other kinds stay empty;
            // otherwise every kind but the planes is shared and _planes stays a new empty list.
            if (bAddPlanes)
                _planes  = brepSimpleClone._planes;
            else
            {
                _spheres = brepSimpleClone._spheres;
                _toruses = brepSimpleClone._toruses;
                _cones = brepSimpleClone._cones;
                _halfCylinders = brepSimpleClone._halfCylinders;
                _cylinders = brepSimpleClone._cylinders;
                _externalSurfaces = brepSimpleClone._externalSurfaces;
                _curves = brepSimpleClone._curves;
                _nurbSurfaces = brepSimpleClone._nurbSurfaces;
                _tesselates = brepSimpleClone._tesselates;
            }

        }

        /// <summary>
        /// Every field keeps its initializer: empty lists, an empty Name, colour 0 and a face count
        /// of 0.
        /// </summary>
        public BrepSimpleClone() {
        }

        /// <summary>
        /// Only cylinders, spheres, tori, cones and NURBS faces count. One cylinder and one torus
        /// give 2, so the result is true; one cylinder and five planes give 1, so the result is
        /// false.
        /// </summary>
        public bool IsAssembly()
        {
            return (_cylinders.Count + _spheres.Count + _toruses.Count + _cones.Count + _nurbSurfaces.Count) >= 2;
        }
        public bool IsEllipsoide()
        {
            // True only when iEllipCylinder is exactly 1, there are exactly two curves and at most
            // three counted faces.
            return iEllipCylinder==1 && _curves.Count==2 && !(_iFaceCount > 3);
        }
        public bool IsSingleCone()
        {
            // The total face count must also be 1, so one cone plus one plane added through
            // AddToPlanes gives 2 and the result is false; the same holds for the three checks
            // below.
            return _cones.Count == 1 && _iFaceCount == 1 ? true : false;
        }
        public bool IsSingleSphere()
        {
            return _spheres.Count == 1 && _iFaceCount == 1 ? true : false;
        }
        public bool IsSingleTorus()
        {
            return _toruses.Count == 1 && _iFaceCount == 1 ? true : false;
        }
        public bool IsSingleCylinder()
        {
            return _cylinders.Count == 1 && _iFaceCount == 1 ? true : false;
        }
        public void AddToCones(IFCCone cone)
        {
            // The count rises before the add, so each AddTo call, including the ones below, raises
            // _iFaceCount by exactly one.
            _iFaceCount++;
            _cones.Add(cone);
        }
        public void AddToCylinders(IFCCylinder cy)
        {
            _iFaceCount++;
            _cylinders.Add(cy);
        }
        public void AddToHalfCylinders(IFCHalfCylinder cy)
        {
            _iFaceCount++;
            _halfCylinders.Add(cy);
        }
        public void AddToToruses(IFCTorus ifccy)
        {
            _iFaceCount++;
            _toruses.Add(ifccy);
        }
        public void AddToSpheres(IFCSphere sphere)
        {
            _iFaceCount++;
            _spheres.Add(sphere);
        }
        public void AddToExternalSurface(IFCExternalSurface exsurf)
        {
            _iFaceCount++;
            _externalSurfaces.Add(exsurf);
        }
        public void AddToPlanes(IFCFlatPlane pl)
        {
            _iFaceCount++;
            _planes.Add(pl);
        }
    }
}
