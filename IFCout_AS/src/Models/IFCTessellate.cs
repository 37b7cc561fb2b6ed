/*
 * IFCSurface subtype holding point lists, with PointExists checking whether a point is already in
 * _point within a fixed tolerance.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    public class IFCTessellate : IFCSurface
    {
        public List<Point3d> _point { get; set; } = new List<Point3d>();
        public List<List<Point3d>> _meshes { get; set; } = new List<List<Point3d>>();
        public List<List<Point3d>> _AllPoints { get; set; } = new List<List<Point3d>>();

        /// <summary>
        /// Linear scan that returns true on the first stored point closer than 0.001 to pt, so an
        /// empty _point always gives false.
        /// </summary>
        public bool PointExists(Point3d pt)
        {

            foreach(Point3d point in this._point)
            {
                if (point.DistanceTo(pt) < 0.001)
                {
                    return true;
                }
            }
            return false; 
        }

    }
}
