/*
 * IFCSurface subtype storing NURBS surface data, with separate U and V degrees, control point
 * counts and knot vectors, plus lists of boundary curves grouped by type.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    public class IFCNurbSurface : IFCSurface
    {
        public int degreeInU { get; set; }
        public int degreeInV { get; set; }

        /// <summary>
        /// Nothing here checks these counts against ControlPoints.Count, so keeping them consistent
        /// is up to whoever fills the object.
        /// </summary>
        public int numControlPointsInU { get; set; }
        public int numControlPointsInV { get; set; }

        public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
        public List<double> uKnots { get; set; } = new List<double>();
        public List<double> vKnots { get; set; } = new List<double>();
        public List<double> weights { get; set; } = new List<double>();

        

        /// <summary>
        /// Curves are kept in one list per curve type, and every list starts empty.
        /// </summary>
        public List<IFCNurbCurve> nurbCurves { get; set; } = new List<IFCNurbCurve>();
        public List<CECircle> circleCurves { get; set; } = new List<CECircle>();
        public List<CEEllipse> ellipsCurves { get; set; } = new List<CEEllipse>();
        public List<CELine> lineCurves { get; set; } = new List<CELine>();
        public List<CEArc> arcleCurves { get; set; } = new List<CEArc>();

    }
}
