/*
 * Declares two logic-free enums: a three-way property export mode and a four-way source location
 * kind.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS.HelperClasses
{
    public enum ExportedPropertyMode
    {
        Component,
        Standard,
        Tabbed
    }

    public enum SourceType { LocalMachine, AdeskDrive, AdeskBIM360, MSAzure }

}
