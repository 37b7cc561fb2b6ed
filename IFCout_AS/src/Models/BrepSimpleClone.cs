using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace IFCout_AS.Models
{
    /// <summary>
    /// The faces, curves and texts of one exported object, sorted by kind, with its part data.
    /// _planes holds one body; with several bodies each gets its own plane list in _Multiplanes.
    /// The AddTo methods keep _iFaceCount in step with the lists. It converts implicitly to the
    /// IFCoutCommon.BrepSimpleClone that EntryPoint.GenerateIFCModel writes.
    /// </summary>
    public class BrepSimpleClone
    {
        public int iEllipCylinder, _iFaceCount;
        public Plant3DPartData _plnt = new Plant3DPartData();
        public List<IFCFlatPlane> _planes = new List<IFCFlatPlane>();
        public List<List<IFCFlatPlane>> _Multiplanes = new List<List<IFCFlatPlane>>();
        public List<IFCSphere> _spheres = new List<IFCSphere>();
        public List<IFCTorus> _toruses = new List<IFCTorus>();
        public List<IFCCone> _cones = new List<IFCCone>();
        public List<IFCHalfCylinder> _halfCylinders = new List<IFCHalfCylinder>();
        public List<IFCCylinder> _cylinders = new List<IFCCylinder>();
        public List<CECurve> _curves = new List<CECurve>();
        public List<IFCTessellate> _tesselates = new List<IFCTessellate>();
        public List<CEText> Texts = new List<CEText>();
        public StringCollection entNames = new StringCollection();

        public void AddToPlanes(IFCFlatPlane pl)
        {
            _iFaceCount++;
            _planes.Add(pl);
        }
        public void AddToSpheres(IFCSphere sphere)
        {
            _iFaceCount++;
            _spheres.Add(sphere);
        }
        public void AddToToruses(IFCTorus torus)
        {
            _iFaceCount++;
            _toruses.Add(torus);
        }
        public void AddToCones(IFCCone cone)
        {
            _iFaceCount++;
            _cones.Add(cone);
        }
        public void AddToHalfCylinders(IFCHalfCylinder cy)
        {
            _iFaceCount++;
            _halfCylinders.Add(cy);
        }
        public void AddToCylinders(IFCCylinder cy)
        {
            _iFaceCount++;
            _cylinders.Add(cy);
        }

        /// <summary>
        /// Copies everything into the writer's own types: planes with their inner contours, every
        /// body of _Multiplanes, the solids, the curves, the texts, the tessellations and the part
        /// data with its features (holes, fillets, grid lines). Half cylinders keep their flags and
        /// their two arcs.
        /// </summary>
        public static implicit operator IFCoutCommon.BrepSimpleClone(BrepSimpleClone b)
        {
            IFCoutCommon.BrepSimpleClone r = new IFCoutCommon.BrepSimpleClone(b.entNames, b.iEllipCylinder, "", 0, 0, 0, b._iFaceCount);
            r._planes = b._planes.Select(Cvt).ToList();
            r._Multiplanes = b._Multiplanes.Select(l => l.Select(Cvt).ToList()).ToList();
            r._spheres = b._spheres.Select(Cvt).ToList();
            r._toruses = b._toruses.Select(Cvt).ToList();
            r._cones = b._cones.Select(Cvt).ToList();
            r._halfCylinders = b._halfCylinders.Select(h => Surface(new IFCoutCommon.IFCHalfCylinder { _isReducer = h._isReducer, _curves = h._curves.OfType<CircularArc3d>().Select(Cvt).ToList() }, h)).ToList();
            r._cylinders = b._cylinders.Select(c => Surface(new IFCoutCommon.IFCCylinder { Radius = c.Radius, startPt = Cvt(c.startPt), endPt = Cvt(c.endPt) }, c)).ToList();
            r._curves = b._curves.Select(Cvt).Where(c => c != null).ToList();
            r._tesselates = b._tesselates.Select(t => Surface(new IFCoutCommon.IFCTessellate { _AllPoints = t._AllPoints.Select(l => l.Select(Cvt).ToList()).ToList() }, t)).ToList();
            r.Texts = b.Texts.Select(t => Curve(new IFCoutCommon.CEText { Text = t.Text, Point = Cvt(t.Point), rotation = t.rotation, height = t.height, Normal = new IFCoutCommon.VectorXYZ(t.Normal.x, t.Normal.y, t.Normal.z) }, t)).ToList();
            r._plnt = Cvt(b._plnt);
            return r;
        }

        private static IFCoutCommon.PointXYZ Cvt(Point3d p)
        {
            return new IFCoutCommon.PointXYZ(p.X, p.Y, p.Z);
        }
        private static IFCoutCommon.PointXYZ Cvt(PointXYZ p)
        {
            return new IFCoutCommon.PointXYZ(p.x, p.y, p.z);
        }
        private static IFCoutCommon.PointXYZ Cvt(Autodesk.AdvanceSteel.Geometry.Point3d p)
        {
            return new IFCoutCommon.PointXYZ(p.x, p.y, p.z);
        }
        private static IFCoutCommon.VectorXYZ Cvt(Vector3d v)
        {
            return new IFCoutCommon.VectorXYZ(v.X, v.Y, v.Z);
        }
        /// <summary>
        /// Centre, start and end point, and the sweep counter-clockwise about the unit normal.
        /// </summary>
        private static IFCoutCommon.CEArc Cvt(CircularArc3d a)
        {
            return new IFCoutCommon.CEArc { Pt1 = Cvt(a.Center), Pt2 = Cvt(a.StartPoint), Pt3 = Cvt(a.EndPoint), Angle1 = a.StartAngle, Angle2 = a.EndAngle, CalculatedRadius = a.Radius, Normal = Cvt(a.Normal), Perp = Cvt(a.ReferenceVector) };
        }
        private static T Surface<T>(T s, IFCSurface from) where T : IFCoutCommon.IFCSurface
        {
            s.bIsVoid = from.bIsVoid;
            s._surfaceType = (IFCoutCommon.SurfaceType)from._surfaceType;
            return s;
        }
        private static T Curve<T>(T c, CECurve from) where T : IFCoutCommon.CECurve
        {
            c.Red = from.Red;
            c.Green = from.Green;
            c.Blue = from.Blue;
            return c;
        }

        private static IFCoutCommon.IFCFlatPlane Cvt(IFCFlatPlane p)
        {
            IFCoutCommon.IFCFlatPlane r = Surface(new IFCoutCommon.IFCFlatPlane(), p);
            r._indexes = new List<int>(p._indexes);
            r._points = p._points.Select(Cvt).ToList();
            r._innerpoints = p._innerpoints.Select(l => l.Select(Cvt).ToList()).ToList();
            return r;
        }

        /// <summary>
        /// The writer revolves SamplePoints about the X axis through the centre: a half circle of
        /// the radius about the origin, 15 points from angle 0 to pi.
        /// </summary>
        private static IFCoutCommon.IFCSphere Cvt(IFCSphere s)
        {
            IFCoutCommon.IFCSphere r = Surface(new IFCoutCommon.IFCSphere(), s);
            r.Radius = s.Radius;
            r.Center = Cvt(s.Center);
            r.northPole = Cvt(s.northPole);
            r.southPole = Cvt(s.southPole);
            r.SamplePoints = new CircularArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, s.Radius, 0, Math.PI).GetSamplePoints(15).Select(p => Cvt(p.Point)).ToList();
            return r;
        }

        private static IFCoutCommon.IFCTorus Cvt(IFCTorus t)
        {
            IFCoutCommon.IFCTorus r = Surface(new IFCoutCommon.IFCTorus(), t);
            r.ds21 = t.ds21;
            r.ds22 = t.ds22;
            r.Angle = t.Angle;
            r.IsLemon = t.IsLemon;
            r.FullTorus = t.FullTorus;
            r.MajorRadius = t.MajorRadius;
            r.MinorRadius = t.MinorRadius;
            r.Center = Cvt(t.Center);
            r.AxisOfSymmetry = Cvt(t.AxisOfSymmetry.GetNormal());
            r.ReferenceAxis = Cvt(t.ReferenceAxis.GetNormal());
            return r;
        }

        /// <summary>
        /// Also builds the profile the writer revolves, in the cone's own frame (X along the axis,
        /// Y radial): conebase is the near end, LowerBound along the axis from BaseCenter, and the
        /// far end lies Length further. pt4 is the near-end rim, pt1 the far-end centre and pt3 the
        /// far-end rim, the radii following the half angle from the apex. Example: apex at the
        /// origin, axis Z, BaseCenter (0,0,2), LowerBound 0, Length 4, 45° give apexLength 2,
        /// totlaleng 6, pt4 (0,2,0), pt1 (4,0,0) and pt3 (4,6,0).
        /// </summary>
        private static IFCoutCommon.IFCCone Cvt(IFCCone c)
        {
            IFCoutCommon.IFCCone r = Surface(new IFCoutCommon.IFCCone(), c);
            r.Radius = c.Radius;
            r.Length = c.Length;
            r.LowerBound = c.LowerBound;
            r.HalfAngle = c.HalfAngle;
            r.BaseCenter = Cvt(c.BaseCenter);
            r.Apex = Cvt(c.Apex);
            r.AxisOfSymmetry = Cvt(c.AxisOfSymmetry.GetNormal());
            r.ReferenceAxis = Cvt(c.ReferenceAxis.GetNormal());
            Point3d near = c.BaseCenter + c.AxisOfSymmetry * c.LowerBound;
            r.conebase = Cvt(near);
            r.apexLength = c.Apex.DistanceTo(near);
            r.totlaleng = c.Apex.DistanceTo(near + c.AxisOfSymmetry * c.Length);
            r.pt1 = new IFCoutCommon.PointXYZ(c.Length, 0, 0);
            r.pt3 = new IFCoutCommon.PointXYZ(c.Length, r.totlaleng * Math.Tan(c.HalfAngle), 0);
            r.pt4 = new IFCoutCommon.PointXYZ(0, r.apexLength * Math.Tan(c.HalfAngle), 0);
            return r;
        }

        /// <summary>
        /// Lines, arcs, circles and ellipses, the curves the parsers make; any other gives null. A
        /// set normal is made unit length and given a perpendicular, the reference direction of
        /// the curve's placement; an ellipse's is its major axis.
        /// </summary>
        private static IFCoutCommon.CECurve Cvt(CECurve c)
        {
            IFCoutCommon.CECurve r = null;
            if (c is CELine l)
                r = new IFCoutCommon.CELine { StartPt = Cvt(l.StartPt), EndPt = Cvt(l.EndPt) };
            else if (c is CEArc a)
                r = new IFCoutCommon.CEArc { Pt1 = Cvt(a.Pt1), Pt2 = Cvt(a.Pt2), Pt3 = Cvt(a.Pt3), Angle1 = a.Angle1, Angle2 = a.Angle2, CalculatedRadius = a.CalculatedRadius };
            else if (c is CECircle ci)
                r = new IFCoutCommon.CECircle { Center = Cvt(ci.Center), Radius = ci.Radius };
            else if (c is CEEllipse e)
                r = new IFCoutCommon.CEEllipse { Center = Cvt(e.Center), MajorAxis = Cvt(e.MajorAxis), MinorAxis = Cvt(e.MinorAxis), MajorRadius = e.MajorRadius, MinorRadius = e.MinorRadius };
            else
                return null;
            Vector3d n = new Vector3d(c.Normal.x, c.Normal.y, c.Normal.z);
            if (n.Length > 0)
            {
                r.Normal = Cvt(n.GetNormal());
                r.Perp = Cvt(n.GetNormal().GetPerpendicularVector());
            }
            if (c is CEEllipse el)
                r.Perp = Cvt(new Vector3d(el.MajorAxis.x, el.MajorAxis.y, el.MajorAxis.z).GetNormal());
            return Curve(r, c);
        }

        private static IFCoutCommon.Plant3DPartData Cvt(Plant3DPartData p)
        {
            IFCoutCommon.Plant3DPartData r = Curve(new IFCoutCommon.Plant3DPartData(), p);
            r.IsStructural = p.IsStructural;
            r.IsPlant3d = p.IsPlant3d;
            r.IsBlock = p.IsBlock;
            r.InsulationDiameter = p.InsulationDiameter;
            r.PropNames = p.PropNames;
            r.PropValues = p.PropValues;
            r.PnPClassName = p.PnPClassName;
            r.StructuralName = p.StructuralName;
            r.RoleDescription = p.RoleDescription;
            r.ExtendedType = p.ExtendedType;
            r.Transparency = p.Transparency;
            r.PnPGuid = p.PnPGuid;
            r.XDATAListCol = p.XDATAListCol.Select(x => new IFCoutCommon.XDATAList(x.AppName, x.PropValues)).ToList();
            r.Features = p.Features.Select(Cvt).ToList();
            return r;
        }

        private static IFCoutCommon.Feature Cvt(Feature f)
        {
            IFCoutCommon.Feature r = new IFCoutCommon.Feature();
            r.Tag1 = f.Tag1;
            r.IsHole = f.IsHole;
            r.HoleDimOrXDist = f.HoleDimOrXDist;
            r.HoleDepthOrYDist = f.HoleDepthOrYDist;
            r.Center = Cvt(f.Center);
            r.StartPt = Cvt(f.StartPt);
            r.EndPt = Cvt(f.EndPt);
            r.Normal = new IFCoutCommon.VectorXYZ(f.Normal.x, f.Normal.y, f.Normal.z);
            r.FeaturesPts = f.FeaturesPts.Select(Cvt).ToList();
            return r;
        }
    }
}
