/*
 * Declares enums naming drawing element kinds, extrusion kinds, units, connection and insertion
 * choices, stick frame line and member kinds, section shapes, material kinds, planes and a
 * one-value category. None carries logic, and since no member sets a value, each takes its number
 * from its position, starting at zero.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS.HelperClasses
{
    /// <summary>
    /// default(CEType) is Line, not None, because Line is member zero; None is 11 and StickFrame
    /// follows it at 12.
    /// </summary>
    public enum CEType
    {
        Line,
        Arc,
        Circle,
        Text,
        Ellipse,
        Polyline,
        Family,
        Grid,
        PropertyLine,
        Level,
        CustomFamily,
        None,
        StickFrame
    }

    /// <summary>
    /// Revlove is 1 here while Revolve is 2 in ExtrudeType, so converting between the two enums
    /// must go by name, not by cast.
    /// </summary>
    public enum CEExtrudeType
    {
        Extrude,
        Revlove
    }

    public enum IFCUnits
    {
        Metre,
        Centimetre,
        Millimetre,
        Foot,
        Inch
    }

    public enum ExtrudeType
    {
        Extrude,
        Sweep,
        Revolve,
        Loft
    }

    public enum ConnectionMode
    {
        Auto,
        Manual,
        Insert
    }

    /// <summary>
    /// FrameColumn (1) and Column (6) are separate members with different numbers.
    /// </summary>
    public enum InsertionOption
    {
        Door,

        /// <summary>Frame column</summary>
        FrameColumn,

        /// <summary>Infrastructure footing</summary>
        Footing,

        /// <summary>Frame beam system</summary>
        FrameBeamSystem,

        /// <summary>Frame beam</summary>
        FrameBeam,

        /// <summary>Frame Wall</summary>
        FrameWall,

        /// <summary>Column</summary>
        Column
    }

    public enum StickFrameMemberLineType
    {
        sflLine,
        sflArc
    }

    public enum StickFrameMemberType
    {
        /// <summary>Column Styled Frame Member</summary>
        sfColumn,
        /// <summary>Beam Styled Frame Member</summary>
        sfBeam,
        /// <summary>Rotated Beam Styled Frame Member</summary>
        sfBrace,
        /// <summary>Wall Styled Frame Member</summary>
        sfWall,
        /// <summary>Footing Styled Frame Member</summary>
        sfFooting,
        /// <summary>Pile Styled Frame Member</summary>
        sfPile
    }

    /// <summary>Structural section shape.</summary>
    public enum StructuralSectionShape
    {
        /// <summary>
        /// Invalid is 0, so an unset value reads as Invalid rather than NotDefined; ConcreteRound
        /// is 33, and inserting a member earlier would shift every later number.
        /// </summary>
        Invalid,
        NotDefined,
        RectangleParameterized,
        PipeStandard,
        IParallelFlange,
        ISlopedFlange,
        IWideFlange,
        CParallelFlange,
        CSlopedFlange,
        LAngle,
        RectangularBar,
        RoundBar,
        RectangleHSS,
        RoundHSS,
        IWelded,
        ISplitParallelFlange,
        ISplitSlopedFlange,
        StructuralTees,
        CProfile,
        CProfileWithLips,
        CProfileWithFold,
        LProfile,
        LProfileWithLips,
        ZProfile,
        ZProfileWithLips,
        SigmaProfile,
        SigmaProfileWithLips,
        SigmaProfileWithFold,
        UserDefined,
        ConcreteRectangle,
        ConcreteRectangleCut,
        ConcreteT,
        ConcreteCross,
        ConcreteRound
    }

    /// <summary>
    /// Undefined is member zero and so the default.
    /// </summary>
    public enum StructuralMaterialType
    {
        Undefined,
        Steel,
        Concrete,
        Wood,
        Other,
        PrecastConcrete,
        Generic,
        Aluminum
    }

    public enum PlaneType
    {
        XY,
        XZ,
        YZ
    }

    /// <summary>
    /// The element category of ElementData; the plug-in uses only columns.
    /// </summary>
    public enum BuiltInCategory
    {
        /// <summary>
        /// As the sole member, OST_Columns is 0 and equals the type's default.
        /// </summary>
        OST_Columns
    }
}
