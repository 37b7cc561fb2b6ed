/*
 * Plain data types carry geometry and properties: points, vectors, curves, openings, features and
 * per-part property lists. Every curve type derives from CECurve, so each one carries an RGB
 * colour and Normal and Perp vectors. Plant3DPartData also derives from CECurve and adds a lookup
 * by name over two parallel lists. Point3D compares by exact coordinates so that it can serve as a
 * dictionary key. PointXYZ is a mutable class with a distance method and a combined coordinate
 * hash.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GeometryGym.Ifc;
using Microsoft.Win32;
using System.Linq.Expressions;

namespace IFCoutCommon
{
    public class PropData
    {
        public string ClassName { get; set; }= "";
        public string Property { get; set; }= "";
        public string ModifiedProperty { get; set; }= "";
        public PropData()
        {

        }
    }
    public class CustomizedProps
    {
        public string Name { get; set; }= "";
        public List<PropData> _PropData { get; set; }= new List<PropData>();
        public string OrignalName { get; set; }= "";
        /// <summary>
        /// Internal, so only this assembly can set it; it has no initializer and stays null until
        /// assigned.
        /// </summary>
        internal List<IfcPropertySet> groupProps { get; set; }
    }

    /// <summary>
    /// Marked [Serializable], so runtime serializers that honour the attribute can write and read
    /// it.
    /// </summary>
    [Serializable]
    public class EntitlementResponse
    {
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
public class CEOpening
    {
        public IfcExtrudedAreaSolid OpenSol { get; set; }
        public PointXYZ Center { get; set; }
        public VectorXYZ Normal { get; set; }
        public VectorXYZ Perp { get; set; }
    }
    public class GeneralCommon {
    }
    /// <summary>
    /// Both constructors set all three components; the parameterless one gives the zero vector.
    /// </summary>
    public class VectorXYZ
    {

        public VectorXYZ()
        {
            this.x = 0.0;
            this.y = 0.0; 
            this.z = 0.0; 
        }
        public VectorXYZ(double _x, double _y, double _z)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }
    /// <summary>
    /// The colour is three separate ints; Normal and Perp start as zero vectors, not null.
    /// </summary>
    public class CECurve
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public VectorXYZ Normal { get; set; } = new VectorXYZ();
        public VectorXYZ Perp { get; set; } = new VectorXYZ();
    }
    public class Feature
    {
        public string Tag1 { get; set; }= "";
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ StartPt { get; set; } = new PointXYZ();
        public PointXYZ EndPt { get; set; } = new PointXYZ();
        public VectorXYZ Normal { get; set; } = new VectorXYZ();
        public VectorXYZ Negate { get; set; } = new VectorXYZ();
        public List<PointXYZ> FeaturesPts { get; set; }= new List<PointXYZ>();
        public bool IsHole { get; set; }
        public double HoleDimOrXDist { get; set; }
        public double HoleDepthOrYDist { get; set; }
    } 
    public class XDATAList
    {
        public string AppName{ get; set; }= "";
        public List<string> PropValues { get; set; }= new List<string>();

        public XDATAList(string appName, List<string> propValues)
        {
            AppName = appName;
            PropValues = propValues;
        }
    } 
    /// <summary>
    /// Adds part flags, properties, features and extended data to the colour and axes it inherits
    /// from CECurve.
    /// </summary>
    public class Plant3DPartData:CECurve
    {
        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }
        public bool IsBlock { get; set; }
        public double InsulationDiameter { get; set; }
        /// <summary>
        /// Matches key against PropNames without regard to case and returns the value at the same
        /// position in PropValues. It returns "" when no name matches or when the value list is too
        /// short. A null key throws on ToUpper.
        /// </summary>
        public string Find(string key)
        {
            int i = 0;

            foreach(string prop in PropNames)
            {
                if (key.ToUpper().Equals(prop.ToUpper()))
                {
                    // With names [Size, Spec] and values [DN50], Find("spec") matches at index 1,
                    // but the count of 1 is not greater than 1, so the loop goes on and finally
                    // returns "".
                    if (PropValues.Count > i)
                        return PropValues[i];
                }
                i++;
            }
            return "";
        }
        /// <summary>
        /// Parallel to PropValues: the name at index i belongs to the value at index i.
        /// </summary>
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public string PnPClassName { get; set; } = "";
        public string StructuralName { get; set; } = "";
        public List<Feature> Features { get; set; } = new List<Feature>();
        public PointXYZ Origin { get; set; } = new PointXYZ();
        public string RoleDescription = "";
        public string ExtendedType { get; set; } = "";
        public List<XDATAList> XDATAListCol = new List<XDATAList>();

        /// <summary>
        /// Starts at 0.5 unless the producer sets it.
        /// </summary>
        public double Transparency { get; set; } = 0.5;
        public string PnPGuid { get; set; } = "";
    }
    public class CELine : CECurve
    {
        public PointXYZ StartPt { get; set; } = new PointXYZ();
        public PointXYZ EndPt { get; set; } = new PointXYZ();
     }
    public class CEGrid : CECurve
    {
        public PointXYZ StartPt { get; set; } = new PointXYZ();
        public PointXYZ EndPt { get; set; } = new PointXYZ();
        public string Bubble { get; set; } = "";
    }
    public class CEArc : CECurve
    {
        public PointXYZ Pt1{ get; set; } = new PointXYZ();
        public PointXYZ Pt2{ get; set; } = new PointXYZ();
        public PointXYZ Pt3{ get; set; } = new PointXYZ();
        public double Angle1 { get; set; }
        public double Angle2 { get; set; }
        public double CalculatedRadius{ get; set; }
    }
    public class CECircle : CECurve
    {
        public PointXYZ Center { get; set; } = new PointXYZ();
        public double Radius { get; set; }
    }
    public class CEEllipse : CECurve
    {
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ MajorAxis { get; set; } = new PointXYZ();
        public PointXYZ MinorAxis { get; set; } = new PointXYZ();
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
    }
    /// <summary>
    /// The constructor creates both lists, so Arcs and Lines start empty, not null.
    /// </summary>
    public class CEPolyline : CECurve
    {
        public CEPolyline()
        {
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
        }
        public List<CEArc> Arcs{ get; set; } 
        public List<CELine> Lines{ get; set; } 
    }
    public class CEText : CECurve
    {
        public PointXYZ Point { get; set; } = new PointXYZ();
        public string Text { get; set; } = "";
        public double rotation { get; set; }
        public double height { get; set; }
    }
    /// <summary>
    /// A point compared by exact value: PointIndex keys a dictionary with it.
    /// </summary>
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// Exact comparison with no tolerance: two values that differ only by rounding give two
        /// distinct keys.
        /// </summary>
        public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
        /// <summary>
        /// The tuple hash is built from the same three values that Equals compares, so equal points
        /// land in the same bucket.
        /// </summary>
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
    }
    public class PointXYZ
    {
        public PointXYZ()
        {
            this.x = 0.0;
            this.y = 0.0; 
            this.z = 0.0; 
        }
        public PointXYZ(double _x, double _y, double _z)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
        }
        /// <summary>
        /// Euclidean distance: from (0,0,0) to (3,4,0), it gives sqrt(9+16+0) = 5.
        /// </summary>
        public double DistanceTo(PointXYZ p)
        {
            var dx = p.x - this.x;
            var dy = p.y - this.y;
            var dz = p.z - this.z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        /// <summary>
        /// Starts from 17 and then, for each coordinate in turn, multiplies by 23 and adds that
        /// coordinate's hash. Equals is not overridden, so equality stays by reference.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17 * 23 + this.x.GetHashCode();
            hash = hash * 23 + this.y.GetHashCode();
            hash = hash * 23 + this.z.GetHashCode();
            return hash;
        }
    }
}
