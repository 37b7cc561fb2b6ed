/*
 * Holds two fixed XML file names as shared static strings.
 */
namespace IFCout_AS.HelperClasses
{
    public static class EllaVioSessionGlobalVars
    {
        public static string RevitFamiliesFileName = "RevitFamilies.xml";
        public static string AutocadModelFileName = "AutoCADModel.xml";
    }
}
