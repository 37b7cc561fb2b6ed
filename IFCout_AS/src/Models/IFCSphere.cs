/*
 * IFCSurface subtype holding a sphere's radius, center and two pole points, with all three points
 * starting at the origin.
 */
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS.Models
{
    public class IFCSphere : IFCSurface
    {
        public double Radius { get; set; }

        public Point3d Center { get; set; } = Point3d.Origin;
        public Point3d northPole { get; set; } = Point3d.Origin;
        public Point3d southPole { get; set; } = Point3d.Origin;


    }
}
