/*
 * Minimal 3D point and vector math on three public coordinates; each operation returns a new XYZ.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace EllaVio.HelperClasses
{
    internal class XYZ
    {

        public double _x;
        public double _y;
        public double _z;

        public XYZ(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// <summary>
        /// Divides by the length, so (3,4,0) gives (0.6,0.8,0); a zero vector yields NaN
        /// components.
        /// </summary>
        public XYZ Normalize()
        {
            double distance = System.Math.Sqrt(_x * _x + _y * _y + _z * _z);
            return new XYZ(_x / distance, _y / distance, _z / distance);
        }

        /// <summary>
        /// Returns pt minus this point: (1,2,3) to (4,6,3) gives (3,4,0), whose length, as
        /// DistanceTo reports, is 5.
        /// </summary>
        public XYZ Vector(XYZ pt)
        {
            return new XYZ(pt._x - _x, pt._y - _y, pt._z - _z);
        }

        public double DistanceTo(XYZ pt)
        {
            double dx = _x - pt._x;
            double dy = _y - pt._y;
            double dz = _z - pt._z;
            double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
            return distance;
        }

    }
}
