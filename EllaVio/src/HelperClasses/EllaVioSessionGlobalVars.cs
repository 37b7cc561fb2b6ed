using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

namespace EllaVio.HelperClasses
{
    /// <summary>
    /// File names shared for the session. They are not readonly, so callers can reassign them.
    /// </summary>
    static class EllaVioSessionGlobalVars
    {
        // Used when exporting Revit families
        // Stores filename into which revit geometry data will be saved
        internal static string RevitFamiliesFileName = "RevitFamilies.xml";

        // Used when exporting AutoCAD Geometry
        internal static string AutocadModelFileName = "AutoCADModel.xml";

    }
}
