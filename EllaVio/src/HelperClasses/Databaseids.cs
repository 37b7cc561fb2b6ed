/*
 * Bundles a file name (default empty), an AutoCAD Database reference and a list of part data;
 * ExportBySelection declares no members.
 */
using Autodesk.AutoCAD.DatabaseServices;
using EllaVio.Models;
using System.Collections.Generic;

namespace EllaVio.HelperClasses
{

    public class ExportBySelection
    {
    }

    public class DatabaseIds
    {
        public string FileName { get; set; } = "";
        public Database db;
        public List<Plant3DPartData> _Plants = new List<Plant3DPartData>();
    }
}
