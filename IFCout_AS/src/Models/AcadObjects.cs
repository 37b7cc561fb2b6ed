/*
 * Declares an internal interface for types that yield child items of a chosen type, plus
 * logic-free enums naming fillet, surface, IFC release, plant part, structural and steel shape
 * kinds.
 */
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    /// <summary>
    /// Only types in this assembly can implement it, since it is internal.
    /// </summary>
    internal interface IParent<T>
    {
        IEnumerable<T> GetChildren();
    }

    

    public enum eFilletTypes
    {
        kFilletConvex,
        kFilletConcav,
        kFilletStraight
    }

    public enum SurfaceType
    {
        Sphere,
        Cylinder,
        Cone,
        Torus,
        Plane,
        Curve,
        HalfCylinder,
        None
    }

    /// <summary>
    /// IFC2x3 is 0 and the default, while IFC2x2 is 2, so numeric order of members does not follow
    /// their names.
    /// </summary>
    public enum ReleaseVersion
    {
        IFC2x3,
        IFC4,
        IFC2x2
    }

    public enum Plant3DPartType
    {
        Pipe,
        Elbow,
        BlindFlange,
        Cap,
        Coupling,
        Cross,
        Flange,
        Olet,
        Plug,
        Reducer,
        Tee,
        Valve,
        Support,
        Instrument,
        Tank,
        Heater,
        Pump,
        Vessel,
        Connector,
        Solid3d
    }

    public enum StructType { Column, Beam, Connection }

    public enum SteelShapeType
    {
        W,
        C,
        WT,
        S,
        ST,
        L,
        LU,
        M,
        MC,
        MT,
        PIPE,
        HSSREC,
        HSSROUND,
        HSSSQUARE,
        HP
    }
}
