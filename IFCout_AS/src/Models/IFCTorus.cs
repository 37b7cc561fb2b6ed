/*
 * IFCSurface subtype holding torus parameters: radii, angle, center, two axes and two flags.
 */
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS.Models
{
    public class IFCTorus : IFCSurface
    {
        public double ds21 { get; set; }
        public double ds22 { get; set; }
        public double Angle { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }

        public Point3d Center { get; set; } = Point3d.Origin;

        /// <summary>
        /// Both axes default to the X axis, so they coincide until they are set.
        /// </summary>
        public Vector3d AxisOfSymmetry { get; set; } = Vector3d.XAxis;

        public Vector3d ReferenceAxis { get; set; } = Vector3d.XAxis;

        public bool IsLemon { get; set; }

        public bool FullTorus { get; set; }
    }
}
