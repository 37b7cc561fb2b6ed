/*
 * Data holder for a NURBS curve's degree, control points, knots, weights and end points; unlike
 * the surface classes, it does not derive from IFCSurface.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    public class IFCNurbCurve
    {
        public int degree { get; set; }
        public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
        public List<double> uKnots { get; set; } = new List<double>();
        public List<double> weights { get; set; } = new List<double>();

        /// <summary>
        /// Both end points start at the origin until they are set.
        /// </summary>
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin;
    }
}
