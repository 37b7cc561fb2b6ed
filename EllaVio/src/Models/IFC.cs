/*
 * Holds the geometry of one solid (analytic faces, point-based faces, curves and texts) and its
 * part data, and converts it into the matching IFCoutCommon types. Faces enter BrepSimpleClone
 * through its AddTo* methods, which also keep a face count; the Is* predicates classify the solid
 * from that count and the list sizes. The explicit cast builds an IFCoutCommon.BrepSimpleClone and
 * calls one Cvt* helper per non-empty list. Each helper copies points component by component,
 * normalizes axis vectors and, for cones and spheres, derives extra profile points. Part data is
 * converted last, on every cast.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace EllaVio.Models
{
    #region Surfaces

    /// <summary>
    /// CvtCone reads BaseCenter, LowerBound, Length, Apex, AxisOfSymmetry, ReferenceAxis, HalfAngle
    /// and Radius from this object. It computes totlaleng, apexLength, conebase, pt1, pt3 and pt4
    /// itself and writes them to the exported cone; it does not read them from here.
    /// </summary>
    public class IFCCone : IFCSurface
    {
        public Point3d BaseCenter { get; set; } = Point3d.Origin;
        public double Length { get; set; }
        public double LowerBound { get; set; }
        public Point3d Apex { get; set; } = Point3d.Origin;
        public Vector3d AxisOfSymmetry { get; set; } = Vector3d.XAxis;
        public Vector3d ReferenceAxis { get; set; } = Vector3d.XAxis;
        public double HalfAngle { get; set; }
        public double Radius { get; set; }
        public double totlaleng { get; set; }
        public double apexLength { get; set; }
        public PointXYZ conebase { get; set; } = new PointXYZ();
        public PointXYZ pt1 { get; set; } = new PointXYZ();
        public PointXYZ pt3 { get; set; } = new PointXYZ();
        public PointXYZ pt4 { get; set; } = new PointXYZ();
    }

    /// <summary>
    /// CvtToruse copies every member listed here to the exported torus, normalizing the two axis
    /// vectors on the way.
    /// </summary>
    public class IFCTorus : IFCSurface
    {
        public double ds21 { get; set; }
        public double ds22 { get; set; }
        public double Angle { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
        public bool IsLemon { get; set; }
        public bool FullTorus { get; set; }
        public Point3d Center { get; set; } = Point3d.Origin;
        public Vector3d AxisOfSymmetry { get; set; } = Vector3d.XAxis;
        public Vector3d ReferenceAxis { get; set; } = Vector3d.XAxis;
    }

    /// <summary>
    /// CvtSphere copies Center and both poles. Radius is used twice: as the exported radius and as
    /// the radius of the sampled profile arc.
    /// </summary>
    public class IFCSphere : IFCSurface
    {
        public double Radius { get; set; }
        public Point3d Center { get; set; } = Point3d.Origin;
        public Point3d northPole { get; set; } = Point3d.Origin;
        public Point3d southPole { get; set; } = Point3d.Origin;
    }
    public class IFCHalfCylinder : IFCSurface
    {
        /// <summary>
        /// Copied as it stands to the exported half cylinder.
        /// </summary>
        public bool _isReducer;
        /// <summary>
        /// Every element must be a CircularArc3d. CvtHalfCylinder enumerates this list with a
        /// CircularArc3d loop variable, so any other Curve3d throws InvalidCastException during the
        /// cast.
        /// </summary>
        public List<Curve3d> _curves = new List<Curve3d>();
       
    }
    /// <summary>
    /// CvtPlanes exports only _points; _indexes and _innerpoints stay on this object.
    /// </summary>
    public class IFCFlatPlane : IFCSurface
    {
        public List<int> _indexes = new List<int>(); // FlatPlane        
        public List<PointXYZ> _points = new List<PointXYZ>(); // FlatPlane
        public List<List<PointXYZ>> _innerpoints = new List<List<PointXYZ>>(); // FlatPlane
    }
    /// <summary>
    /// Does not derive from IFCSurface. Its single point list is exported point by point into the
    /// target's _points.
    /// </summary>
    public class IFCExternalSurface 
    {
        public List<PointXYZ> _AllPoints = new List<PointXYZ>();
    }

    public class IFCNurbCurve
    {
        public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
        public List<double> uKnots { get; set; } = new List<double>();
        public List<double> weights { get; set; } = new List<double>();
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin;
        public int degree { get; set; }
    }

    /// <summary>
    /// The explicit cast never exports this type, and there is no AddTo* method for it, so these
    /// surfaces do not raise _iFaceCount. IsAssembly still counts them.
    /// </summary>
    public class IFCNurbSurface : IFCSurface
    {
        public int degreeInU { get; set; }
        public int degreeInV { get; set; }
        public int numControlPointsInU { get; set; }
        public int numControlPointsInV { get; set; }
        public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
        public List<double> uKnots { get; set; } = new List<double>();
        public List<double> vKnots { get; set; } = new List<double>();
        public List<double> weights { get; set; } = new List<double>();
        public List<IFCNurbCurve> nurbCurves { get; set; } = new List<IFCNurbCurve>();
        public List<CECircle> circleCurves { get; set; } = new List<CECircle>();
        public List<CEEllipse> ellipsCurves { get; set; } = new List<CEEllipse>();
        public List<CELine> lineCurves { get; set; } = new List<CELine>();
        public List<CEArc> arcleCurves { get; set; } = new List<CEArc>();
    }
    /// <summary>
    /// Each inner list is one point group. CvtTesselate keeps the nesting, so group k of the source
    /// becomes group k of the export.
    /// </summary>
    public class IFCTessellate : IFCSurface
    {
        public List<List<Point3d>> _AllPoints { get; set; } = new List<List<Point3d>>();
    }
    #endregion
    /// <summary>
    /// Collects one solid's faces, curves and texts with its part data. It counts faces added
    /// through AddTo*, classifies the solid from those counts and converts it through the explicit
    /// operator.
    /// </summary>
    internal class BrepSimpleClone
    {
        internal bool _IsInsulation;
        internal Plant3DPartData _plnt = new Plant3DPartData();
        /// <summary>
        /// iEllipCylinder is read only by IsEllipsoide and by the export constructor, and the copy
        /// constructor resets it to 0. RED, BLUE and GREEN pass unchanged to the export
        /// constructor. In this class _iFaceCount rises only in the AddTo* methods, so faces added
        /// straight to a list are not counted.
        /// </summary>
        internal int iEllipCylinder, RED, BLUE, GREEN, _iFaceCount;
        internal List<IFCFlatPlane> _planes = new List<IFCFlatPlane>();
        internal List<IFCSphere> _spheres = new List<IFCSphere>();
        internal List<IFCTorus> _toruses = new List<IFCTorus>();
        internal List<IFCCone> _cones = new List<IFCCone>();
        internal List<IFCHalfCylinder> _halfCylinders = new List<IFCHalfCylinder>();
        internal List<IFCCylinder> _cylinders = new List<IFCCylinder>();
        internal List<IFCExternalSurface> _externalSurfaces = new List<IFCExternalSurface>();
        internal List<CECurve> _curves = new List<CECurve>();
        internal List<IFCNurbSurface> _nurbSurfaces = new List<IFCNurbSurface>();
        internal List<IFCTessellate> _tesselates = new List<IFCTessellate>();
        internal List<CEText> Texts = new List<CEText>();
        /// <summary>
        /// Passed to the export constructor. A clone made by the copy constructor holds this same
        /// collection instance.
        /// </summary>
        internal StringCollection entNames = new StringCollection();
        internal string Name = "";
        /// <summary>
        /// All lists start empty, Name starts empty and every counter starts at zero.
        /// </summary>
        internal BrepSimpleClone() { }

        /// <summary>
        /// Builds a clone that shares the source's collections rather than copying them: each
        /// assigned list is the same instance, so adding through either object shows in both. With
        /// bAddPlanes true only _planes is taken; with false every other face list and _curves are
        /// taken, but not _planes. Texts are taken in neither case. _iFaceCount is copied whole, so
        /// Is* tests on the clone see the source's total face count.
        /// </summary>
        internal BrepSimpleClone(BrepSimpleClone brepSimpleClone, bool bAddPlanes)
        {
            _plnt = brepSimpleClone._plnt;
            // Resetting to 0 means IsEllipsoide is false for any clone.
            iEllipCylinder = 0;
            Name = brepSimpleClone.Name;
            RED = brepSimpleClone.RED;
            BLUE = brepSimpleClone.BLUE;
            GREEN = brepSimpleClone.GREEN;
            entNames = brepSimpleClone.entNames;
            _iFaceCount = brepSimpleClone._iFaceCount;
            _IsInsulation = brepSimpleClone._IsInsulation;

            if (bAddPlanes)
            {
                _planes = brepSimpleClone._planes;
            }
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
        /// Sums only cylinders, spheres, toruses, cones and NURBS surfaces; planes, half cylinders,
        /// external surfaces and tessellations do not count. Example: one cylinder and one torus
        /// sum to 2, giving true; one cone with ten planes sums to 1, giving false.
        /// </summary>
        internal bool IsAssembly()
        {
            return _cylinders.Count + _spheres.Count + _toruses.Count + _cones.Count + _nurbSurfaces.Count >= 2;
        }

        /// <summary>
        /// True only when iEllipCylinder is exactly 1, exactly two curves are stored and at most
        /// three faces have been counted.
        /// </summary>
        internal bool IsEllipsoide()
        {
            return iEllipCylinder == 1 && _curves.Count == 2 && _iFaceCount <= 3;
        }

        /// <summary>
        /// Example: one cone added through AddToCones and nothing else gives 1 and 1, so the result
        /// is true. A following AddToPlanes raises the face count to 2 and makes it false, even
        /// though the cone list is unchanged.
        /// </summary>
        internal bool IsSingleCone()
        {
            return _cones.Count == 1 && _iFaceCount == 1;
        }

        /// <summary>
        /// Same test as IsSingleCone, applied to the sphere list; the torus and cylinder versions
        /// below follow the same pattern.
        /// </summary>
        public bool IsSingleSphere()
        {
            return _spheres.Count == 1 && _iFaceCount == 1;
        }
        public bool IsSingleTorus()
        {
            return _toruses.Count == 1 && _iFaceCount == 1;
        }
        public bool IsSingleCylinder()
        {
            return _cylinders.Count == 1 && _iFaceCount == 1;
        }

        /// <summary>
        /// Each AddTo* method appends to its list and raises _iFaceCount by one. The Is* predicates
        /// compare against that count, so faces should enter through these methods rather than
        /// through the lists directly.
        /// </summary>
        public void AddToCones(IFCCone cone)
        {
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
        #region CVT to ifcout

        /// <summary>
        /// Normalizes the source normal and takes Vector3d.GetPerpendicularVector of it, storing
        /// the two as Normal and Perp, then copies the colour. Example: a normal of (0,0,5) is
        /// exported as (0,0,1).
        /// </summary>
        private static void SetCurveData(IFCoutCommon.CECurve lifc, CECurve tes)
        {
            Vector3d zAxis = new Vector3d(tes.Normal.x, tes.Normal.y, tes.Normal.z).GetNormal();
            Vector3d ZPerp = zAxis.GetPerpendicularVector();
            lifc.Normal = new IFCoutCommon.VectorXYZ(zAxis.X, zAxis.Y, zAxis.Z);
            lifc.Perp = new IFCoutCommon.VectorXYZ(ZPerp.X, ZPerp.Y, ZPerp.Z);
            lifc.Red = tes.Red; lifc.Blue = tes.Blue; lifc.Green = tes.Green;
        }

        /// <summary>
        /// Builds a fresh export list and assigns it, replacing ret._externalSurfaces rather than
        /// appending to it.
        /// </summary>
        private static void CvtErnalSurface(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCExternalSurface> surfaces = new List<IFCoutCommon.IFCExternalSurface>();
            foreach (IFCExternalSurface item in brep._externalSurfaces)
            {
                IFCoutCommon.IFCExternalSurface _extrnalSurface = new IFCoutCommon.IFCExternalSurface();
                foreach (PointXYZ pts in item._AllPoints)
                {
                    IFCoutCommon.PointXYZ _pts = new IFCoutCommon.PointXYZ(pts.x, pts.y, pts.z);
                    _extrnalSurface._points.Add(_pts);
                }
                surfaces.Add(_extrnalSurface);
            }
            ret._externalSurfaces = surfaces;
        }

        /// <summary>
        /// Copies every point and keeps the grouping. Example: two groups of three points become an
        /// export _AllPoints holding two lists of three points each.
        /// </summary>
        private static void CvtTesselate(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCTessellate> surfaces = new List<IFCoutCommon.IFCTessellate>();
            foreach (IFCTessellate item in brep._tesselates)
            {
                IFCoutCommon.IFCTessellate _tessela = new IFCoutCommon.IFCTessellate();
                List<List<IFCoutCommon.PointXYZ>> _allpts = new List<List<IFCoutCommon.PointXYZ>>();
                foreach (List<Point3d> _pointLst in item._AllPoints)
                {
                    List<IFCoutCommon.PointXYZ> _pts = new List<IFCoutCommon.PointXYZ>();
                    foreach (Point3d pts in _pointLst)
                    {
                        IFCoutCommon.PointXYZ _pt = new IFCoutCommon.PointXYZ(pts.X, pts.Y, pts.Z);
                        _pts.Add(_pt);
                    }
                    _allpts.Add(_pts);
                }
                _tessela._AllPoints = _allpts;
                
                surfaces.Add(_tessela);
            }
            ret._tesselates = surfaces;
        }

        /// <summary>
        /// Creates one export plane per source plane holding copies of its _points. The assigned
        /// list replaces ret._planes.
        /// </summary>
        private static void CvtPlanes(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCFlatPlane> plns = new List<IFCoutCommon.IFCFlatPlane>();
            foreach (IFCFlatPlane fp in brep._planes)
            {
                IFCoutCommon.IFCFlatPlane lifc = new IFCoutCommon.IFCFlatPlane();
                List<IFCoutCommon.PointXYZ> normals = new List<IFCoutCommon.PointXYZ>();
                foreach (PointXYZ pts in fp._points)
                {
                    IFCoutCommon.PointXYZ _pt = new IFCoutCommon.PointXYZ(pts.x, pts.y, pts.z);
                    normals.Add(_pt);
                }
                lifc._points = normals;
                plns.Add(lifc);
            }
            ret._planes = plns;
        }

        private static void CvtSphere(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCSphere> sps = new List<IFCoutCommon.IFCSphere>();
            foreach (IFCSphere sp in brep._spheres)
            {
                IFCoutCommon.IFCSphere lifc = new IFCoutCommon.IFCSphere();
                lifc.Radius = sp.Radius;
                lifc.northPole = new IFCoutCommon.PointXYZ(sp.northPole.X, sp.northPole.Y, sp.northPole.Z);
                lifc.southPole = new IFCoutCommon.PointXYZ(sp.southPole.X, sp.southPole.Y, sp.southPole.Z);
                lifc.Center = new IFCoutCommon.PointXYZ(sp.Center.X, sp.Center.Y, sp.Center.Z);
                lifc.bIsVoid = sp.bIsVoid;

                List<IFCoutCommon.PointXYZ> pts = new List<IFCoutCommon.PointXYZ>();
                // The profile is a half circle of sp.Radius centred on the world origin in the XY
                // plane, running from angle 0 to π about Z, measured from X. It does not depend on
                // sp.Center. Example: radius 2 runs from (2,0,0) through (0,2,0) to (-2,0,0).
                CircularArc3d circArc = new CircularArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, sp.Radius, 0D, Math.PI);
                PointOnCurve3d[] sppnts = circArc.GetSamplePoints(15);

                foreach (PointOnCurve3d p in sppnts)
                {
                    pts.Add(new IFCoutCommon.PointXYZ(p.Point.X, p.Point.Y, p.Point.Z));
                }
                lifc.SamplePoints = pts;
                sps.Add(lifc);
            }
            ret._spheres = sps;
        }

        private static void CvtCylinder(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCCylinder> cyls = new List<IFCoutCommon.IFCCylinder>();
            foreach (IFCCylinder cy in brep._cylinders)
            {
                IFCoutCommon.IFCCylinder lifc = new IFCoutCommon.IFCCylinder();
                // The radius, the two end points and the void flag describe the exported cylinder.
                lifc.Radius = cy.Radius;
                lifc.bIsVoid = cy.bIsVoid;
                lifc.startPt = new IFCoutCommon.PointXYZ(cy.startPt.X, cy.startPt.Y, cy.startPt.Z);
                lifc.endPt = new IFCoutCommon.PointXYZ(cy.endPt.X, cy.endPt.Y, cy.endPt.Z);
                cyls.Add(lifc);
            }
            // The fresh list replaces ret._cylinders.
            ret._cylinders = cyls;
        }

        private static void CvtToruse(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCTorus> lst = new List<IFCoutCommon.IFCTorus>();
            foreach (IFCTorus tori in brep._toruses)
            {
                IFCoutCommon.IFCTorus lifc = new IFCoutCommon.IFCTorus();
                lifc.MajorRadius = tori.MajorRadius;
                lifc.ds21 = tori.ds21;
                lifc.ds22 = tori.ds22;
                lifc.Angle = tori.Angle;
                lifc.MinorRadius = tori.MinorRadius;
                lifc.Center = new IFCoutCommon.PointXYZ(tori.Center.X, tori.Center.Y, tori.Center.Z);
                lifc.IsLemon = tori.IsLemon;
                lifc.FullTorus = tori.FullTorus;
                lifc.bIsVoid = tori.bIsVoid;
                lifc._surfaceType = IFCoutCommon.SurfaceType.Torus;
                // Normalizing changes only the exported copy. An AxisOfSymmetry of (0,0,3) is
                // written as (0,0,1), and the source vector is left as it was.
                Vector3d zNormal = tori.AxisOfSymmetry.GetNormal();
                lifc.AxisOfSymmetry = new IFCoutCommon.VectorXYZ(zNormal.X, zNormal.Y, zNormal.Z);
                zNormal = tori.ReferenceAxis.GetNormal();
                lifc.ReferenceAxis = new IFCoutCommon.VectorXYZ(zNormal.X, zNormal.Y, zNormal.Z);
                lst.Add(lifc);
            }
            ret._toruses = lst;
        }

        /// <summary>
        /// Dispatches on runtime type in a fixed order: line, polyline, arc, ellipse, circle. The
        /// first match wins, and a curve that matches none of them is dropped without notice. Every
        /// exported item takes its normal, perpendicular and colour from SetCurveData.
        /// </summary>
        private static void CvtCurve(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.CECurve> lst = new List<IFCoutCommon.CECurve>();
            foreach (CECurve curve in brep._curves)
            {
                if (curve is CELine l)
                {
                    CELine le = curve as CELine;
                    IFCoutCommon.CELine lline = new IFCoutCommon.CELine();
                    lline.StartPt = new IFCoutCommon.PointXYZ(le.StartPt.x, le.StartPt.y, le.StartPt.z);
                    lline.EndPt = new IFCoutCommon.PointXYZ(le.EndPt.x, le.EndPt.y, le.EndPt.z);
                    SetCurveData(lline, curve);
                    lst.Add(lline);

                }
                else if (curve is CEPolyline cpl)
                {
                    // A polyline is flattened: its lines and then its arcs are appended one by one
                    // to lst, so the export holds no polyline entry. Its segment order becomes all
                    // lines before all arcs, and each segment carries its own normal and colour
                    // rather than the polyline's.
                    CEPolyline _pl = curve as CEPolyline;
                    List<CEArc> arcs = _pl.Arcs;
                    List<CELine> isoLayered = _pl.Lines;

                    IFCoutCommon.CEPolyline lpolyCurve = new IFCoutCommon.CEPolyline();

                    foreach (CELine isoa in isoLayered)
                    {
                        IFCoutCommon.CELine isoItem = new IFCoutCommon.CELine();
                        isoItem.StartPt = new IFCoutCommon.PointXYZ(isoa.StartPt.x, isoa.StartPt.y, isoa.StartPt.z);
                        isoItem.EndPt = new IFCoutCommon.PointXYZ(isoa.EndPt.x, isoa.EndPt.y, isoa.EndPt.z);
                        SetCurveData(isoItem, isoa);
                        lst.Add(isoItem);
                    }

                    foreach (CEArc ace in arcs)
                    {
                        IFCoutCommon.CEArc isoItem = new IFCoutCommon.CEArc();
                        isoItem.Angle1 = ace.Angle1;
                        isoItem.Angle2 = ace.Angle2;
                        isoItem.Pt1 = new IFCoutCommon.PointXYZ(ace.Pt1.x, ace.Pt1.y, ace.Pt1.z);
                        isoItem.Pt2 = new IFCoutCommon.PointXYZ(ace.Pt2.x, ace.Pt2.y, ace.Pt2.z);
                        isoItem.Pt3 = new IFCoutCommon.PointXYZ(ace.Pt3.x, ace.Pt3.y, ace.Pt3.z);
                        isoItem.CalculatedRadius = ace.CalculatedRadius;
                        SetCurveData(isoItem, ace);
                        lst.Add(isoItem);
                    }                   
                }
                else if (curve is CEArc a)
                {
                    // Angles, the three points and the radius are copied as stored, with no
                    // recomputation.
                    CEArc arc = curve as CEArc;
                    IFCoutCommon.CEArc larc = new IFCoutCommon.CEArc();
                    larc.Angle1 = arc.Angle1;
                    larc.Angle2 = arc.Angle2;
                    larc.Pt1 = new IFCoutCommon.PointXYZ(arc.Pt1.x, arc.Pt1.y, arc.Pt1.z);
                    larc.Pt2 = new IFCoutCommon.PointXYZ(arc.Pt2.x, arc.Pt2.y, arc.Pt2.z);
                    larc.Pt3 = new IFCoutCommon.PointXYZ(arc.Pt3.x, arc.Pt3.y, arc.Pt3.z);
                    larc.CalculatedRadius = arc.CalculatedRadius;
                    SetCurveData(larc, curve);
                    lst.Add(larc);
                }
                else if (curve is CEEllipse ell)
                {
                    // MajorAxis and MinorAxis are exported as points, copied component by
                    // component.
                    CEEllipse el = curve as CEEllipse;
                    IFCoutCommon.CEEllipse lel = new IFCoutCommon.CEEllipse();
                    lel.Center = new IFCoutCommon.PointXYZ(el.Center.x, el.Center.y, el.Center.z);
                    lel.MajorAxis = new IFCoutCommon.PointXYZ(el.MajorAxis.x, el.MajorAxis.y, el.MajorAxis.z);
                    lel.MinorAxis = new IFCoutCommon.PointXYZ(el.MinorAxis.x, el.MinorAxis.y, el.MinorAxis.z);
                    lel.MajorRadius = el.MajorRadius;
                    lel.MinorRadius = el.MinorRadius;
                    SetCurveData(lel, curve);
                    lst.Add(lel);
                }
                else if (curve is CECircle cir)
                {
                    CECircle ccirc = curve as CECircle;
                    IFCoutCommon.CECircle lcir = new IFCoutCommon.CECircle();
                    lcir.Radius = ccirc.Radius;
                    lcir.Center = new IFCoutCommon.PointXYZ(ccirc.Center.x, ccirc.Center.y, ccirc.Center.z);
                    SetCurveData(lcir, curve);
                    lst.Add(lcir);
                }
            }
            ret._curves = lst;
        }

        /// <summary>
        /// Besides copying the stored values, derives a profile of the cone in the XY plane. pt1 is
        /// (Length,0,0), pt4 is (0,r1,0) and pt3 is (Length,r2,0), where r1 and r2 are the apex
        /// distances to the lower and upper section points, each multiplied by tan(HalfAngle).
        /// </summary>
        private static void CvtCone(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCCone> lst = new List<IFCoutCommon.IFCCone>();                
            foreach (IFCCone cne in brep._cones)
                {
                    IFCoutCommon.IFCCone lifc = new IFCoutCommon.IFCCone();
                    lifc.Radius = cne.Radius;
                    lifc.LowerBound = cne.LowerBound;
                    Vector3d zNormal = cne.AxisOfSymmetry.GetNormal();
                    lifc.AxisOfSymmetry = new IFCoutCommon.VectorXYZ(zNormal.X, zNormal.Y, zNormal.Z);
                    zNormal = cne.ReferenceAxis.GetNormal();
                    lifc.ReferenceAxis = new IFCoutCommon.VectorXYZ(zNormal.X, zNormal.Y, zNormal.Z);
                    lifc.HalfAngle = cne.HalfAngle;
                    lifc.bIsVoid = cne.bIsVoid;
                    lifc.Apex = new IFCoutCommon.PointXYZ(cne.Apex.X, cne.Apex.Y, cne.Apex.Z);
                    lifc.Length = cne.Length;
                    lifc.BaseCenter = new IFCoutCommon.PointXYZ(cne.BaseCenter.X, cne.BaseCenter.Y, cne.BaseCenter.Z);
                    // cp is offset by LowerBound along AxisOfSymmetry as stored, not normalized,
                    // so a non-unit axis scales the offset. Only the exported axis vectors are
                    // normalized.
                    Point3d cp = cne.BaseCenter + cne.AxisOfSymmetry * cne.LowerBound;
                    lifc.conebase = new IFCoutCommon.PointXYZ(cp.X, cp.Y, cp.Z);

                    // Example: BaseCenter (0,0,0), axis (0,0,1), LowerBound 0, Length 10, Apex
                    // (0,0,-5), HalfAngle π/4. This gives cp (0,0,0), NewBase (0,0,10), BaseRadius
                    // 15 and dapexLength 5.
                    Point3d NewBase = cp + cne.AxisOfSymmetry * cne.Length;
                    double BaseRadius = cne.Apex.DistanceTo(NewBase);
                    double dapexLength = cne.Apex.DistanceTo(cp);


                    Vector3d xParxis = Vector3d.XAxis;
                    Vector3d yParxis = Vector3d.YAxis;

                    Point3d pt = Point3d.Origin + xParxis * cne.Length;
                    // Continuing the example: tan(π/4) is 1, so halftotalleng is 15 and
                    // halfapexLength is 5. When Apex lies on the axis line, these products are the
                    // radii of the two sections.
                    double halftotalleng = BaseRadius * Math.Tan(cne.HalfAngle);
                    double halfapexLength = dapexLength * Math.Tan(cne.HalfAngle);

                    Point3d pt2 = Point3d.Origin + yParxis * (halfapexLength);
                    // In the example pt is (10,0,0), pt3 is (10,15,0) and pt2 is (0,5,0).
                    Point3d pt3 = pt + yParxis * halftotalleng;

                    // These receive the apex distances, not the section radii derived from them.
                    lifc.totlaleng = BaseRadius;
                    lifc.apexLength = dapexLength;

                    lifc.pt1 = new IFCoutCommon.PointXYZ(pt.X, pt.Y, pt.Z);
                    lifc.pt3 = new IFCoutCommon.PointXYZ(pt3.X, pt3.Y, pt3.Z);
                    // pt4 takes the lower-section point pt2; pt2 has no field of its own.
                    lifc.pt4 = new IFCoutCommon.PointXYZ(pt2.X, pt2.Y, pt2.Z);

                    lst.Add(lifc);

                }
            ret._cones = lst;
        }

        /// <summary>
        /// Copies colour and flags and normalizes the normal, deriving Perp as SetCurveData does.
        /// Origin is fixed at (0,0,0), RoleDescription is empty and Features is an empty list
        /// whatever the input holds.
        /// </summary>
        private static void CvtPlant3DPartData(BrepSimpleClone brepSimpleClone, ref IFCoutCommon.BrepSimpleClone ret)
        {//////////////////////
         // Plant3DPartData
         ///////////////////////////
            IFCoutCommon.Plant3DPartData lifcplnt = new IFCoutCommon.Plant3DPartData();
            lifcplnt.Red = brepSimpleClone._plnt.Red; lifcplnt.Blue = brepSimpleClone._plnt.Blue; lifcplnt.Green = brepSimpleClone._plnt.Green;
            Vector3d zAxis = new Vector3d(brepSimpleClone._plnt.Normal.x, brepSimpleClone._plnt.Normal.y, brepSimpleClone._plnt.Normal.z).GetNormal();
            Vector3d ZPerp = zAxis.GetPerpendicularVector();
            lifcplnt.Normal = new IFCoutCommon.VectorXYZ(zAxis.X, zAxis.Y, zAxis.Z);
            lifcplnt.Perp = new IFCoutCommon.VectorXYZ(ZPerp.X, ZPerp.Y, ZPerp.Z);

            lifcplnt.IsPlant3d = brepSimpleClone._plnt.IsPlant3d;
            // An insulation brep shares its part's data; it is written as class "Insulation" with
            // no Plant Guid, so it gets a GlobalId of its own.
            lifcplnt.PnPGuid = brepSimpleClone._IsInsulation ? "" : brepSimpleClone._plnt.PnPGuid;
            lifcplnt.StructuralName = brepSimpleClone._plnt.StructuralName;
            lifcplnt.IsStructural = brepSimpleClone._plnt.IsStructural;
            lifcplnt.PropNames = brepSimpleClone._plnt.PropNames;
            lifcplnt.PropValues = brepSimpleClone._plnt.PropValues;
            lifcplnt.IsBlock = brepSimpleClone._plnt.IsBlock;
            lifcplnt.PnPClassName = brepSimpleClone._IsInsulation ? "Insulation" : brepSimpleClone._plnt.PnPClassName;
            lifcplnt.Origin = new IFCoutCommon.PointXYZ(0, 0, 0);
            lifcplnt.RoleDescription = "";
            lifcplnt.ExtendedType = brepSimpleClone._plnt.ExtendedType;
            lifcplnt.InsulationDiameter = brepSimpleClone._plnt.InsulationDiameter;
            lifcplnt.Transparency = brepSimpleClone._plnt.Transparency;
            List<IFCoutCommon.Feature> featLst = new List<IFCoutCommon.Feature>();
            
            lifcplnt.XDATAListCol = new List<IFCoutCommon.XDATAList>();
            
            // Each XDATA set is rebuilt from its AppName and PropValues. The target list is
            // created fresh just above, so it holds exactly one entry per source set.
            foreach (var eonlyDataSet in brepSimpleClone._plnt.XDATAListCol)
            {
                IFCoutCommon.XDATAList xonlyDataSet = new IFCoutCommon.XDATAList(eonlyDataSet.AppName, eonlyDataSet.PropValues);
                lifcplnt.XDATAListCol.Add(xonlyDataSet);                
            }
                      
            lifcplnt.Features = featLst;
            ret._plnt = lifcplnt;
        }

        /// <summary>
        /// Copies each text field by field. Unlike curves, the normal is written as given, without
        /// normalization.
        /// </summary>
        private static void CvtText(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.CEText> textlist = new List<IFCoutCommon.CEText>();
            foreach (CEText text in brep.Texts)
            {
                IFCoutCommon.CEText ltext = new IFCoutCommon.CEText();
                ltext.Text = text.Text;
                ltext.Point = new IFCoutCommon.PointXYZ(text.Point.x, text.Point.y, text.Point.z);
                ltext.rotation = text.rotation;
                ltext.height = text.height;
                ltext.Normal = new IFCoutCommon.VectorXYZ(text.Normal.x, text.Normal.y, text.Normal.z);
                textlist.Add(ltext);
            }
            ret.Texts = textlist;
        }

        /// <summary>
        /// Produces one export half cylinder per source, carrying the reducer flag and one exported
        /// arc per stored arc.
        /// </summary>
        private static void CvtHalfCylinder(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCHalfCylinder> lst = new List<IFCoutCommon.IFCHalfCylinder>();
            foreach (IFCHalfCylinder hc in brep._halfCylinders)
            {
                IFCoutCommon.IFCHalfCylinder lifc = new IFCoutCommon.IFCHalfCylinder();
                lifc._isReducer = hc._isReducer;
                // Each arc gives its centre, start and end point, and its sweep counter-clockwise
                // about its unit normal.
                foreach (CircularArc3d arc in hc._curves)
                {
                    IFCoutCommon.CEArc larc = new IFCoutCommon.CEArc();
                    larc.Pt1 = new IFCoutCommon.PointXYZ(arc.Center.X, arc.Center.Y, arc.Center.Z);
                    larc.Pt2 = new IFCoutCommon.PointXYZ(arc.StartPoint.X, arc.StartPoint.Y, arc.StartPoint.Z);
                    larc.Pt3 = new IFCoutCommon.PointXYZ(arc.EndPoint.X, arc.EndPoint.Y, arc.EndPoint.Z);
                    larc.Angle1 = arc.StartAngle;
                    larc.Angle2 = arc.EndAngle;
                    larc.CalculatedRadius = arc.Radius;
                    larc.Normal = new IFCoutCommon.VectorXYZ(arc.Normal.X, arc.Normal.Y, arc.Normal.Z);
                    // Perp here is the arc's reference vector, the direction its angles are
                    // measured from, rather than a perpendicular derived as in SetCurveData.
                    larc.Perp = new IFCoutCommon.VectorXYZ(arc.ReferenceVector.X, arc.ReferenceVector.Y, arc.ReferenceVector.Z);
                    lifc._curves.Add(larc);
                }
                lst.Add(lifc);
            }
            ret._halfCylinders = lst;
        }
        #endregion

        /// <summary>
        /// Scalar fields go through the IFCoutCommon constructor. Each Cvt* helper fills a field of
        /// its own, so the order of the calls below does not change the result.
        /// </summary>
        public static explicit operator IFCoutCommon.BrepSimpleClone(BrepSimpleClone brep)
        {
            IFCoutCommon.BrepSimpleClone ret = new IFCoutCommon.BrepSimpleClone(brep.entNames, brep.iEllipCylinder, brep.Name, brep.RED, brep.BLUE, brep.GREEN, brep._iFaceCount);
            ret._IsInsulation = brep._IsInsulation;
            // Each list is converted only when it has items. An empty list leaves the target field
            // as the IFCoutCommon constructor set it. _nurbSurfaces are not converted here.
            if(brep._tesselates.Count > 0)
            {
                CvtTesselate(brep, ref ret);            
            }
            if (brep._planes.Count > 0)
            {
                CvtPlanes(brep, ref ret);
            }
            if (brep._spheres.Count > 0)
            {
                CvtSphere(brep, ref ret);
            }
            if (brep._cylinders.Count > 0)
            {
                CvtCylinder(brep, ref ret);
            }
            if (brep._toruses.Count > 0)
            {
                CvtToruse(brep, ref ret);
            }
            if (brep._curves.Count > 0) //Curve
            {
                CvtCurve(brep, ref ret);
            }
            if (brep._cones.Count > 0)
            {
                CvtCone(brep, ref ret);
            }
            if (brep.Texts.Count > 0)
            {
                CvtText(brep, ref ret);
            }
            if (brep._externalSurfaces.Count > 0) 
            {
                CvtErnalSurface(brep, ref ret);
            }
            if (brep._halfCylinders.Count > 0)
            {
                CvtHalfCylinder(brep, ref ret);
            }
            // Part data is converted on every cast, after the face lists, whether or not any list
            // had items.
            CvtPlant3DPartData(brep, ref ret);
            return ret;
        }

    }

    public class BrepNurbSpline
    {
        private int degree { get; set; }

        private IList<Point3d> controlPoints { get; set; } = new List<Point3d>();

        private IList<double> knotsU { get; set; } = new List<double>();

        private IList<double> knotsV { get; set; } = new List<double>();

        private IList<double> weights { get; set; } = new List<double>();
    }

}
