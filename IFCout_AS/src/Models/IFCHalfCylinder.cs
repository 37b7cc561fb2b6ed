/*
 * IFCSurface subtype holding a Curve3d list and a reducer flag that starts false.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    public class IFCHalfCylinder : IFCSurface
    {
        public bool _isReducer = false;
        public List<Curve3d> _curves = new List<Curve3d>();
    }
}
