/*
 * Mutable data holders: one IFCSurface subtype with indexes, points and nested point lists, and
 * one unrelated class holding only points.
 */
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    public class IFCFlatPlane : IFCSurface
    {
        public List<int> _indexes = new List<int>();
        public List<PointXYZ> _points = new List<PointXYZ>();
        public List<List<PointXYZ>> _innerpoints = new List<List<PointXYZ>>();
        
    }
    public class IFCExternalSurface
    {
        public List<PointXYZ> _points = new List<PointXYZ>();    
    }
}
