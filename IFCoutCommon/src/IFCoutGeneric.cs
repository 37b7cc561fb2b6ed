/*
 * Shared option enumerations for the export code: output length units, property export mode, IFC
 * schema version, surface kinds and fillet types.
 */
namespace IFCoutCommon
{
    public enum IFCUnits
    {
        Metre,
        Centimetre,
        Millimetre,
        Foot,
        Inch
    };

    public enum ExportedPropertyMode
    {
        Component,
        Standard,
        Tabbed
    };

    /// <summary>
    /// Numeric values are set explicitly and do not follow schema age, since IFC2x2 is 2 and IFC4
    /// is 1, so stored or compared integers must use these exact values.
    /// </summary>
    public enum IFCVersion
    {
        IFC2x3 = 0,
        IFC4 = 1,
        IFC2x2 = 2,
        IFC4X3 = 3
    };

    public enum SurfaceType
    {
        Sphere, Cylinder, Cone, Torus, Plane, Curve, HalfCylinder, None
    };
    public enum eFilletTypes
    {
        kFilletConvex,
        kFilletConcav,
        kFilletStraight
    };
}
