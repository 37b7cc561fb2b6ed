/*
 * Holds NURBS surface data: U and V degrees, control points, knot vectors and spline curves, all
 * private, with each list starting empty.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace EllaVio.Models
{
    public class BrepNurbSurface
    {
        private int degreeU { get; set; }
        private int degreeV { get; set; }

        private IList<Point3d> controlPoints { get; set; } = new List<Point3d>();

        private IList<double> knotsU { get; set; } = new List<double>();
        private IList<double> knotsV { get; set; } = new List<double>();

        private IList<BrepNurbSpline> _Curves { get; set; } = new List<BrepNurbSpline>();
    }
}
