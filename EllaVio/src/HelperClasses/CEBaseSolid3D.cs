/*
 * Extends CECurve with solid-part inputs: part type, radius, taper angle (default 0), start and
 * end points, a reference axis and a profile point list.
 */
using EllaVio.Models;
using System;
using System.Collections.Generic;

namespace EllaVio.HelperClasses
{

    [Serializable]
    public class CEBaseSolid3D : CECurve
    {
        public Plant3DPartType Plant3DPartType { get; set; }
        public double Radius { get; set; }
        public double TaperAngle { get; set; } = 0;

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public VectorXYZ ReferenceAxis { get; set; }
        public List<PointXYZ> PlaneProfile { get; set; }

    }
}
