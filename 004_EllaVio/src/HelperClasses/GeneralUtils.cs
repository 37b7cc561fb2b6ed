/*
 * Gathers entities from the active AutoCAD drawing, turns them into lightweight geometry records
 * and hands those records to the IFCoutCommon writer to produce an IFC file. SelectAllCIV walks
 * the selection and SetBrepCiv explodes each collected part; each part comes back as string
 * collections whose first item names a primitive, and AddToAllBreps parses them through GetPoint,
 * GetDouble and the other readers into BrepSimpleClone objects. GenerateIFCCiv then passes those
 * objects to IFCoutCommon.EntryPoint, while ProcessExport wraps a whole pass in StartupSplash
 * dialogs. Every coordinate and length goes through MultBy, so the unit multiplier that SetUnits
 * establishes must be in place before parsing, and EllaVioGV.Mat must be set before parsing
 * whenever bMoveToOrigin is on. Settings shared between calls live in the static EllaVioGV and
 * EllaVioCurrentGlobalVars classes and in per-user registry values read through ReadFromRegistry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using EllaVio.Models;
using EllaVio.Views;
using Microsoft.Win32;
using ACADApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace EllaVio.HelperClasses
{
    static partial class GeneralUtils
    {
        //status bar
        [DllImport("accore.dll", EntryPoint = "?acedSetStatusBarProgressMeter@@YAHPEB_WHH@Z", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int acedSetStatusBarProgressMeter(string label, int minPos, int maxPos);
        /// <summary>
        /// Moves the progress meter opened by acedSetStatusBarProgressMeter. Callers pass a running
        /// counter that starts at 0, so the position stays inside the 0-to-count range they opened
        /// the meter with.
        /// </summary>
        [DllImport("accore.dll", EntryPoint = "?acedSetStatusBarProgressMeterPos@@YAHH@Z", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int acedSetStatusBarProgressMeterPos(int pos);
        /// <summary>
        /// Puts the status bar back after a progress meter. Methods that open a meter call this
        /// once their loop ends, and SetAcadEntities also calls it from its catch block.
        /// </summary>
        [DllImport("accore.dll", EntryPoint = "?acedRestoreStatusBar@@YAXXZ", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int acedRestoreStatusBar();
        /// <summary>
        /// Loads the insulation display settings from the registry Settings section into EllaVioGV.
        /// A value is applied only when ReadFromRegistry reports a non-empty string, so a missing
        /// key leaves the current global as it was. An exception is swallowed, and any values after
        /// the failing one are not read.
        /// </summary>
        internal static void SetInsulationOptions()
        {
            try
            {
                string csValue = "";
                if (ReadFromRegistry("Settings", "AddInsulation", ref csValue))
                {
                    // Only the exact, case-sensitive text YES turns the flag on. Any other
                    // non-empty value, such as yes or TRUE, turns it off.
                    if (csValue.Equals("YES"))
                    {
                        EllaVioGV.AddInsulation = true;
                    }
                    else
                    {
                        EllaVioGV.AddInsulation = false;
                    }
                }
                // csValue is not cleared before this read. A successful ReadFromRegistry always
                // overwrites it, and a failed read skips the branch.
                if (ReadFromRegistry("Settings", "UsePipeColor", ref csValue))
                {
                    if (csValue.Equals("YES"))
                    {
                        EllaVioGV.UsePipeColor = true;
                    }
                    else
                    {
                        EllaVioGV.UsePipeColor = false;
                    }
                }
                csValue = "";
                if (ReadFromRegistry("Settings", "TransparencyValue", ref csValue))
                {
                    try
                    {
                        double val = 0.25;
                        // When the text is not a number in the current culture, TryParse writes 0
                        // into val, so the 0.25 initializer does not survive a failed parse. A
                        // stored 0.5 gives a transparency of 0.5.
                        double.TryParse(csValue, out val);
                        EllaVioGV.InsulationTranceperancy = val;
                    }
                    catch
                    {
                    }
                }
                csValue = "";
                if (ReadFromRegistry("Settings", "R", ref csValue))
                {
                    int r = 0;
                    // The colour channels follow the same rule. Unparsable text stores 0, and no
                    // range check is made, so a stored 300 is kept as 300.
                    int.TryParse(csValue, out r);
                    EllaVioGV.R = r;
                }
                csValue = "";
                if (ReadFromRegistry("Settings", "G", ref csValue))
                {
                    int r = 0;
                    int.TryParse(csValue, out r);
                    EllaVioGV.G = r;
                }
                csValue = "";
                if (ReadFromRegistry("Settings", "B", ref csValue))
                {
                    int r = 0;
                    int.TryParse(csValue, out r);
                    EllaVioGV.B = r;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Deserializes a CustomizedPropsFile from XML and reports whether it holds at least one
        /// entry. A missing file returns false without touching the ref argument. Parse errors, or
        /// a null _CustomizedProps list, also return false; the ref argument then keeps its old
        /// value or holds the newly read object, depending on where the failure happened.
        /// </summary>
        internal static bool SetGroups(string FileName, bool shoemessage, ref CustomizedPropsFile _CustomizedPropsFile)
        {
            if (!File.Exists(FileName))
            {
                return false;
            }
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CustomizedPropsFile));
                StreamReader reader = new StreamReader(FileName);
                if (reader != null)
                {
                    // The caller's object is replaced only when Deserialize completes. A malformed
                    // file throws before the assignment.
                    _CustomizedPropsFile = (CustomizedPropsFile)serializer.Deserialize(reader);
                    reader.Close();
                }
                // An empty list counts as failure even though the file was read, so callers can
                // treat false as nothing to apply.
                if (_CustomizedPropsFile._CustomizedProps.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Checks a path before it is used as an output location. With allowRelativePaths true, the
        /// only test is whether the path is rooted. Otherwise the path needs a drive or share root,
        /// and the directory above it must not carry the ReadOnly attribute; either failure shows a
        /// message. Exceptions, for example from GetFullPath or from a bare root with no parent,
        /// yield false with no message.
        /// </summary>
        internal static bool IsValidPath(string path,
                            bool allowRelativePaths = false)
        {
            bool isValid = true;
            try
            {
                // The result is unused. The call stays so that null, empty or malformed input
                // throws and lands in the catch.
                string fullPath = Path.GetFullPath(path);
                if (allowRelativePaths)
                {
                    isValid = Path.IsPathRooted(path);
                }
                else
                {
                    // Path roots are trimmed of slashes so that only a drive or server part
                    // counts. For example, C:\out gives root C:\, which trims to C: and passes,
                    // while \out gives root \, which trims to empty and fails.
                    isValid = !(string.IsNullOrEmpty(Path.GetPathRoot(path).Trim(new char[] { '\\', '/' })));
                    if (isValid)
                    {
                        DirectoryInfo dir1 = new DirectoryInfo(path);
                        // The parent is taken from the path itself, so for C:\out\model.ifc the
                        // ReadOnly flag of C:\out is checked.
                        if (dir1.Parent.Attributes.HasFlag(FileAttributes.ReadOnly))
                        {
                            GeneralUtils.DisplayMessage("File location :" + path + " is read only. Please select a different folder.");
                            return false;
                        }
                    }
                    else
                    {
                        GeneralUtils.DisplayMessage("File location :" + path + " is invalid. Please select a different folder.");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions return false silently, unlike the two explicit checks above, which
                // show a message first.
                isValid = false;
            }

            return isValid;
        }
        internal static bool isValidFolder(string sfile)
        {
            return FolderAccessChecker.CheckFolderAccess(sfile);
        }
        /// <summary>
        /// Builds the success text shown after an export. snum is inserted exactly as given, and
        /// the current UnitMultiplier value is appended on a second line.
        /// </summary>
        internal static string GetUnitsUsed(string snum)
        {
            return snum + " Entities have been added to IFC file \nUnits multipication factor " + EllaVioCurrentGlobalVars.UnitMultiplier().ToString();
        }
        /// <summary>
        /// Maps an internal property key to its display label using entries of the form key=label.
        /// Only entries that split into exactly two parts are considered, the first exact match
        /// wins, and an unknown key comes back unchanged. For the entry COG X=Center of Gravity X,
        /// the key COG X yields Center of Gravity X.
        /// </summary>
        static private string GetDisplayName(string s, List<string> PropsColDef)
        {
            foreach (string str1 in PropsColDef)
            {
                string[] scols = str1.Split('=');
                if (scols.Length == 2)
                {
                    if (scols[0].Equals(s))
                    {
                        return scols[1];
                    }
                }


            }
            return s;
        }
        /// <summary>
        /// Fills TypesCol with the entity type names offered for filtering. For the PLAIN version
        /// type, a fixed list of names is appended. Otherwise the DXF class names of all
        /// selectable, non-erased entities in the active drawing are appended, once each, in the
        /// order first met. The list is appended to and not cleared, so calling twice repeats
        /// entries.
        /// </summary>
        internal static void SetAllTypes(ref List<string> TypesCol)
        {
            if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLAIN)
            {
                TypesCol.Add("3DFACE");
                TypesCol.Add("3DSOLID");
                TypesCol.Add("ARC");
                TypesCol.Add("BlindFlange");
                TypesCol.Add("Cap");
                TypesCol.Add("Columns");
                TypesCol.Add("Elbow");
                TypesCol.Add("Face");
                TypesCol.Add("Flange");
                TypesCol.Add("HeatExchanger");
                TypesCol.Add("InlineInstrument");
                TypesCol.Add("LINE");
                TypesCol.Add("LWPOLYLINE");
                TypesCol.Add("MESH");
                TypesCol.Add("MiscEquipment");
                TypesCol.Add("Nipple");
                TypesCol.Add("Olet");
                TypesCol.Add("OrificePlate");
                TypesCol.Add("P3dConnector");
                TypesCol.Add("Pipe");
                TypesCol.Add("Plug");
                TypesCol.Add("Pump");
                TypesCol.Add("Reducer");
                TypesCol.Add("SpectacleBlind");
                TypesCol.Add("StructureAnchor");
                TypesCol.Add("StructureGrating");
                TypesCol.Add("StructureLadder");
                TypesCol.Add("StructureMember");
                TypesCol.Add("StructurePlate");
                TypesCol.Add("StructureRailing");
                TypesCol.Add("StructureStair");
                TypesCol.Add("Support");
                TypesCol.Add("Swage");
                TypesCol.Add("Tank");
                TypesCol.Add("Tee");
                TypesCol.Add("Valve");
                TypesCol.Add("Vessel");
                TypesCol.Add("Other");
            }
            else
            {
                // SelectAll takes every entity without prompting. A status other than OK, such as
                // when there is nothing to select, adds nothing.
                PromptSelectionResult selRes = ACADApp.DocumentManager.MdiActiveDocument.Editor.SelectAll();
                HashSet<string> TypesCol1 = new HashSet<string>();
                if (selRes.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject selectedObj in selRes.Value)
                    {
                        if (selectedObj != null)
                        {
                            // Both erased checks are needed. IsEffectivelyErased also catches
                            // objects whose owner has been erased, which IsErased alone does not
                            // report.
                            if (!selectedObj.ObjectId.IsErased)
                            {
                                if (!selectedObj.ObjectId.IsEffectivelyErased)
                                {

                                    // HashSet.Add returns false for a name already seen, so a
                                    // drawing with fifty LINE entities contributes LINE only once.
                                    if (TypesCol1.Add(selectedObj.ObjectId.ObjectClass.DxfName))
                                    {
                                        TypesCol.Add(selectedObj.ObjectId.ObjectClass.DxfName);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Rebuilds PropertyList with one Topic per entity that carries XData. Each Topic takes its
        /// Name from the last application name (group code 1001) in that entity's XData and
        /// collects every string value (group code 1000) into XdataList; entities without XData add
        /// nothing. The result is sorted by Name and assigned back through the ref parameter, so
        /// the caller ends up holding a new list instance.
        /// </summary>
        internal static void ListAcadProps(ref List<Topic> PropertyList)
        {
            try
            {
                PropertyList.Clear();
                HashSet<string> cols = new HashSet<string>();
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.ApplicationServices.Document actdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = actdoc.Database;
                List<string> propnames = new List<string>();
                DBObjectCollection dbobjs = new DBObjectCollection();
                // The transaction is used only to open entities for read. It is disposed without
                // Commit, which aborts it and leaves the drawing unchanged.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult selRes = actdoc.Editor.SelectAll();
                    if (selRes.Status == PromptStatus.OK)
                    {
                        DatabaseIds _DatabaseIds = new DatabaseIds();
                        _DatabaseIds.db = db;
                        //create a variable substore that we'll fill with the 
                        //results of the selection set
                        SelectionSet acSSet = selRes.Value;
                        foreach (Autodesk.AutoCAD.EditorInput.SelectedObject selectedObj in acSSet)
                        {
                            if (selectedObj != null)
                            {
                                if (!selectedObj.ObjectId.IsErased)
                                {
                                    if (!selectedObj.ObjectId.IsEffectivelyErased)
                                    {

                                        // The last two arguments skip erased objects and allow
                                        // opening on locked layers. A non-entity object gives null
                                        // here, which makes the XData access throw; the inner
                                        // catch then skips that object.
                                        Autodesk.AutoCAD.DatabaseServices.Entity acEnt = acTrans.GetObject(selectedObj.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                        ResultBuffer rb;
                                        List<string> names1 = new List<string>(); ;
                                        try
                                        {
                                            string s = "";
                                            rb = acEnt.XData;
                                            if (rb != null)
                                            {
                                                int ictr = 0;
                                                Topic topc = new Topic();
                                                foreach (TypedValue tv in rb)
                                                {
                                                    // When an entity's XData holds several applications,
                                                    // each 1001 code overwrites topc.Name. For [1001 A,
                                                    // 1000 x, 1001 B, 1000 y] the result is one Topic
                                                    // named B with XdataList x, y.
                                                    if (tv.TypeCode.Equals(1001))
                                                    {
                                                        propnames.Add((String)tv.Value);
                                                        topc.Name = (String)tv.Value;
                                                    }
                                                    if (tv.TypeCode.Equals(1000))
                                                    {
                                                        try
                                                        {
                                                            // A 1000 value that is not a string fails the cast
                                                            // and is skipped on its own, without losing the rest
                                                            // of the buffer.
                                                            s = (String)tv.Value;
                                                            names1.Add(s);
                                                            topc.XdataList.Add(s);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    ictr++;
                                                }
                                                PropertyList.Add(topc);
                                                rb.Dispose();
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // OrderBy is a stable sort, so Topics with the same Name keep their selection
                // order.
                PropertyList = PropertyList.OrderBy(n => n.Name).ToList();
            }
            catch (Exception ex)
            {
                // The Error IFCout prefix makes DisplayMessage also forward the text to
                // ReportError, with 192 identifying this call site.
                DisplayMessage("Error IFCout : 192" + ex.Message);
            }
        }
        /// <summary>
        /// Runs one export pass. With bMoveToOrigin set, the user first picks a reference point,
        /// and EllaVioGV.Mat becomes the shift that moves that point to the origin. A StartupSplash
        /// dialog then collects BrepSimpleClone records. With bCombine the records are only
        /// appended to EllaVioGV.combinedbreps for a later write; otherwise a second StartupSplash
        /// writes them to FilePath. Messages appear only when bShowMessage is true.
        /// </summary>
        internal static void ProcessExport(string FilePath, ReleaseVersion _ReleaseVersion, bool bManual, List<string> entityfilter, bool bShowMessage, bool bCombine, bool isquazi)
        {
            //ok to export 
            List<BrepSimpleClone> breps = new List<BrepSimpleClone>();
            if (EllaVioGV.bMoveToOrigin)
            {
                Editor acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                PromptPointOptions ptOptions = new PromptPointOptions("\nSpecify a reference point on an entity:");
                // The prompt asks for a point in the current UCS-independent world coordinates
                // that GetPoint returns. If the user cancels, the status is not OK and Mat is left
                // as set by any earlier pass.
                PromptPointResult ptPt = acDoc.GetPoint(ptOptions);
                if (ptPt.Status == PromptStatus.OK)
                {
                    Point3d pt = ptPt.Value;
                    // The picked point is scaled with MultBy so that it matches the units of the
                    // parsed geometry. With a multiplier of 1000, a pick at (1,2,0) becomes
                    // (1000,2000,0), and Mat then moves everything by (-1000,-2000,0).
                    Point3d ptPoint = new Point3d(MultBy(pt.X), MultBy(pt.Y), MultBy(pt.Z));
                    EllaVioGV.Mat = Matrix3d.Displacement(Point3d.Origin - ptPoint);
                }
            }
            try
            {
                // This constructor form is the collecting dialog. If anything in it throws, breps
                // stays the empty list created above, and that path leads to the No entities
                // message.
                StartupSplash ss = new StartupSplash(bManual, entityfilter, _ReleaseVersion, isquazi);
                ss.ShowDialog();
                breps = ss.GetBrep();
            }
            catch
            {

            }
            // A null from GetBrep shows no message at all, while an empty list shows the No
            // entities message.
            if (breps != null)
            {
                if (breps != null && breps.Count > 0)
                {
                    if (bCombine)
                    {
                        foreach (var d in breps)
                        {
                            // Combined mode writes no file here. The records wait in the shared
                            // global list, so they carry the Mat and multiplier that were current
                            // when they were parsed.
                            EllaVioGV.combinedbreps.Add(d);
                        }
                    }
                    else
                    {
                        // A blank FilePath writes nothing and reports nothing, even when records
                        // were found.
                        if (FilePath.Trim().Length > 0)
                        {
                            // This constructor form writes the records to FilePath. Its OK flag
                            // and csMessage decide which message follows.
                            StartupSplash ss = new StartupSplash(_ReleaseVersion, breps, FilePath, isquazi);
                            ss.ShowDialog();
                            // The failure text is shown only when the writer returned a message,
                            // did not set OK, and messages are enabled.
                            if (ss.csMessage.Length > 0 && !ss.OK & bShowMessage)
                            {
                                DisplayMessage(ss.csMessage);
                            }
                            if (ss.OK & bShowMessage)
                            {
                                // The success text counts the records handed to the writer, not
                                // the entities in the drawing.
                                DisplayMessage(GetUnitsUsed(breps.Count.ToString()) + " \n" + FilePath);
                            }
                        }
                    }
                }
                else
                {
                    if (bShowMessage)
                    {
                        EllaVio.HelperClasses.GeneralUtils.DisplayMessage("No entities have been exported.");
                    }
                }
            }
        }
        /// <summary>
        /// Parses x,y or x,y,z text into a scaled point. Each part goes through ConvertToDouble, so
        /// non-numeric parts become 0 instead of failing; only text with fewer than two comma parts
        /// returns false. Exactly three parts give a z value, while two parts, or four or more,
        /// give z = 0. Every part passes through MultBy, and with bMoveToOrigin the point is then
        /// moved by EllaVioGV.Mat. With a multiplier of 10 and no move, 1,2,3 becomes (10,20,30).
        /// </summary>
        static private bool GetPoint(string s, ref Point3d pt)
        {
            try
            {
                // Because the text is split on commas, numbers must use a period as decimal
                // separator, matching the invariant culture in ConvertToDouble.
                string[] scol = s.Split(',');
                if (scol.Length >= 2)
                {
                    double dx = ConvertToDouble(scol[0]);
                    double dy = ConvertToDouble(scol[1]);
                    if (scol.Length == 3)
                    {
                        double dz = ConvertToDouble(scol[2]);
                        pt = new Point3d(MultBy(dx), MultBy(dy), MultBy(dz));
                        // The transform is applied after scaling, which is why ProcessExport
                        // builds Mat from a point that it scaled the same way.
                        if (EllaVioGV.bMoveToOrigin)
                        {
                            pt = pt.TransformBy(EllaVioGV.Mat);
                        }
                        return true;
                    }
                    else
                    {
                        // A two-part value such as 4,5 lands in the z = 0 plane, scaled to
                        // (4m,5m,0) for a multiplier m.
                        pt = new Point3d(MultBy(dx), MultBy(dy), 0.0);
                        if (EllaVioGV.bMoveToOrigin)
                        {
                            pt = pt.TransformBy(EllaVioGV.Mat);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Parses exactly three comma parts into a unit vector. Directions are neither scaled by
        /// MultBy nor moved by Mat, because only the direction is kept: 0,0,2 becomes (0,0,1). Any
        /// other part count returns false and leaves the ref argument as the caller initialized it.
        /// </summary>
        static private bool GetVector(string s, ref Vector3d pt)
        {
            try
            {
                string[] scol = s.Split(',');
                if (scol.Length == 3)
                {
                    double dx = ConvertToDouble(scol[0]);
                    double dy = ConvertToDouble(scol[1]);
                    double dz = ConvertToDouble(scol[2]);
                    pt = new Vector3d(dx, dy, dz).GetNormal();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads a length by converting the text and scaling it with MultBy. ConvertToDouble does
        /// not throw, so false can only come from an exception inside MultBy, such as Math.Round
        /// rejecting a RoundVal outside 0 to 15. Unreadable text gives 0 and true.
        /// </summary>
        static private bool GetDouble(string s, ref double d)
        {
            try
            {
                double ddd = ConvertToDouble(s);
                d = MultBy(ddd);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads a value exactly as written, with no unit scaling and no rounding. The TEXT branch
        /// uses it as the rotation angle passed to Vector3d.RotateBy, which works in radians.
        /// </summary>
        static private bool GetAngle(string s, ref double d)
        {
            try
            {
                d = ConvertToDouble(s);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads a value that must not be scaled, such as a cone half angle or torus start and end
        /// angles. It is only rounded to EllaVioGV.RoundVal digits, so with RoundVal 3 the text
        /// 0.78539816 gives 0.785.
        /// </summary>
        static private bool GetDoubleNoScale(string s, ref double d)
        {
            try
            {
                double ddd = ConvertToDouble(s);
                d = Math.Round(ddd, EllaVioGV.RoundVal);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Parses an integer flag in the current culture. Unlike the double readers, bad text
        /// returns false here, which stops any primitive that needed the flag from being added.
        /// </summary>
        static private bool GetInt(string s, ref int d)
        {
            try
            {
                int ddd;
                if (int.TryParse(s, out ddd))
                {
                    d = ddd;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one flat plane from every item after the tag that parses as a point, kept in
        /// input order. Items that GetPoint rejects are skipped rather than ending the plane, so
        /// the plane may end up with fewer points than items, or with none.
        /// </summary>
        static private void AddPlane(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCFlatPlane _IFCFlatPlane = new IFCFlatPlane();
                for (int i = 1; i < obj.Count; i++)
                {
                    Point3d pt = Point3d.Origin;
                    if (GetPoint(obj[i], ref pt))
                    {
                        _IFCFlatPlane._points.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                    }
                }
                _IFCFlatPlane._surfaceType = SurfaceType.Plane;
                brep.AddToPlanes(_IFCFlatPlane);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Expects center, radius and void flag in items 1 to 3. The sphere is added only when all
        /// three parse; a flag of 1 marks it as a void, and any other integer marks it solid.
        /// </summary>
        static private void AddSphere(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCSphere _IFCSphere = new IFCSphere();
                Point3d ptCenter = Point3d.Origin;
                if (GetPoint(obj[1], ref ptCenter))
                {
                    _IFCSphere.Center = ptCenter;
                    double dRadius = 0.0;
                    if (GetDouble(obj[2], ref dRadius))
                    {
                        _IFCSphere.Radius = dRadius;
                        int iint = 0;
                        if (GetInt(obj[3], ref iint))
                        {
                            // Only the exact value 1 means void, so a flag of 2 still produces a
                            // solid sphere.
                            _IFCSphere.bIsVoid = (iint == 1);
                            _IFCSphere._surfaceType = SurfaceType.Sphere;

                            _IFCSphere.Radius = dRadius;
                            _IFCSphere.Center = ptCenter;
                            brep.AddToSpheres(_IFCSphere);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a cylinder from a base point, lower and upper distances along the axis, a radius,
        /// an axis direction and a void flag in items 1 to 6. The end points are the base moved
        /// along the unit axis by each distance. With a multiplier of 1, base 0,0,0, axis 0,0,5,
        /// lower 0 and upper 100 give start (0,0,0) and end (0,0,100). Any part that fails to parse
        /// drops the whole cylinder.
        /// </summary>
        internal static void AddCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCylinder _IFCCylinder = new IFCCylinder();
                Point3d dPoint1 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1))
                {
                    double dLower = 0.0;
                    if (GetDouble(obj[2], ref dLower))
                    {
                        double dUpper = 0.0;
                        if (GetDouble(obj[3], ref dUpper))
                        {
                            double dRadius = 0.0;
                            if (GetDouble(obj[4], ref dRadius))
                            {
                                // With mixed units, the radius, which MultBy has already scaled,
                                // is multiplied by 25.4 once more; a parsed radius of 2 is stored
                                // as 50.8. The end points are not adjusted by this factor.
                                if (EllaVioCurrentGlobalVars.IsMixedUnits)
                                {
                                    dRadius *= 25.4;
                                }

                                // The XAxis default matters only if GetVector fails, and in that
                                // case the branch is skipped anyway.
                                Vector3d dAxisOfSymmetry = Vector3d.XAxis;
                                if (GetVector(obj[5], ref dAxisOfSymmetry))
                                {
                                    int iint = 0;
                                    if (GetInt(obj[6], ref iint))
                                    {
                                        // Lower and upper are both scaled by GetDouble, while the
                                        // axis is a unit vector, so the offsets come out in the
                                        // same units as the base point.
                                        _IFCCylinder.startPt = dPoint1 + dAxisOfSymmetry * dLower;
                                        _IFCCylinder.endPt = dPoint1 + dAxisOfSymmetry * dUpper;
                                        _IFCCylinder.Radius = dRadius;
                                        _IFCCylinder.bIsVoid = (iint == 1);
                                        _IFCCylinder._surfaceType = SurfaceType.Cylinder;
                                        brep.AddToCylinders(_IFCCylinder);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a half cylinder from two arcs, each given by three points (items 1 to 3 and items
        /// 4 to 6). It is added only when the flag in item 7 is 0; a non-zero flag or any point
        /// that fails to parse adds nothing.
        /// </summary>
        static private void AddHalfCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder _IFCCylinder = new IFCHalfCylinder();
                List<Curve3d> curves = new List<Curve3d>();
                Point3d dPoint1 = Point3d.Origin;
                Point3d dPoint2 = Point3d.Origin;
                Point3d dPoint3 = Point3d.Origin;
                Point3d dPoint4 = Point3d.Origin;
                Point3d dPoint5 = Point3d.Origin;
                Point3d dPoint6 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1) && GetPoint(obj[2], ref dPoint2) && GetPoint(obj[3], ref dPoint3) && GetPoint(obj[4], ref dPoint4) && GetPoint(obj[5], ref dPoint5) && GetPoint(obj[6], ref dPoint6))
                {
                    int iint = 0;
                    if (GetInt(obj[7], ref iint))
                    {
                        if (iint == 0)
                        {
                            // A three-point CircularArc3d throws when the points are collinear or
                            // coincide. The catch then drops only this half cylinder.
                            CircularArc3d arc1 = new CircularArc3d(dPoint1, dPoint2, dPoint3);
                            CircularArc3d arc2 = new CircularArc3d(dPoint4, dPoint5, dPoint6);
                            _IFCCylinder._curves.Add(arc1);
                            _IFCCylinder._curves.Add(arc2);
                            _IFCCylinder._surfaceType = SurfaceType.HalfCylinder;
                            brep.AddToHalfCylinders(_IFCCylinder);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a cone from base center, apex, half angle, lower bound, symmetry axis, reference
        /// axis, upper bound, radius and void flag in items 1 to 9. Points and lengths are scaled
        /// through GetPoint and GetDouble, while the half angle only goes through GetDoubleNoScale.
        /// Each step depends on the one before, so the first item that fails to parse leaves the
        /// cone out entirely.
        /// </summary>
        static private void AddCone(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCone _IFCCone = new IFCCone();
                Point3d dPoint1 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1))
                {
                    _IFCCone.BaseCenter = dPoint1;
                    Point3d dPoint2 = Point3d.Origin;
                    if (GetPoint(obj[2], ref dPoint2))
                    {
                        _IFCCone.Apex = dPoint2;
                        double dHalfAngle = 0.0;
                        if (GetDoubleNoScale(obj[3], ref dHalfAngle))
                        {
                            _IFCCone.HalfAngle = dHalfAngle;
                            double dLower = 0.0;
                            if (GetDouble(obj[4], ref dLower))
                            {
                                _IFCCone.LowerBound = dLower;
                                Vector3d dAxisOfSymmetry = Vector3d.XAxis;
                                if (GetVector(obj[5], ref dAxisOfSymmetry))
                                {

                                    _IFCCone.AxisOfSymmetry = dAxisOfSymmetry;

                                    Vector3d dReferenceAxis = Vector3d.XAxis;
                                    if (GetVector(obj[6], ref dReferenceAxis))
                                    {
                                        _IFCCone.ReferenceAxis = dReferenceAxis;
                                        double dUpper = 0.0;
                                        if (GetDouble(obj[7], ref dUpper))
                                        {
                                            double dRadius = 0.0;
                                            if (GetDouble(obj[8], ref dRadius))
                                            {
                                                int iint = 0;
                                                if (GetInt(obj[9], ref iint))
                                                {
                                                    _IFCCone.bIsVoid = (iint == 1);
                                                    _IFCCone.Radius = dRadius;
                                                    // Length comes from the upper bound in item 7, not
                                                    // from the distance between apex and base center.
                                                    _IFCCone.Length = dUpper;
                                                    var len = _IFCCone.Apex.DistanceTo(_IFCCone.BaseCenter);
                                                    _IFCCone._surfaceType = SurfaceType.Cone;
                                                    brep.AddToCones(_IFCCone);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a torus from center, start angle, end angle, major radius, minor radius, symmetry
        /// axis, reference axis, a lemon flag and a void flag in items 1 to 9. Angles are rounded
        /// but not scaled; radii are scaled. The owning part's ExtendedType decides FullTorus, so
        /// brep._plnt must already be set, as AddToBrep does before parsing. A null _plnt throws,
        /// and the catch drops the torus.
        /// </summary>
        static private void AddTorus(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCTorus _IFCTorus = new IFCTorus();
                Point3d ptCenter = Point3d.Origin;
                if (GetPoint(obj[1], ref ptCenter))
                {
                    _IFCTorus.Center = ptCenter;
                    double dStarAngle = 0.0;
                    // The angle goes through GetDoubleNoScale, so a stored 1.5708 stays 1.5708
                    // whatever the unit multiplier is.
                    if (GetDoubleNoScale(obj[2], ref dStarAngle))
                    {
                        _IFCTorus.ds21 = dStarAngle;
                        double dEndAngle = 0.0;
                        if (GetDoubleNoScale(obj[3], ref dEndAngle))
                        {
                            _IFCTorus.ds22 = dEndAngle;
                            double MajorRadius = 0.0;
                            if (GetDouble(obj[4], ref MajorRadius))
                            {
                                _IFCTorus.MajorRadius = MajorRadius;
                                double MinorRadius = 0.0;
                                if (GetDouble(obj[5], ref MinorRadius))
                                {
                                    _IFCTorus.MinorRadius = MinorRadius;
                                    Vector3d dAxisOfSymmetry = Vector3d.XAxis;
                                    if (GetVector(obj[6], ref dAxisOfSymmetry))
                                    {
                                        _IFCTorus.AxisOfSymmetry = dAxisOfSymmetry;
                                        Vector3d dReferenceAxis = Vector3d.XAxis;
                                        if (GetVector(obj[7], ref dReferenceAxis))
                                        {
                                            // Any non-zero lemon value counts as true, unlike the
                                            // void flag, which needs exactly 1.
                                            int IsLemon = 0;
                                            if (GetInt(obj[8], ref IsLemon))
                                            {
                                                int iint = 0;
                                                if (GetInt(obj[9], ref iint))
                                                {
                                                    _IFCTorus.bIsVoid = (iint == 1);
                                                    _IFCTorus.IsLemon = (IsLemon != 0);
                                                    _IFCTorus.ReferenceAxis = dReferenceAxis;
                                                    _IFCTorus.FullTorus = true;
                                                    // Elbows become a partial torus bounded by ds21 and
                                                    // ds22. Every other part type is flagged as a full
                                                    // ring.
                                                    if (brep._plnt.ExtendedType.Equals("ELBOW"))
                                                    {
                                                        _IFCTorus.FullTorus = false;
                                                    }
                                                    _IFCTorus._surfaceType = SurfaceType.Torus;
                                                    Vector3d normal = _IFCTorus.ReferenceAxis;
                                                    Vector3d axis = _IFCTorus.AxisOfSymmetry;
                                                    // make an arc
                                                    CircularArc3d arc =
                                                            new CircularArc3d(
                                                           _IFCTorus.Center,
                                                          axis,
                                                         normal,
                                                        _IFCTorus.MajorRadius,
                                                       _IFCTorus.ds21,
                                                          _IFCTorus.ds22
                                                              );
                                                    Point3d p1 = arc.StartPoint;
                                                    Point3d p2 = arc.EndPoint;
                                                    Vector3d v1 = (p1 - _IFCTorus.Center).GetNormal();
                                                    Vector3d v2 = (p2 - _IFCTorus.Center).GetNormal();
                                                    // Angle keeps the start angle as read, the same
                                                    // value already stored in ds21.
                                                    _IFCTorus.Angle = dStarAngle;
                                                    brep.AddToToruses(_IFCTorus);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stores an eccentric reducer as an IFCHalfCylinder marked _isReducer, with two full
        /// circles. The first circle uses center, normal and radius from items 1, 3 and 5, and the
        /// second from items 2, 4 and 6. As with half cylinders, it is added only when item 7 is 0.
        /// </summary>
        static private void AddEccReducer(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder _IFCCEccReducer = new IFCHalfCylinder();
                _IFCCEccReducer._isReducer = true;
                List<Curve3d> curves = new List<Curve3d>();
                Point3d dPoint1 = Point3d.Origin;
                Point3d dPoint2 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1) && GetPoint(obj[2], ref dPoint2))
                {
                    Vector3d dVector31 = Vector3d.XAxis;
                    Vector3d dVector32 = Vector3d.XAxis;
                    if (GetVector(obj[3], ref dVector31) && GetVector(obj[4], ref dVector32))
                    {
                        double d1 = 0;
                        double d2 = 0;
                        if (GetDouble(obj[5], ref d1) && GetDouble(obj[6], ref d2))
                        {
                            int iint = 0;
                            if (GetInt(obj[7], ref iint))
                            {
                                if (iint == 0)
                                {
                                    // The center-normal-radius constructor makes a full circle, so
                                    // arc1 spans the whole end face around dPoint1 with radius d1.
                                    CircularArc3d arc1 = new CircularArc3d(dPoint1, dVector31, d1);
                                    CircularArc3d arc2 = new CircularArc3d(dPoint2, dVector32, d2);
                                    _IFCCEccReducer._curves.Add(arc1);
                                    _IFCCEccReducer._curves.Add(arc2);
                                    _IFCCEccReducer._surfaceType = SurfaceType.HalfCylinder;
                                    brep.AddToHalfCylinders(_IFCCEccReducer);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds a circle curve from center, normal and radius in items 1 to 3. The AutoCAD types
        /// are converted to the PointXYZ and VectorXYZ types that brep._curves stores.
        /// </summary>
        static private void AddCircle(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CECircle _CECircle = new CECircle();
                Point3d dPoint1 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1))
                {
                    Vector3d dVector3 = Vector3d.XAxis;
                    if (GetVector(obj[2], ref dVector3))
                    {
                        double dRadius = 0.0;
                        if (GetDouble(obj[3], ref dRadius))
                        {

                            _CECircle.Center = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                            _CECircle.Normal = new VectorXYZ(dVector3.X, dVector3.Y, dVector3.Z);
                            _CECircle.Radius = dRadius;
                            brep._curves.Add(_CECircle);

                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds a straight segment between the points in items 1 and 2. If either point fails to
        /// parse, nothing is added.
        /// </summary>
        static private void AddLine(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CELine _CELine = new CELine();
                Point3d dPoint1 = Point3d.Origin;
                Point3d dPoint2 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1) && GetPoint(obj[2], ref dPoint2))
                {

                    _CELine.StartPt = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                    _CELine.EndPt = new PointXYZ(dPoint2.X, dPoint2.Y, dPoint2.Z);
                    brep._curves.Add(_CELine);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds an arc stored as first point, normal, radius, second point and third point in items
        /// 1 to 5. The radius is kept as CalculatedRadius next to the three points and is not
        /// checked against them.
        /// </summary>
        static private void AddArc(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEArc _CEArc = new CEArc();
                Point3d dPoint1 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1))
                {
                    _CEArc.Pt1 = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                    Vector3d dVector3 = Vector3d.XAxis;
                    if (GetVector(obj[2], ref dVector3))
                    {
                        _CEArc.Normal = new VectorXYZ(dVector3.X, dVector3.Y, dVector3.Z);
                        double dRadius = 0.0;
                        if (GetDouble(obj[3], ref dRadius))
                        {
                            Point3d dPoint2 = Point3d.Origin;
                            Point3d dPoint3 = Point3d.Origin;
                            if (GetPoint(obj[4], ref dPoint2) && GetPoint(obj[5], ref dPoint3))
                            {
                                _CEArc.Pt2 = new PointXYZ(dPoint2.X, dPoint2.Y, dPoint2.Z);
                                _CEArc.Pt3 = new PointXYZ(dPoint3.X, dPoint3.Y, dPoint3.Z);
                                _CEArc.CalculatedRadius = dRadius;
                                brep._curves.Add(_CEArc);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads a mixed stream of LINE and ARC groups after the tag. LINE is followed by two
        /// points; ARC is followed by point, normal, radius, point and point. A group whose items
        /// would run past the end stops the loop. A group with unparsable items adds nothing, but
        /// its items are still consumed, so the next tag stays aligned.
        /// </summary>
        static private void AddPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {

                for (int i = 1; i < obj.Count; i++)
                {
                    if (obj.Count <= i) { break; }
                    string stype = obj[i];
                    // Items that are neither LINE nor ARC are stepped over one at a time by the
                    // loop increment.
                    if (stype.Equals("LINE"))
                    {
                        if (obj.Count <= (i + 2)) { break; }
                        CELine _CELine = new CELine();
                        Point3d dPoint1 = Point3d.Origin;
                        Point3d dPoint2 = Point3d.Origin;
                        if (GetPoint(obj[i + 1], ref dPoint1) && GetPoint(obj[i + 2], ref dPoint2))
                        {

                            _CELine.StartPt = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                            _CELine.EndPt = new PointXYZ(dPoint2.X, dPoint2.Y, dPoint2.Z);

                            brep._curves.Add(_CELine);
                        }
                        // Skipping two items plus the loop increment moves i from the LINE tag to
                        // the item after its second point. For POLYLINE, LINE, p, q, ARC and so
                        // on, the next tag checked is ARC at index 4.
                        i = i + 2;

                    }
                    else if (stype.Equals("ARC"))

                    {
                        // An ARC needs five more items, so with the tag at index 4 the collection
                        // must hold at least ten entries.
                        if (obj.Count <= (i + 5)) { break; }
                        CEArc _CEArc = new CEArc();
                        Point3d dPoint1 = Point3d.Origin;
                        if (GetPoint(obj[i + 1], ref dPoint1))
                        {
                            _CEArc.Pt1 = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                            Vector3d dVector3 = Vector3d.XAxis;
                            if (GetVector(obj[i + 2], ref dVector3))
                            {
                                _CEArc.Normal = new VectorXYZ(dVector3.X, dVector3.Y, dVector3.Z);
                                double dRadius = 0.0;
                                if (GetDouble(obj[i + 3], ref dRadius))
                                {
                                    Point3d dPoint2 = Point3d.Origin;
                                    Point3d dPoint3 = Point3d.Origin;
                                    if (GetPoint(obj[i + 4], ref dPoint2) && GetPoint(obj[i + 5], ref dPoint3))
                                    {
                                        _CEArc.Pt2 = new PointXYZ(dPoint2.X, dPoint2.Y, dPoint2.Z);
                                        _CEArc.Pt3 = new PointXYZ(dPoint3.X, dPoint3.Y, dPoint3.Z);
                                        _CEArc.CalculatedRadius = dRadius;
                                        brep._curves.Add(_CEArc);
                                    }
                                }
                            }
                        }
                        // Advancing by four leaves the loop increment on the arc's last point.
                        // That item matches neither tag and is passed over, so an ARC at index 4
                        // is followed by the next tag check at index 10.
                        i = i + 4;
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Turns a vertex list into consecutive segments. n vertices in items 1 to n give n - 1
        /// lines, and no closing segment joins the last vertex to the first. A vertex that fails to
        /// parse drops both segments that touch it.
        /// </summary>
        static private void Add3dPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                // The bound stops one short of the end because each pass reads obj[i + 1]. A tag
                // with four vertices (Count 5) yields three lines.
                for (int i = 1; i < obj.Count - 1; i++)
                {
                    string spoint1 = obj[i];
                    string spoint2 = obj[i + 1];
                    CELine _CELine = new CELine();
                    Point3d dPoint1 = Point3d.Origin;
                    Point3d dPoint2 = Point3d.Origin;
                    if (GetPoint(spoint1, ref dPoint1) && GetPoint(spoint2, ref dPoint2))
                    {

                        _CELine.StartPt = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                        _CELine.EndPt = new PointXYZ(dPoint2.X, dPoint2.Y, dPoint2.Z);

                        brep._curves.Add(_CELine);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds an ellipse from center, normal, major radius, minor radius, major axis and minor
        /// axis in items 1 to 6. Both axes pass through GetVector and are stored as unit directions
        /// in PointXYZ fields, while the radii carry the lengths.
        /// </summary>
        static private void AddEllipse(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEEllipse _CEEllipse = new CEEllipse();
                Point3d dPoint1 = Point3d.Origin;
                if (GetPoint(obj[1], ref dPoint1))
                {
                    Vector3d dVector3 = Vector3d.XAxis;
                    if (GetVector(obj[2], ref dVector3))
                    {
                        double dMajorRadius = 0.0;
                        double dMinorRadius = 0.0;
                        if (GetDouble(obj[3], ref dMajorRadius) && GetDouble(obj[4], ref dMinorRadius))
                        {
                            _CEEllipse.Center = new PointXYZ(dPoint1.X, dPoint1.Y, dPoint1.Z);
                            _CEEllipse.Normal = new VectorXYZ(dVector3.X, dVector3.Y, dVector3.Z);
                            Vector3d dVector4 = Vector3d.XAxis;
                            if (GetVector(obj[5], ref dVector4))
                            {
                                Vector3d dVector5 = Vector3d.XAxis;
                                if (GetVector(obj[6], ref dVector5))
                                {
                                    _CEEllipse.MajorAxis = new PointXYZ(dVector4.X, dVector4.Y, dVector4.Z);
                                    _CEEllipse.MinorAxis = new PointXYZ(dVector5.X, dVector5.Y, dVector5.Z);
                                    _CEEllipse.MajorRadius = dMajorRadius;
                                    _CEEllipse.MinorRadius = dMinorRadius;
                                    brep._curves.Add(_CEEllipse);
                                }
                            }
                        }
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Parses a NURBS surface and its trimming curves from a stream of lines. Key=value lines
        /// set degrees, control point counts, control points, knots and weights on the surface.
        /// Curve blocks open with a CrvType tag and close with the matching _END tag; the lines in
        /// between are buffered and read when the block closes. The surface is added to brep only
        /// when NURBSURFACE_END appears, so a stream without it adds nothing. Unlike the other Add
        /// methods, this one has no try block, so an exception reaches the caller.
        /// </summary>
        static private void AddNurbSurface(StringCollection obj, ref BrepSimpleClone brep)
        {
            IFCNurbSurface _IFCNurbSurface = new IFCNurbSurface();
            IFCNurbCurve currentcurve = null;
            CELine currentLinecurve = null;
            CEArc currentARCcurve = null;
            CEEllipse currentELLIPSEcurve = null;
            CECircle currentCIRCLEcurve = null;
            List<string> sNURB = new List<string>();
            List<string> sArc = new List<string>();
            List<string> sEllipse = new List<string>();
            List<string> sLine = new List<string>();
            bool bNURB = false;
            bool bLine = false;
            bool bArc = false;
            bool bEllipse = false;
            for (int i = 1; i < obj.Count; i++)
            {
                string s = obj[i];
                // Keys are found with case-sensitive Contains, and only the text after a single
                // '=' is parsed. A line containing a second '=' splits into three parts and is
                // ignored.
                if (s.Contains("degreeInU"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        int idegree = 0;
                        if (GetInt(scol[1], ref idegree))
                        {
                            _IFCNurbSurface.degreeInU = idegree;
                        }
                    }
                }
                if (s.Contains("degreeInV"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        int idegree = 0;
                        if (GetInt(scol[1], ref idegree))
                        {
                            _IFCNurbSurface.degreeInV = idegree;
                        }
                    }
                }
                if (s.Contains("numControlPointsInU"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        int _numControlPointsInU = 0;
                        if (GetInt(scol[1], ref _numControlPointsInU))
                        {
                            _IFCNurbSurface.numControlPointsInU = _numControlPointsInU;
                        }
                    }
                }
                if (s.Contains("numControlPointsInV"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        int _numControlPointsInU = 0;
                        if (GetInt(scol[1], ref _numControlPointsInU))
                        {
                            _IFCNurbSurface.numControlPointsInV = _numControlPointsInU;
                        }
                    }
                }
                // Control points use GetPoint, so they are scaled and moved by EllaVioGV.Mat like
                // every other coordinate, and they are appended in stream order.
                if (s.Contains("controlPoint"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        Point3d pt = Point3d.Origin;
                        if (GetPoint(scol[1], ref pt))
                        {
                            _IFCNurbSurface.ControlPoints.Add(pt);
                        }
                    }
                }
                // Knots and weights are read through GetDouble, so MultBy applies to them exactly
                // as it does to lengths.
                if (s.Contains("uKnot"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        Double d = 0;
                        if (GetDouble(scol[1], ref d))
                        {
                            _IFCNurbSurface.uKnots.Add(d);
                        }
                    }
                }
                if (s.Contains("vKnot"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        Double d = 0;
                        if (GetDouble(scol[1], ref d))
                        {
                            _IFCNurbSurface.vKnots.Add(d);
                        }
                    }
                }
                if (s.Contains("weight"))
                {
                    string[] scol = s.Split('=');
                    if (scol.Length == 2)
                    {
                        Double d = 0;
                        if (GetDouble(scol[1], ref d))
                        {
                            _IFCNurbSurface.weights.Add(d);
                        }
                    }
                }

                // The buffer test runs before the tag tests. The _END line is therefore appended
                // to the buffer before its flag is cleared, while the opening tag is not; this is
                // why a line block holding two points has three entries when it closes.
                if (bLine)
                {
                    sLine.Add(s);
                }
                if (s.Equals("CrvTypeLINE"))
                {
                    bLine = true;
                    currentLinecurve = new CELine();
                }
                if (s.Equals("CrvTypeLINE_END"))
                {
                    bLine = false;
                    // Two points plus the _END line give a count of 3. Only the first two entries
                    // are read.
                    if (sLine.Count > 2)
                    {

                        Point3d pt1 = Point3d.Origin;
                        Point3d pt2 = Point3d.Origin;
                        if (GetPoint(sLine[0], ref pt1) && GetPoint(sLine[1], ref pt2))
                        {
                            currentLinecurve.StartPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                            currentLinecurve.EndPt = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                            _IFCNurbSurface.lineCurves.Add(currentLinecurve);
                        }
                    }
                    sLine = new List<string>();
                }

                if (bArc)
                {
                    sArc.Add(s);
                }
                if (s.Equals("CrvTypeARC"))
                {
                    bArc = true;
                    currentARCcurve = new CEArc();
                    currentCIRCLEcurve = new CECircle();
                }
                if (s.Equals("CrvTypeARC_END"))
                {
                    bArc = false;
                    // Exactly seven entries are needed: start, middle and end point, normal,
                    // radius, a kind word and the trailing _END line. Any other count drops the
                    // block.
                    if (sArc.Count == 7)
                    {
                        Point3d ptStart = Point3d.Origin;
                        Point3d ptMid = Point3d.Origin;
                        Point3d ptEnd = Point3d.Origin;
                        Vector3d vNorm = Vector3d.ZAxis;
                        double dRadius = 0.0;
                        if (GetPoint(sArc[0], ref ptStart) && GetPoint(sArc[1], ref ptMid) && GetPoint(sArc[2], ref ptEnd) && GetVector(sArc[3], ref vNorm) && GetDouble(sArc[4], ref dRadius))
                        {
                            // When the kind word is Circle, the first point is taken as the
                            // center, and only radius and normal are kept. Otherwise the three
                            // points describe an arc.
                            if (sArc[5].Equals("Circle"))
                            {
                                currentCIRCLEcurve.Center = new PointXYZ(ptStart.X, ptStart.Y, ptStart.Z);
                                currentCIRCLEcurve.Radius = dRadius;
                                currentCIRCLEcurve.Normal = new VectorXYZ(vNorm.X, vNorm.Y, vNorm.Z);
                                _IFCNurbSurface.circleCurves.Add(currentCIRCLEcurve);
                            }
                            else
                            {
                                currentARCcurve.Pt1 = new PointXYZ(ptStart.X, ptStart.Y, ptStart.Z);
                                currentARCcurve.CalculatedRadius = dRadius;
                                currentARCcurve.Pt2 = new PointXYZ(ptMid.X, ptMid.Y, ptMid.Z);
                                currentARCcurve.Pt3 = new PointXYZ(ptEnd.X, ptEnd.Y, ptEnd.Z);
                                currentARCcurve.Normal = new VectorXYZ(vNorm.X, vNorm.Y, vNorm.Z);
                                _IFCNurbSurface.arcleCurves.Add(currentARCcurve);
                            }
                        }
                    }
                    // The buffer is replaced on every close, including dropped blocks, so a
                    // malformed block cannot leak entries into the next one.
                    sArc = new List<string>();
                }

                if (bEllipse)
                {
                    sEllipse.Add(s);
                }
                if (s.Equals("CrvTypeELLIPSE"))
                {
                    bEllipse = true;
                    currentELLIPSEcurve = new CEEllipse();

                }
                if (s.Equals("CrvTypeELLIPSE_END"))
                {
                    bEllipse = false;
                    // Five entries are expected: center, major radius, minor radius, normal and
                    // the _END line.
                    if (sEllipse.Count == 5)
                    {
                        Point3d ptCenter = Point3d.Origin;
                        Double majordouble = 0.0;
                        Double minordouble = 0.0;
                        Vector3d vNorm = Vector3d.ZAxis;
                        if (GetPoint(sEllipse[0], ref ptCenter) && GetDouble(sEllipse[1], ref majordouble) && GetDouble(sEllipse[2], ref minordouble) && GetVector(sEllipse[3], ref vNorm))
                        {
                            currentELLIPSEcurve.Center = new PointXYZ(ptCenter.X, ptCenter.Y, ptCenter.Z);
                            currentELLIPSEcurve.MajorRadius = majordouble;
                            currentELLIPSEcurve.MinorRadius = minordouble;
                            currentELLIPSEcurve.Normal = new VectorXYZ(vNorm.X, vNorm.Y, vNorm.Z);
                            _IFCNurbSurface.ellipsCurves.Add(currentELLIPSEcurve);
                        }
                    }
                    sEllipse = new List<string>();
                }

                if (bNURB)
                {
                    sNURB.Add(s);
                }

                // Each CrvTypeNURB tag starts a new IFCNurbCurve, and the lines up to its _END are
                // collected into sNURB for the loop below.
                if (s.Equals("CrvTypeNURB"))
                {
                    bNURB = true;
                    currentcurve = new IFCNurbCurve();

                }
                if (s.Equals("CrvTypeNURB_END"))
                {
                    bNURB = false;
                    // The buffered NURBS curve lines are sorted by key in this order: GCrv sets
                    // the degree, CTRLCrv adds a control point, KnCrv a knot, WCrv a weight, and
                    // StartPointCrv and EndPointCrv set the end points. For each line the first
                    // matching key wins.
                    foreach (string s1 in sNURB)
                    {
                        if (s1.Contains("GCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                int idegree = 0;
                                if (GetInt(scol[1], ref idegree))
                                {
                                    currentcurve.degree = idegree;
                                }
                            }
                        }
                        else
                        if (s1.Contains("CTRLCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                Point3d pt = Point3d.Origin;
                                if (GetPoint(scol[1], ref pt))
                                {
                                    currentcurve.ControlPoints.Add(pt);
                                }
                            }
                        }
                        else
                        if (s1.Contains("KnCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                Double d = 0;
                                if (GetDouble(scol[1], ref d))
                                {
                                    currentcurve.uKnots.Add(d);
                                }
                            }
                        }
                        else
                        if (s1.Contains("WCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                Double d = 0;
                                if (GetDouble(scol[1], ref d))
                                {
                                    currentcurve.weights.Add(d);
                                }
                            }
                        }
                        else
                        if (s1.Contains("StartPointCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                Point3d pt = Point3d.Origin;
                                if (GetPoint(scol[1], ref pt))
                                {
                                    currentcurve.StartPt = pt;
                                }
                            }
                        }
                        else
                        if (s1.Contains("EndPointCrv"))
                        {
                            string[] scol = s1.Split('=');
                            if (scol.Length == 2)
                            {
                                Point3d pt = Point3d.Origin;
                                if (GetPoint(scol[1], ref pt))
                                {
                                    currentcurve.EndPt = pt;
                                }
                            }
                        }
                    }

                    // The curve is added even when none of its lines parsed, so an empty block
                    // yields a curve with default values.
                    _IFCNurbSurface.nurbCurves.Add(currentcurve);
                    sNURB = new List<string>();
                }
                // The surface is added at this line. The object stays referenced, so if the line
                // appears again the same instance is added a second time.
                if (s.Equals("NURBSURFACE_END"))
                {
                    brep._nurbSurfaces.Add(_IFCNurbSurface);
                }
            }
        }
        /// <summary>
        /// Sends each exploded string collection to the parser for its primitive, chosen by the
        /// first item and, for most tags, by the item count. Tags are compared exactly, except
        /// TESSELLATE, which only has to appear within the first item. Empty collections, and
        /// collections whose tag or count matches no branch, are ignored. Every parser appends to
        /// the same brep, so one entity can end up with several kinds of geometry.
        /// </summary>
        static internal void AddToAllBreps(List<StringCollection> objData, ref BrepSimpleClone brep)
        {

            for (int i = 0; i < objData.Count; i++)
            {
                StringCollection obj = objData[i];
                if (obj.Count > 0)
                {
                    if (obj[0].Equals("PLANE"))
                    {
                        AddPlane(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("HATCH") && obj.Count > 3)
                    {
                        // A HATCH boundary collects every item with exactly three comma parts as a
                        // point. The surface is added even when no point parsed.
                        IFCExternalSurface _IFCExternalSurface = new IFCExternalSurface();
                        for (int i1 = 1; i1 < obj.Count; i1++)
                        {

                            string s = obj[i1];
                            var cols = s.Split(',');
                            if (cols.Length == 3)
                            {
                                List<Point3d> currentPts = new List<Point3d>();
                                Point3d pt = Point3d.Origin;
                                if (GetPoint(s, ref pt))
                                {
                                    _IFCExternalSurface._AllPoints.Add(new PointXYZ(pt.X, pt.Y, pt.Z));

                                }
                            }
                        }
                        brep._externalSurfaces.Add(_IFCExternalSurface);
                        continue;
                    }
                    else if (obj[0].Equals("SPHERE") && obj.Count > 3)
                    {
                        // The counts on these branches match the item positions each parser reads,
                        // either as minimums or as exact sizes. A sphere reads items 1 to 3, so
                        // Count must exceed 3.
                        AddSphere(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("CYLINDER") && obj.Count > 6)
                    {
                        // Cylinder items run to index 6, so more than six entries are needed.
                        // Extra entries are ignored.
                        AddCylinder(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("HALFCYLINDER") && obj.Count == 8)
                    {
                        // HALFCYLINDER and ECCREDUCER need exact counts of 8 and 9. A collection
                        // with extra items falls through the remaining tests and is ignored.
                        AddHalfCylinder(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("CONE") && obj.Count > 9)
                    {
                        // A cone reads up to item 9, so the collection needs at least ten entries.
                        AddCone(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("TORUS") && obj.Count >= 9)
                    {
                        AddTorus(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("ECCREDUCER") && obj.Count == 9)
                    {
                        AddEccReducer(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("CIRCLE") && obj.Count == 4)
                    {
                        // CIRCLE, LINE, ARC and ELLIPSE also use exact counts matching the items
                        // their parsers read.
                        AddCircle(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("LINE") && obj.Count == 3)
                    {
                        AddLine(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("ARC") && obj.Count == 6)
                    {
                        AddArc(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("POLYLINE") && obj.Count >= 4)
                    {
                        // POLYLINE needs at least a tag, one group tag and two points before its
                        // parser runs.
                        AddPolyline(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("3DPOLYLINE") && obj.Count >= 3)
                    {
                        Add3dPolyline(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("ELLIPSE") && obj.Count == 7)
                    {
                        AddEllipse(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Equals("NURBSURFACE") && obj.Count >= 12)
                    {
                        // A NURBS stream needs at least twelve entries before it is parsed at all.
                        AddNurbSurface(obj, ref brep);
                        continue;
                    }
                    else if (obj[0].Contains("TESSELLATE"))
                    {
                        try
                        {
                            // Tessellation items are either x,y,z points or marker lines
                            // containing one '=' that close the current face. Each marker pushes
                            // the points gathered since the previous marker as one face, so
                            // TESSELLATE, p1, p2, p3, F=1, p4, p5, p6, F=2 yields two faces of
                            // three points each. Points after the last marker are not pushed, and
                            // a marker that directly follows another pushes an empty face.
                            IFCTessellate _IFCTessellate = new IFCTessellate();
                            Point3d dPoint1 = Point3d.Origin;
                            List<Point3d> currentPts = new List<Point3d>();
                            List<int> lenList = new List<int>();
                            for (int i1 = 1; i1 < obj.Count; i1++)
                            {
                                string sv = obj[i1];
                                var cols = sv.Split('=');
                                if (cols.Length == 2)
                                {
                                    _IFCTessellate._AllPoints.Add(currentPts);
                                    currentPts = new List<Point3d>();
                                    continue;
                                }
                                // Items that are neither markers nor three-part points are
                                // skipped, so a two-part point never enters a face here, unlike in
                                // GetPoint.
                                cols = sv.Split(',');
                                if (cols != null)
                                {
                                    if (cols.Length == 3)
                                    {
                                        if (GetPoint(sv, ref dPoint1))
                                        {
                                            currentPts.Add(dPoint1);
                                        }
                                    }
                                }
                            }
                            // The record is kept only when a marker closed at least one face.
                            if (_IFCTessellate._AllPoints.Count > 0)
                            {
                                brep._tesselates.Add(_IFCTessellate);
                            }
                        }
                        catch
                        {
                        }
                        continue;
                    }
                    else
                    if (obj[0].Equals("TEXT") && obj.Count >= 6)
                    {
                        try
                        {
                            // TEXT carries insertion point, normal, rotation, text and height in
                            // items 1 to 5. The point and the height are scaled; the rotation is
                            // used as given.
                            CEText _CEText = new CEText();
                            Point3d pt = Point3d.Origin;
                            Vector3d m_Normal = Vector3d.ZAxis;
                            if (GetPoint(obj[1], ref pt) && GetVector(obj[2], ref m_Normal))
                            {
                                _CEText.Point = new PointXYZ(pt.X, pt.Y, pt.Z);
                                double angflt = 0.0;
                                if (GetAngle(obj[3], ref angflt))
                                {
                                    double heightflt = 0.0;
                                    if (GetDouble(obj[5], ref heightflt))
                                    {

                                        _CEText.rotation = angflt;
                                        _CEText.Text = obj[4];
                                        if (GetDouble(obj[5], ref heightflt))
                                        {
                                            _CEText.height = heightflt;
                                            // The stored Normal is the Y axis rotated by the text
                                            // rotation about the given normal, which gives the
                                            // text's up direction. A rotation of pi/2 about 0,0,1
                                            // turns (0,1,0) into (-1,0,0).
                                            Vector3d ydir = Vector3d.YAxis.RotateBy(angflt, new Vector3d(m_Normal.X, m_Normal.Y, m_Normal.Z));
                                            _CEText.Normal = new VectorXYZ(ydir.X, ydir.Y, ydir.Z);
                                            // Text that is empty after trimming is not exported.
                                            if (_CEText.Text.Trim().Length > 0)
                                            {
                                                brep.Texts.Add(_CEText);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rounds to five decimals so that the same coordinate coming from different primitives
        /// compares equal in the shared point list; 12.3456789 becomes 12.34568.
        /// </summary>
        static private double TR(double d)
        {
            return Math.Round(d, 5);
        }
        /// <summary>
        /// Collects the vertices shared across all records: tessellation points, end points of line
        /// curves, plane points and cylinder end points, each rounded with TR. Other curve kinds
        /// and surfaces contribute nothing. Duplicates are kept, so two lines meeting at one corner
        /// add that corner twice.
        /// </summary>
        static private void AppendToAllPoints(ref List<Point3d> raw, List<BrepSimpleClone> breps)
        {
            foreach (BrepSimpleClone brep in breps)
            {
                //triangles
                foreach (IFCTessellate _IFCTessellate in brep._tesselates)
                {
                    foreach (List<Point3d> _AllPoints in _IFCTessellate._AllPoints)
                    {
                        foreach (Point3d pt in _AllPoints)
                        {
                            raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                        }
                    }
                }

                //curve lines
                foreach (var curve in brep._curves)
                {
                    // Only CELine entries contribute; arcs, circles and ellipses in the same list
                    // are passed over.
                    if (curve is CELine)
                    {
                        CELine _CELine = (CELine)curve;
                        Point3d pt = new Point3d(_CELine.StartPt.x, _CELine.StartPt.y, _CELine.StartPt.z);
                        raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                        pt = new Point3d(_CELine.EndPt.x, _CELine.EndPt.y, _CELine.EndPt.z);
                        raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                    }
                }

                //planes
                foreach (var curve in brep._planes)
                {
                    foreach (var pt1 in curve._points)
                    {
                        Point3d pt = new Point3d(pt1.x, pt1.y, pt1.z);
                        raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                    }

                }

                //cylinders 
                foreach (var c in brep._cylinders)
                {
                    Point3d pt = new Point3d(c.startPt.X, c.startPt.Y, c.startPt.Z);
                    raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                    pt = new Point3d(c.endPt.X, c.endPt.Y, c.endPt.Z);
                    raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));


                }
            }

        }
        /// <summary>
        /// Writes breps to an IFC file through IFCoutCommon.EntryPoint. The release version is
        /// mapped to the writer's enum, writer options are copied from EllaVioGV, the shared point
        /// pool from AppendToAllPoints goes over first, and then each brep is sent on its own. A
        /// success message follows when CreateTheIFCFile returns true. Every failure in here is
        /// swallowed, so a failed write shows nothing.
        /// </summary>
        static internal void GenerateIFCCiv(bool isQuazi, ReleaseVersion _releaseVersion, string FilePath, List<BrepSimpleClone> breps)
        {
            try
            {
                // Any ReleaseVersion other than IFC4 or IFC2x2 is written as IFC2x3.
                IFCoutCommon.IFCVersion _rv = IFCoutCommon.IFCVersion.IFC2x3;
                if (_releaseVersion == ReleaseVersion.IFC4)
                {
                    _rv = IFCoutCommon.IFCVersion.IFC4;
                }
                else if (_releaseVersion == ReleaseVersion.IFC2x2)
                {
                    _rv = IFCoutCommon.IFCVersion.IFC2x2;
                }
                IFCoutCommon.EntryPoint ifcValue = new IFCoutCommon.EntryPoint(0, FilePath, _rv, EllaVioGV.m_bShowColor);
                int iCtr = 0;

                ifcValue.ReduceFileSize(EllaVioGV.bReduceFileSize);
                // The writer is told the record count before any record arrives.
                ifcValue.SetNumOFEntities(breps.Count);
                ifcValue.SetExportLayer(EllaVioGV.ExportLayer);
                // The exported property mode is translated value by value between the two enums; a
                // mode other than Standard or Tabbed becomes None.
                IFCoutCommon.ExportedPropertyMode epm = IFCoutCommon.ExportedPropertyMode.None;
                if (EllaVioGV._ExportedPropertyMode == EllaVio.ExportedPropertyMode.Standard)
                {
                    epm = IFCoutCommon.ExportedPropertyMode.Standard;
                }
                else if (EllaVioGV._ExportedPropertyMode == EllaVio.ExportedPropertyMode.Tabbed)
                {
                    epm = IFCoutCommon.ExportedPropertyMode.Tabbed;
                }
                ifcValue.SetExportedPropertyMode(epm);
                ifcValue.SetExportWithValueOnly(EllaVioGV._bExportWithValueOnly);
                // The group tab name is reset to empty on each call before any custom groups are
                // passed.
                ifcValue.SetGroupTabName("");
                // Custom property groups are passed only in Tabbed mode, and only when the loaded
                // file has at least one group. Each group and its property pairs are copied into
                // the writer's own types.
                if (EllaVioGV._ExportedPropertyMode == EllaVio.ExportedPropertyMode.Tabbed)
                {
                    if (EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0)
                    {
                        List<IFCoutCommon.CustomizedProps> lists1 = new List<IFCoutCommon.CustomizedProps>();
                        foreach (var v in EllaVioGV._CustomizedPropsFile._CustomizedProps)
                        {
                            IFCoutCommon.CustomizedProps _CustomizedProps = new IFCoutCommon.CustomizedProps();
                            _CustomizedProps.Name = v.Name;
                            _CustomizedProps.OrignalName = v.OrignalName;
                            List<IFCoutCommon.PropData> names1 = new List<IFCoutCommon.PropData>();
                            foreach (var x in v._PropData)
                            {
                                IFCoutCommon.PropData _PropData = new IFCoutCommon.PropData();
                                _PropData.Property = x.Property;
                                _PropData.ModifiedProperty = x.ModifiedProperty;
                                names1.Add(_PropData);
                            }
                            _CustomizedProps._PropData = names1;
                            lists1.Add(_CustomizedProps);
                        }
                        ifcValue.SetcustomProps(lists1);
                    }
                }
                // The shared point pool goes to the writer before any single brep is generated.
                List<Point3d> raw = new List<Point3d>();
                AppendToAllPoints(ref raw, breps);
                List<IFCoutCommon.Point3D> orderedpoints = new List<IFCoutCommon.Point3D>();
                foreach (Point3d v in raw)
                {
                    orderedpoints.Add(new IFCoutCommon.Point3D(v.X, v.Y, v.Z));
                }
                ifcValue.GenerateIFCModelAll(orderedpoints, isQuazi);
                foreach (BrepSimpleClone _BrepSimpleClone in breps)
                {
                     // Each brep has its own try, so one the writer rejects is left out while the
                     // rest are still written.
                     try
                     {
                        ifcValue.GenerateIFCModel((IFCoutCommon.BrepSimpleClone)_BrepSimpleClone, isQuazi);
                     }
                     catch
                     {
                     }
                     iCtr++;
                }
                // The message uses the writer's own Count() rather than breps.Count.
                if (ifcValue.CreateTheIFCFile())
                {
                    EllaVio.HelperClasses.GeneralUtils.DisplayMessage(GetUnitsUsed(ifcValue.Count().ToString()) + " \n" + FilePath);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Registers one entity with dbs as a Plant3DPartData that carries its ObjectId and, when
        /// colour export is on, its RGB and layer. The part is added just before the check, so the
        /// method returns true whenever it completes.
        /// </summary>
        static internal bool SetSelectionDataCIV(ref DatabaseIds dbs, Transaction acTrans, ObjectId id, bool noxref)
        {
            //get the transaction to get to the DB
            var acEnt = acTrans.GetObject(id, OpenMode.ForRead, false, true) as Entity;
            EllaVio.Models.Plant3DPartData plnt = new EllaVio.Models.Plant3DPartData();
            if (EllaVioGV.m_bShowColor)
            {
                AddColors(ref plnt, acEnt, acTrans);
            }
            plnt.ObjectId = id;
            dbs._Plants.Add(plnt);
            return (dbs._Plants.Count > 0);

        }
        /// <summary>
        /// Records a Civil pipe network pipe: basic data from AddBasicData, a fixed set of pipe
        /// properties, then every field of its part data. PropNames and PropValues are filled in
        /// pairs, so index i of one belongs to index i of the other; FindProp relies on this. A
        /// failure in the fixed set ends that set, but the part data loop still runs.
        /// </summary>
        static private void DoPipeCIV(Autodesk.Civil.DatabaseServices.Pipe oPipe, ref Plant3DPartData plnt)
        {
            try
            {
                plnt.StructuralName = "Pipe";
                AddBasicData(oPipe, ref plnt);
                plnt.PropNames.Add("Cross Sectional Shape");
                plnt.PropValues.Add(oPipe.CrossSectionalShape.ToString());
                plnt.PropNames.Add("Flow Direction");
                plnt.PropValues.Add(oPipe.FlowDirection.ToString());
                plnt.PropNames.Add("Flow Rate");
                plnt.PropValues.Add(oPipe.FlowRate.ToString());
                plnt.PropNames.Add("Inner Diameter Or Width");
                plnt.PropValues.Add(oPipe.InnerDiameterOrWidth.ToString());
                plnt.PropNames.Add("Inner Height");
                plnt.PropValues.Add(oPipe.InnerHeight.ToString());
                plnt.PropNames.Add("Material");
                plnt.PropValues.Add(oPipe.Material.ToString());
                plnt.PropNames.Add("Maximum Cover");
                plnt.PropValues.Add(oPipe.MaximumCover.ToString());
                plnt.PropNames.Add("Minimum Cover");
                plnt.PropValues.Add(oPipe.MinimumCover.ToString());
                plnt.PropNames.Add("Part Description");
                plnt.PropValues.Add(oPipe.PartDescription.ToString());
                plnt.PropNames.Add("Part FamilyName");
                plnt.PropValues.Add(oPipe.PartFamilyName.ToString());
                plnt.PropNames.Add("Part Size Name");
                plnt.PropValues.Add(oPipe.PartSizeName.ToString());
                plnt.PropNames.Add("Part Type");
                plnt.PropValues.Add(oPipe.PartType.ToString());
                plnt.PropNames.Add("Ref. Alignment Name");
                plnt.PropValues.Add(oPipe.RefAlignmentName.ToString());
                plnt.PropNames.Add("Ref. Surface Name");
                plnt.PropValues.Add(oPipe.RefSurfaceName.ToString());
                plnt.PropNames.Add("Ref. Surface Name");
                plnt.PropValues.Add(oPipe.StyleName.ToString());
                plnt.PropNames.Add("Start Point");
                plnt.PropValues.Add(oPipe.StartPoint.ToString());
                plnt.PropNames.Add("End Point");
                plnt.PropValues.Add(oPipe.EndPoint.ToString());
            }
            catch
            {
            }
            // Each part data field is labelled as context [name], and each field has its own try,
            // so one unreadable value skips only that field.
            foreach (Autodesk.Civil.DatabaseServices.PartDataField s in oPipe.PartData.GetAllDataFields())
            {
                try
                {
                    plnt.PropNames.Add(s.ContextString + " [" + s.Name + "]");
                    plnt.PropValues.Add(s.Value.ToString());
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Records a Civil surface: basic data, material and style, then elevations, point count,
        /// revision and the X and Y extents from GetGeneralProperties. An exception ends the list
        /// at that point, and pts is left as passed.
        /// </summary>
        static private void DoSurfaceCIV(Autodesk.Civil.DatabaseServices.Surface oSurface, ref Plant3DPartData plnt, ref List<StringCollection> pts)
        {
            try
            {
                plnt.StructuralName = "Surface";
                AddBasicData(oSurface, ref plnt);


                plnt.PropNames.Add("Material");
                plnt.PropValues.Add(oSurface.Material.ToString());
                plnt.PropNames.Add("Style Name");
                plnt.PropValues.Add(oSurface.StyleName.ToString());

                Autodesk.Civil.DatabaseServices.GeneralSurfaceProperties generalProperties = oSurface.GetGeneralProperties();
                plnt.PropNames.Add("Maximum Elevation");
                plnt.PropValues.Add(generalProperties.MaximumElevation.ToString());
                plnt.PropNames.Add("Mean Elevation");
                plnt.PropValues.Add(generalProperties.MeanElevation.ToString());
                plnt.PropNames.Add("Minimum Elevation");
                plnt.PropValues.Add(generalProperties.MinimumElevation.ToString());
                plnt.PropNames.Add("Number Of Points");
                plnt.PropValues.Add(generalProperties.NumberOfPoints.ToString());
                plnt.PropNames.Add("Revision Number");
                plnt.PropValues.Add(generalProperties.RevisionNumber.ToString());
                plnt.PropNames.Add("Maximum Coordinate_X");
                plnt.PropValues.Add(generalProperties.MaximumCoordinateX.ToString());
                plnt.PropNames.Add("Maximum Coordinate_Y");
                plnt.PropValues.Add(generalProperties.MaximumCoordinateY.ToString());
                plnt.PropNames.Add("Minimum Coordinate_X");
                plnt.PropValues.Add(generalProperties.MinimumCoordinateX.ToString());
                plnt.PropNames.Add("Minimum Coordinate_Y");
                plnt.PropValues.Add(generalProperties.MinimumCoordinateY.ToString());
            }
            catch
            {
            }
        }
        /// <summary>
        /// Wraps one list of exploded primitives in a new BrepSimpleClone for plnt and appends it
        /// to _AllBreps. Several calls for the same plnt produce several breps that share one part
        /// object.
        /// </summary>
        static void AddToBrep(Plant3DPartData plnt, List<StringCollection> objData1, ref List<BrepSimpleClone> _AllBreps)
        {
            BrepSimpleClone brep = new BrepSimpleClone();
            // _plnt is set before parsing because AddTorus reads brep._plnt.ExtendedType.
            brep._plnt = plnt;
            AddToAllBreps(objData1, ref brep);
            // Colour is copied from plnt, so it holds what AddColors stored; without colour export
            // it keeps plnt's default channel values.
            brep.RED = plnt.Red;
            brep.GREEN = plnt.Green;
            brep.BLUE = plnt.Blue;
            // StructuralName is overwritten with PnPClassName after parsing, which replaces any
            // name AddBasicData put there.
            plnt.StructuralName = plnt.PnPClassName;
            _AllBreps.Add(brep);
        }

        /// <summary>
        /// Explodes one entity with the MgExplodedSolids helper and turns each returned group of
        /// string collections into its own brep for the same part. The helper receives the unit
        /// multiplier, the face limit from GetMaxNumber, the minimum area, the import and nesting
        /// options, and the translation of the part's block transform.
        /// </summary>
        static private void AddToShapesCiv(EllaVioDBX.ExplodedSolids.MgExplodedSolids mgExplode, Plant3DPartData plnt, ObjectId id, ref List<BrepSimpleClone> _AllBreps)
        {
            // The using statement disposes mgExplode when this call ends, and that is the same
            // instance the caller passed in.
            using (mgExplode)
            {
                bool exploded = true;
                StringCollection alllyaers_empty = new StringCollection();
                StringCollection vertexdata = new StringCollection();
                string checkstring = "CIV3D";
                // Hatches are exploded with the HATCH check string, and every other part with
                // CIV3D.
                if (plnt.ExtendedType.Equals("HATCH"))
                {
                    checkstring = "HATCH";
                }
                mgExplode.ExplodeSolid(id, EllaVioCurrentGlobalVars.UnitMultiplier(),
                    checkstring, GetMaxNumber(),
             EllaVioGV._MinArea, ref vertexdata, exploded, true, EllaVioGV.ImportingProgram, EllaVioGV._ExplodeBlocksCheck, plnt.IsBlock, plnt.Mat.Translation, ref alllyaers_empty, EllaVioGV.ExportNestedEntities, EllaVioGV._HatchPatternOptions);

                List<List<StringCollection>> objData = new List<List<StringCollection>>();

                // ConvertFromMgdClass5 fills objData with one inner list per group, and each group
                // becomes its own brep. An empty result adds no brep.
                mgExplode.ConvertFromMgdClass5(ref objData);
                if (objData.Count > 0)
                {
                    foreach (List<StringCollection> objs in objData)
                    {
                        AddToBrep(plnt, objs, ref _AllBreps);
                    }
                }
            }
        }
        /// <summary>
        /// Adds name, description and display name to the paired property lists, plus a set of
        /// values for a Structure or a Corridor. For a Structure, the pipe-related values are read
        /// for connected pipe index 0 only. Display Name is appended after the main try, so
        /// Structures and Corridors list it twice, and FindProp returns the first one.
        /// </summary>
        static private void AddBasicData(Autodesk.Civil.DatabaseServices.Entity cor, ref Plant3DPartData plnt)
        {
            try
            {
                // A non-null Name also becomes StructuralName, which AddToBrep later overwrites.
                if (cor.Name != null)
                {
                    plnt.StructuralName = cor.Name;
                    plnt.PropNames.Add("Name");
                    plnt.PropValues.Add(cor.Name);
                }
                if (cor.Description != null)
                {
                    plnt.PropNames.Add("Description");
                    plnt.PropValues.Add(cor.Description);
                }
                // The Structure and Corridor groups each have their own try, so a failing getter
                // ends only that group, and the Display Name step below still runs.
                if ((cor) is Autodesk.Civil.DatabaseServices.Structure)
                {
                    try
                    {
                        Autodesk.Civil.DatabaseServices.Structure _Structure = cor as Autodesk.Civil.DatabaseServices.Structure;
                        plnt.PropNames.Add("Wall Thickness");
                        plnt.PropValues.Add(_Structure.get_PipeWallThickness(0).ToString());
                        plnt.PropNames.Add("Pipe Center Depth");
                        plnt.PropValues.Add(_Structure.get_PipeCenterDepth(0).ToString());
                        plnt.PropNames.Add("Pipe Inner Diameter Or Width");
                        plnt.PropValues.Add(_Structure.get_PipeInnerDiameterOrWidth(0).ToString());
                        plnt.PropNames.Add("Pipe Invert Depth");
                        plnt.PropValues.Add(_Structure.get_PipeInvertDepth(0).ToString());
                        plnt.PropNames.Add("Pipe Outer Bottom Depth");
                        plnt.PropValues.Add(_Structure.get_PipeOuterBottomDepth(0).ToString());
                        plnt.PropNames.Add("Pipe Outer Top Depth");
                        plnt.PropValues.Add(_Structure.get_PipeOuterTopDepth(0).ToString());
                        plnt.PropNames.Add("Display Name");
                        plnt.PropValues.Add(_Structure.DisplayName);
                        plnt.PropNames.Add("Easting");
                        plnt.PropValues.Add(_Structure.Easting.ToString());
                        plnt.PropNames.Add("Northing");
                        plnt.PropValues.Add(_Structure.Northing.ToString());
                        plnt.PropNames.Add("Frame Height");
                        plnt.PropValues.Add(_Structure.FrameHeight.ToString());
                        plnt.PropNames.Add("Height");
                        plnt.PropValues.Add(_Structure.Height.ToString());
                        plnt.PropNames.Add("Location");
                        plnt.PropValues.Add(_Structure.Location.ToString());
                        plnt.PropNames.Add("Material");
                        plnt.PropValues.Add(_Structure.Material.ToString());
                        plnt.PropNames.Add("NetworkName");
                        plnt.PropValues.Add(_Structure.NetworkName.ToString());
                        plnt.PropNames.Add("Part Description");
                        plnt.PropValues.Add(_Structure.PartDescription.ToString());
                        plnt.PropNames.Add("Part Family Name");
                        plnt.PropValues.Add(_Structure.PartFamilyName.ToString());
                        plnt.PropNames.Add("Part Size Name");
                        plnt.PropValues.Add(_Structure.PartSizeName.ToString());
                        plnt.PropNames.Add("Part Sub Type");
                        plnt.PropValues.Add(_Structure.PartSubType.ToString());
                        plnt.PropNames.Add("Part Type");
                        plnt.PropValues.Add(_Structure.PartType.ToString());
                        plnt.PropNames.Add("Rim Elevation");
                        plnt.PropValues.Add(_Structure.RimElevation.ToString());
                        plnt.PropNames.Add("Rim To Sump Height");
                        plnt.PropValues.Add(_Structure.RimToSumpHeight.ToString());
                        plnt.PropNames.Add("Style Name");
                        plnt.PropValues.Add(_Structure.StyleName.ToString());

                        plnt.PropNames.Add("Sump Depth");
                        plnt.PropValues.Add(_Structure.SumpDepth.ToString());
                        plnt.PropNames.Add("Sump Elevation");
                        plnt.PropValues.Add(_Structure.SumpElevation.ToString());
                    }
                    catch
                    {
                    }
                }
                else
                    if ((cor) is Autodesk.Civil.DatabaseServices.Corridor)
                {
                    Autodesk.Civil.DatabaseServices.Corridor _Corridor = cor as Autodesk.Civil.DatabaseServices.Corridor;
                    try
                    {
                        plnt.PropNames.Add("Name");
                        plnt.PropValues.Add(_Corridor.Area.ToString());
                        plnt.PropNames.Add("Code Set Style Name");
                        plnt.PropValues.Add(_Corridor.CodeSetStyleName.ToString());
                        plnt.PropNames.Add("Display Name");
                        plnt.PropValues.Add(_Corridor.DisplayName.ToString());

                        plnt.PropNames.Add("Style Name");
                        plnt.PropValues.Add(_Corridor.StyleName.ToString());

                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            if (cor.DisplayName != null)
            {
                plnt.PropNames.Add("Display Name");
                plnt.PropValues.Add(cor.DisplayName);
            }
        }
        /// <summary>
        /// Returns the same segment with start and end swapped, for use when chaining needs it in
        /// the other direction.
        /// </summary>
        static private LineSegment2d Reverse(LineSegment2d seg)
        {
            return new LineSegment2d(seg.EndPoint, seg.StartPoint);
        }
        /// <summary>
        /// Chains 2D segments end to start, beginning with the first segment. Each step takes the
        /// first remaining segment whose start or end matches the current chain end, reversing it
        /// when its end matched. When nothing connects, the remaining segments are dropped, so only
        /// the chain grown forward from the first segment is returned. For (0,0)-(1,0),
        /// (1,1)-(1,0), (1,1)-(0,1) the result is (0,0)-(1,0), (1,0)-(1,1), (1,1)-(0,1).
        /// </summary>
        static private List<LineSegment2d> SortLines(List<LineSegment2d> inputLines)
        {
            if (inputLines == null || inputLines.Count == 0)
                return new List<LineSegment2d>();

            var remaining = new List<LineSegment2d>(inputLines);
            var sorted = new List<LineSegment2d>();

            // start with any line
            var current = remaining[0];
            sorted.Add(current);
            remaining.RemoveAt(0);

            while (remaining.Count > 0)
            {
                Point2d end = sorted.Last().EndPoint;
                bool found = false;

                for (int i = 0; i < remaining.Count; i++)
                {
                    if (remaining[i].StartPoint.Equals(end))
                    {
                        sorted.Add(remaining[i]);
                        remaining.RemoveAt(i);
                        found = true;
                        break;
                    }
                    else if (remaining[i].EndPoint.Equals(end))
                    {
                        var reversed = Reverse(remaining[i]);
                        sorted.Add(reversed);
                        remaining.RemoveAt(i);
                        found = true;
                        break;
                    }
                }

                // Segments that could only attach before the first segment are never reached,
                // since the chain grows only at its end.
                if (!found)
                    break;
            }

            return sorted;
        }
        /// <summary>
        /// Turns a chained segment list into its vertex list: each start point that differs from
        /// the previous vertex, then the last end point if it is new. When the chain closes, the
        /// repeated first vertex is removed. A closed square of four segments gives four points; an
        /// open run of four segments gives five.
        /// </summary>
        static private List<Point2d> ExtractPoints(List<LineSegment2d> sortedLines)
        {
            var points = new List<Point2d>();

            if (sortedLines == null || sortedLines.Count == 0)
                return points;

            foreach (var seg in sortedLines)
            {
                if (points.Count == 0 || !seg.StartPoint.Equals(points.Last()))
                    points.Add(seg.StartPoint);
            }

            // Add end of last segment
            var lastEnd = sortedLines.Last().EndPoint;
            if (!lastEnd.Equals(points.Last()))
                points.Add(lastEnd);

            if (points.Count > 1)
            {
                // The closing duplicate is removed only when more than one point exists, so a
                // single degenerate segment keeps its point.
                if (points.First().Equals(points.Last()))
                {
                    points.RemoveAt(points.Count - 1);
                }
            }
            return points;
        }

        /// <summary>
        /// Explodes the geometry of every collected part while the document is locked. Hatches,
        /// parcel segments and alignments are skipped and produce no breps here. The progress meter
        /// is sized for all parts but advances only for exploded ones. The document is unlocked on
        /// both the normal and the exception path; after an exception the remaining parts are not
        /// processed and the status bar is not restored.
        /// </summary>
        static internal void SetBrepCiv(EllaVioDBX.ExplodedSolids.MgExplodedSolids mgExplode, DatabaseIds dbs, ref List<BrepSimpleClone> _AllBreps)
        {


            mgExplode.LockDocument();
            try
            {
                acedSetStatusBarProgressMeter(EllaVioGV.Translate("Processing ") + dbs._Plants.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, dbs._Plants.Count);
                int iCtr = 0;
                foreach (Plant3DPartData plnt in dbs._Plants)
                {




                    // The empty branches are deliberate filters, and the order of tests does not
                    // matter since the names differ exactly.
                    if (plnt.ExtendedType.Equals("HATCH"))
                    {

                    }
                    else if (plnt.ExtendedType.Equals("AECC_PARCEL_SEGMENT")
                        || plnt.ExtendedType.Equals("AECC_ALIGNMENT"))
                    {

                    }
                    else
                    {
                        AddToShapesCiv(mgExplode, plnt, plnt.ObjectId, ref _AllBreps);
                        acedSetStatusBarProgressMeterPos(iCtr);
                        iCtr++;
                    }

                }
                acedRestoreStatusBar();

                mgExplode.UnlockDocument();
            }

            catch
            {
                mgExplode.UnlockDocument();
            }
        }
        /// <summary>
        ///  Select all objects
        /// </summary>
        /// <returns>true when successful</returns>
        static internal bool SelectAllCIV(bool bVisible, ref List<BrepSimpleClone> _AllBreps)
        {
            // Collects every visible, non-erased, non-point entity from the active drawing, lets
            // ProcessOneCivEntity fill a Plant3DPartData and any breps for it, then explodes the
            // collected parts through SetBrepCiv. EllaVioGV._databaseIds is cleared first and
            // receives one DatabaseIds entry when the selection succeeds, so the return value is
            // true only after a successful selection. Errors show a message with code 167 and
            // return false.
            try
            {
                EllaVioGV._databaseIds.Clear();
                Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.ApplicationServices.Document actdoc =
                  Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = actdoc.Database;
                Autodesk.Civil.ApplicationServices.CivilDocument curDoc =
                                   Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
                EllaVioGV._databaseIds.Clear();
                DBObjectCollection dbobjs = new DBObjectCollection();
                using (EllaVioDBX.ExplodedSolids.MgExplodedSolids mgExplode = new EllaVioDBX.ExplodedSolids.MgExplodedSolids())
                {
                    // The explode helper and the read transaction stay open through SetBrepCiv.
                    // The transaction is disposed without Commit and is therefore aborted.
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        PromptSelectionResult selRes = actdoc.Editor.SelectAll();
                        if (selRes.Status == PromptStatus.OK)
                        {
                            DatabaseIds _DatabaseIds = new DatabaseIds();
                            _DatabaseIds.db = db;
                            // create a collection for all our P&ID objects.
                            List<Plant3DPartData> _Plant3DPartData1 = new List<Plant3DPartData>();
                            //create a variable substore that we'll fill with the 
                            //results of the selection set
                            SelectionSet acSSet = selRes.Value;
                            // The meter is sized to the whole selection, but erased, invisible and
                            // point entities do not advance it.
                            acedSetStatusBarProgressMeter(EllaVioGV.Translate("Processing ") + acSSet.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, acSSet.Count);
                            int iCtr = 0;
                            foreach (Autodesk.AutoCAD.EditorInput.SelectedObject selectedObj in acSSet)
                            {
                                if (selectedObj != null)
                                {
                                    if (selectedObj.ObjectId.IsErased)
                                    {

                                    }
                                    else if (selectedObj.ObjectId.IsEffectivelyErased)
                                    {

                                    }
                                    else
                                    {

                                        Autodesk.AutoCAD.DatabaseServices.Entity acEnt = acTrans.GetObject(selectedObj.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                        // Invisible entities are skipped, so hiding entities with
                                        // ShowAll or ShowElements set to false keeps them out of
                                        // this export.
                                        if (!acEnt.Visible) { continue; }
                                        // Point entities are never exported.
                                        if (acEnt is Autodesk.AutoCAD.DatabaseServices.DBPoint) { continue; }
                                        Plant3DPartData plnt = new Plant3DPartData();
                                        ProcessOneCivEntity(acEnt, acTrans, ref plnt, ref _AllBreps);
                                        _DatabaseIds._Plants.Add(plnt);
                                        acedSetStatusBarProgressMeterPos(iCtr);
                                        iCtr++;
                                    }
                                }
                            }
                            acedRestoreStatusBar();
                            // Explosion starts only after the whole selection has been walked,
                            // inside the same transaction and with the same explode helper.
                            SetBrepCiv(mgExplode, _DatabaseIds, ref _AllBreps);
                            EllaVioGV._databaseIds.Add(_DatabaseIds);

                        }
                    }
                }
                return (EllaVioGV._databaseIds.Count > 0);
            }
            catch (Exception ex)
            {
                DisplayMessage("Error IFCout : 167" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the entity's colour into plnt as RGB, resolving ByLayer through the layer's
        /// colour; other colour methods use the entity colour's ColorValue as it is. With layer
        /// export on, the layer name is also added as a LAYER property.
        /// </summary>
        static internal void AddColors(ref EllaVio.Models.Plant3DPartData plnt, Autodesk.AutoCAD.DatabaseServices.Entity acEnt, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans)
        {
            try
            {
                Autodesk.AutoCAD.Colors.Color ec = acEnt.Color;

                // If the layer cannot be read, ec keeps the entity's own ByLayer colour value.
                if (ec.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
                {
                    bool bok = GetLayerColor(acTrans, ref ec, acEnt.LayerId);
                }

                plnt.Red = ec.ColorValue.R;
                plnt.Green = ec.ColorValue.G;
                plnt.Blue = ec.ColorValue.B;
                // LAYER is added as a name and value pair at the same moment, which keeps the two
                // property lists aligned.
                if (EllaVioGV.ExportLayer)
                {
                    plnt.PropNames.Add("LAYER");
                    plnt.PropValues.Add(acEnt.Layer);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fills the two lists with the resolved external references of the active drawing: names1
        /// receives the file names and xrefnames the node names. The result is always true;
        /// failures for single references are skipped.
        /// </summary>
        private static bool SetAllXrefsEntities(ref List<string> names1, ref List<string> xrefnames)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                SetXrefsNames(db, acTrans, ref names1, ref xrefnames);
            }
            return true;
        }
        /// <summary>
        /// Walks only the direct children of the root of the host drawing's xref graph, so nested
        /// references are not listed. A child is listed when it is resolved and its block is an
        /// external reference; its database file name goes into the first list and its node name
        /// into the second, at the same index.
        /// </summary>
        private static void SetXrefsNames(Database acCurDb, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, ref List<string> xrefnames, ref List<string> namesXrefs)
        {
            Autodesk.AutoCAD.DatabaseServices.Graph hostGraph = acCurDb.GetHostDwgXrefGraph(true);
            Autodesk.AutoCAD.DatabaseServices.GraphNode rootNode = hostGraph.RootNode;
            int iCtr = 0;
            for (int i = 0; i < rootNode.NumOut; i++)
            {
                try
                {
                    // The as cast gives null for a node that is not an xref node. The resulting
                    // exception is caught, and that node is skipped.
                    Autodesk.AutoCAD.DatabaseServices.XrefGraphNode childXRefNode = rootNode.Out(i) as Autodesk.AutoCAD.DatabaseServices.XrefGraphNode;
                    if (childXRefNode.XrefStatus == Autodesk.AutoCAD.DatabaseServices.XrefStatus.Resolved)
                    {
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord BTR = acTrans.GetObject(childXRefNode.BlockTableRecordId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                        if (BTR.IsFromExternalReference)
                        {
                            string s = childXRefNode.Database.Filename;
                            xrefnames.Add(s);
                            namesXrefs.Add(childXRefNode.Name);
                        }
                    }
                    iCtr++;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads whether meshes are exported. A missing or empty setting defaults to true, YES
        /// gives true, and any other value gives false.
        /// </summary>
        internal static void SetExportMesh()
        {
            string csValue = "";
            if (ReadFromRegistry("Settings", "ExportMesh", ref csValue))
            {
                if (csValue.Equals("YES"))
                {
                    EllaVioGV.m_bExportMesh = true;
                }
                else
                {
                    EllaVioGV.m_bExportMesh = false;
                }
            }
            else
            {
                EllaVioGV.m_bExportMesh = true;
            }
        }
        /// <summary>
        /// Lengthens the segment pt1-pt2 about its midpoint so that its length becomes L times (1 +
        /// val / 2). With pt1 (0,0,0), pt2 (10,0,0) and val 1, the half length 5 grows to 7.5, and
        /// the results are pt1 (12.5,0,0) and pt2 (-2.5,0,0). The two end points therefore also
        /// change sides.
        /// </summary>
        internal static void ExtendLine(ref Point3d pt1, ref Point3d pt2, double val)
        {
            double dLen1 = pt1.DistanceTo(pt2) * 0.5;
            Vector3d vect = (pt1 - pt2).GetNormal() * (val / 2.0 * dLen1 + dLen1);
            double dLen = vect.Length;
            var p1 = GetMidPoint(pt1, pt2);
            pt1 = p1 - vect;
            pt2 = p1 + vect;

        }
        /// <summary>
        /// Moves pt2 to the midpoint plus val times the full length, along the direction from pt1
        /// to pt2, and leaves pt1 fixed. The new distance from pt1 is L times (0.5 + val). With
        /// (0,0,0), (10,0,0) and val 1, pt2 becomes (15,0,0); with val 0.5 it stays at (10,0,0).
        /// </summary>
        internal static void ExtendOneLine(Point3d pt1, ref Point3d pt2, double val)
        {
            double dLen1 = pt1.DistanceTo(pt2);
            Vector3d vect = (pt2 - pt1).GetNormal() * (dLen1 * val);
            double dLen = vect.Length;
            var p1 = GetMidPoint(pt1, pt2);
            pt2 = p1 + vect;

        }

        /// <summary>
        /// Removes one section key under the application's Settings key in HKEY_CURRENT_USER.
        /// DeleteSubKey fails when the key is missing or still has subkeys, and those errors are
        /// ignored.
        /// </summary>
        internal static void DeleteRegistry(string csSection)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                rk.DeleteSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the value stored at the same index as the first property name equal to s, or an
        /// empty string when there is none. The comparison is exact and case-sensitive, and it
        /// depends on PropNames and PropValues staying in step.
        /// </summary>
        internal static string FindProp(string s, Plant3DPartData plnt)
        {
            int iCtr = 0;
            foreach (string sch in plnt.PropNames)
            {
                if (s.Equals(sch))
                {
                    return plnt.PropValues[iCtr];
                }
                iCtr++;
            }
            return "";
        }
        /// <summary>
        /// Reads the saved unit multiplier as an integer. A missing, empty or non-integer setting,
        /// such as 2.5, gives -1.
        /// </summary>
        static private int GetSavedUnits()
        {
            try
            {
                string csValue = "";
                if (ReadFromRegistry("Settings", "UNITSMULTIPLIER", ref csValue))
                {
                    int iVal = 0;
                    if (int.TryParse(csValue, out iVal))
                    {
                        return iVal;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Makes sure a unit multiplier is in place before any geometry is scaled. Once units are
        /// set the call returns at once. If the user chose not to be asked again and a positive
        /// saved multiplier exists, it is applied without a dialog. Otherwise UnitsView is shown,
        /// and the result follows its OK flag.
        /// </summary>
        internal static bool SetUnits()
        {
            try
            {
                if (EllaVioCurrentGlobalVars._bUnitsSet) { return true; }
                string csValue = "";
                if (ReadFromRegistry("Settings", "UNITSDONOTASK", ref csValue))
                {
                    if (csValue.Equals("YES"))
                    {
                        EllaVioCurrentGlobalVars.DonotaskAgain = true;
                        EllaVioCurrentGlobalVars.SetUnitMultiplier(GetSavedUnits());
                        // A saved value of -1 from GetSavedUnits fails this test, so an unreadable
                        // setting falls through to the dialog even when asking is turned off.
                        if (EllaVioCurrentGlobalVars.UnitMultiplier() > 0.0)
                        {
                            EllaVioCurrentGlobalVars._bUnitsSet = true;
                            return true;
                        }
                    }
                }
                UnitsView unitsview1 = new UnitsView();
                unitsview1.ShowDialog();
                if (unitsview1.OK)
                {
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                DisplayMessage("Error IFCout : 168" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Two points within 0.1 drawing units count as the same. The tolerance is absolute and is
        /// not scaled by the unit multiplier.
        /// </summary>
        static private bool SamePoint(Point3d pt1, Point3d pt2)
        {
            return (pt1.DistanceTo(pt2) < 0.1);
        }

        /// <summary>
        /// Orders unordered segments into a polyline vertex list and reports whether the result
        /// closes. Fewer than three segments return null and leave bClosed untouched. Starting from
        /// the first segment, the chain grows at its front or back whenever a segment end lies
        /// within 0.1 of either chain end. Passes repeat until every segment is used or arraycount
        /// + 1 passes have run. A point is added only if an exactly equal point is not already
        /// present.
        /// </summary>
        internal static List<Point3d> ConvertLineSegArrayToPointArray(List<LineSegment3d> lineSegArray, ref bool bClosed)
        {
            List<Point3d> outpoints = new List<Point3d>();
            try
            {

                if (lineSegArray.Count < 3)
                {
                    return null;
                }
                bClosed = false;
                int arraycount = lineSegArray.Count();


                outpoints.Add(lineSegArray[0].StartPoint);
                outpoints.Add(lineSegArray[0].EndPoint);
                if (arraycount == 2)
                {
                    if (SamePoint(lineSegArray[1].StartPoint, outpoints[0]))
                    {
                        outpoints.Insert(0, lineSegArray[1].EndPoint);
                    }
                    else if (SamePoint(lineSegArray[1].EndPoint, outpoints[0]))
                    {
                        outpoints.Insert(0, lineSegArray[1].StartPoint);
                    }
                    else if (SamePoint(lineSegArray[1].StartPoint, outpoints[1]))
                    {
                        outpoints.Add(lineSegArray[1].EndPoint);
                    }
                    else if (SamePoint(lineSegArray[1].EndPoint, outpoints[1]))
                    {
                        outpoints.Add(lineSegArray[1].StartPoint);
                    }
                    return outpoints;
                }

                Point3d currentFirst = outpoints[0];

                if (outpoints.Count <= outpoints.Count - 1)
                {
                    return outpoints;
                }
                Point3d currentLast = outpoints[outpoints.Count - 1];
                List<int> usedsegs = new List<int>();
                int j;
                // usedsegs gets one slot per segment plus a spare, and slot 0 is marked because
                // the first segment seeded the chain.
                for (j = 0; j <= arraycount; j++)
                {
                    usedsegs.Add(0);
                }
                usedsegs[0] = 1;
                // Each pass can attach segments that only connect once others are placed, so
                // segments given in any order still join, one or more per pass.
                for (int j1 = 0; j1 <= arraycount; j1++)
                {

                    for (int i = 1; i < arraycount; i++)
                    {
                        if (usedsegs.Count > i && lineSegArray.Count > i && usedsegs[i] != 1)
                        {
                            if (SamePoint(lineSegArray[i].StartPoint, currentFirst))
                            {
                                // The Contains test uses exact equality. A closing segment whose
                                // far end is already the chain's other end adds no duplicate
                                // vertex, but it is still marked as used.
                                if (!outpoints.Contains(lineSegArray[i].EndPoint))
                                {
                                    outpoints.Insert(0, lineSegArray[i].EndPoint);
                                }
                                currentFirst = outpoints[0];
                                usedsegs[i] = 1;
                            }
                            else if (SamePoint(lineSegArray[i].EndPoint, currentFirst))
                            {
                                if (!outpoints.Contains(lineSegArray[i].StartPoint))
                                {
                                    outpoints.Insert(0, lineSegArray[i].StartPoint);
                                }
                                currentFirst = outpoints[0];
                                usedsegs[i] = 1;
                            }
                            else if (SamePoint(lineSegArray[i].StartPoint, currentLast))
                            {
                                if (!outpoints.Contains(lineSegArray[i].EndPoint))
                                {
                                    outpoints.Add(lineSegArray[i].EndPoint);
                                }
                                currentLast = outpoints[outpoints.Count - 1];
                                usedsegs[i] = 1;
                            }
                            else if (SamePoint(lineSegArray[i].EndPoint, currentLast))
                            {
                                if (!outpoints.Contains(lineSegArray[i].StartPoint))
                                {
                                    outpoints.Add(lineSegArray[i].StartPoint);
                                }
                                currentLast = outpoints[outpoints.Count - 1];
                                usedsegs[i] = 1;
                            }
                        }
                    }
                    bool bClosed1 = true;
                    for (int i = 0; i < arraycount; i++)
                    {
                        if (usedsegs.Count > i && usedsegs[i] == 0)
                        {
                            bClosed1 = false;
                            break;
                        }
                    }
                    if (bClosed1) { break; }
                }
                // Closure is detected in two ways. When the first and last vertices coincide
                // within 0.1, the last one is dropped. Otherwise the chain counts as closed if two
                // or more segments touch the first vertex exactly. For the triangle (0,0)-(1,0),
                // (1,0)-(0,1), (0,1)-(0,0), the vertices are (0,0), (1,0), (0,1), and the second
                // test sets bClosed because the first and third segments both touch (0,0).
                if (SamePoint(outpoints[0], outpoints[outpoints.Count - 1]))
                {
                    try
                    {
                        if (outpoints.Count > outpoints.Count - 1)
                        {
                            outpoints.RemoveAt(outpoints.Count - 1);
                            bClosed = true;
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    int i3 = 0;
                    for (int i = 0; i < arraycount; i++)
                    {
                        if (lineSegArray[i].StartPoint == currentFirst || lineSegArray[i].EndPoint == currentFirst) { i3++; }

                        if (i3 == 2)
                        {
                            break;
                        }
                    }
                    if (i3 == 2)
                    {
                        bClosed = true;
                    }
                }
                return outpoints;
            }
            catch
            {
                // On an exception the partly built list is returned, and bClosed holds whatever
                // was last assigned.
                return outpoints;
            }
        }
        //this is the main place where you need to multiply by the local session multiplier
        //to keep all in the same mm scale for ifc
        public static double MultBy(double val)
        {
            // The product is rounded with Math.Round's default midpoint rule, which rounds halves
            // to even: with a multiplier of 1 and RoundVal 0, 2.5 gives 2 and 3.5 gives 4.
            // RoundVal outside 0 to 15 makes Math.Round throw.
            return (Math.Round(val * EllaVioCurrentGlobalVars.UnitMultiplier(), EllaVioGV.RoundVal));
        }
        /// <summary>
        /// Returns true when tempPt1 is strictly nearer to startPt than tempPt2; ties return false.
        /// </summary>
        static private bool ClosestPtToOrigin(Point3d startPt, Point3d tempPt1, Point3d tempPt2)
        {
            return (startPt.DistanceTo(tempPt1) < startPt.DistanceTo(tempPt2));
        }
        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Any, so 1.5 and 1e3 are accepted.
        /// Null, NaN and infinity give 1.0, while text that does not parse gives 0.0 because
        /// TryParse leaves result at 0.
        /// </summary>
        internal static double ConvertToDouble(string Value)
        {
            if (Value == null)
            {
                return 1.0;
            }
            double result = 0.0;
            double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                return 1.0;
            }
            return result;
        }
        /// <summary>
        /// Selection-sorts ptArray in place by distance from ptOr. flg 0 puts the nearest point
        /// first; any other flg puts the farthest first. With distances 5, 1 and 3 from ptOr, flg 0
        /// gives the order 1, 3, 5. Ties keep the earlier candidate for the slot being filled.
        /// Lists with fewer than two points are left alone.
        /// </summary>
        internal static void SortPointsFromByPoint(ref List<Point3d> ptArray, Point3d ptOr, int flg)
        {
            if (ptArray.Count < 2) { return; }
            int i = 0;
            int j = 0;
            int index = 0;
            Point3d ptTemp1 = Point3d.Origin;
            Point3d ptTemp2 = Point3d.Origin;
            Point3d ptSwap = Point3d.Origin;
            int ptArrLength = ptArray.Count;
            for (i = 0; i < ptArrLength - 1; i++)
            {
                try
                {
                    index = i;
                    for (j = i + 1; j < ptArrLength; j++)
                    {
                        if (ptArray.Count > index && ptArray.Count > j && ptArray.Count > i)
                        {
                            ptTemp1 = ptArray[j];
                            ptTemp2 = ptArray[index];
                            if (flg == 0)
                            {
                                if (ClosestPtToOrigin(ptOr, ptTemp1, ptTemp2))
                                {
                                    index = j;
                                }
                            }
                            else
                            {
                                // The argument order is swapped so that a farther point replaces
                                // the current choice.
                                if (ClosestPtToOrigin(ptOr, ptTemp2, ptTemp1))
                                {
                                    index = j;
                                }
                            }
                        }
                    }
                    // The chosen point is swapped into slot i; when index still equals i the swap
                    // changes nothing.
                    ptSwap = ptArray[index];
                    ptArray[index] = ptArray[i];
                    ptArray[i] = ptSwap;
                }
                catch
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Calls ZoomExtents on the COM application object through reflection, so the view zooms to
        /// the drawing extents. Any failure is ignored.
        /// </summary>
        internal static void RefreshDB()
        {
            try
            {
                object oAcad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                oAcad.GetType().InvokeMember("ZoomExtents",
                              System.Reflection.BindingFlags.InvokeMethod,
                              null, oAcad, null);
            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// Sets the Visible flag of every selectable entity in the active drawing and commits the
        /// change. Entities are opened for write even on locked layers, through the last argument
        /// of GetObject.
        /// </summary>
        internal static void ShowAll(bool bval)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selRes = doc.Editor.SelectAll();
                if (selRes.Status == PromptStatus.OK)
                {

                    foreach (Autodesk.AutoCAD.EditorInput.SelectedObject selectedObj in selRes.Value)
                    {
                        if (selectedObj != null)
                        {
                            if (selectedObj.ObjectId.IsErased)
                            {

                            }
                            else if (selectedObj.ObjectId.IsEffectivelyErased)
                            {

                            }
                            else
                            {
                                Autodesk.AutoCAD.DatabaseServices.Entity acEnt = acTrans.GetObject(selectedObj.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                if (acEnt != null)
                                {
                                    acEnt.Visible = bval;
                                }
                            }
                        }
                    }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Sets the Visible flag of the given entities and commits. Erased ids and objects that are
        /// not entities are skipped.
        /// </summary>
        internal static void ShowElements(ObjectIdCollection allids, bool bval)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {

                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId eolrid in allids)
                {
                    Entity acEnt = acTrans.GetObject(eolrid, OpenMode.ForWrite, false, true) as Entity;
                    if (acEnt != null)
                    {
                        if (eolrid.IsErased) { continue; }
                        if (eolrid.IsEffectivelyErased) { continue; }
                        acEnt.Visible = bval;
                    }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Classifies an object by its runtime class name. Piping classes mark plnt as a plant
        /// part. Structural and support classes mark it structural and copy the class name into
        /// StructuralName. Any other class returns false and leaves plnt untouched.
        /// </summary>
        internal static bool IsPlantEntilty(ObjectId id, ref Plant3DPartData plnt)
        {

            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") ||
              id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") ||
             id.ObjectClass.Name.Equals("AcPpDb3dPipe") ||
             id.ObjectClass.Name.Equals("AcPpDb3dConnector")
              )
            {
                plnt.IsPlant3d = true;
                plnt.IsStructural = false;
                return true;
            }
            else
            if (id.ObjectClass.Name.Equals("AcPpDb3dSupport") ||
            id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") ||
            id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") ||
             id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") ||
             id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") ||
             id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") ||
             id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") ||
             id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage"))
            {
                plnt.StructuralName = id.ObjectClass.Name;
                plnt.IsPlant3d = false;
                plnt.IsStructural = true;
                return true;
            }
            return false;

        }
        /// <summary>
        /// Lists the runtime classes that the XData and colour scans accept: a fixed set of names
        /// plus every class whose name begins with AecsDb or AecDb. Names are compared exactly and
        /// case-sensitively.
        /// </summary>
        internal static bool IsValidEntilty(ObjectId id)
        {
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") ||
                id.ObjectClass.Name.Equals("AcPpDb3dSupport") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") ||
               id.ObjectClass.Name.Equals("AcPpDb3dPipe") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") ||
               id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage")
               || id.ObjectClass.Name.Equals("AcDbBlockReference")
               || id.ObjectClass.Name.Equals("AcPpDb3dConnector")
               || id.ObjectClass.Name.Equals("AcDbSurface")
               || id.ObjectClass.Name.Equals("AcDb3dSolid")
               || id.ObjectClass.Name.Equals("AcDbRegion")
               || id.ObjectClass.Name.Equals("AcDbLine")
               || id.ObjectClass.Name.Equals("AcDbCircle")
               || id.ObjectClass.Name.Equals("AcDbArc")
               || id.ObjectClass.Name.Equals("AcDbEllipse")
               || id.ObjectClass.Name.Equals("AcDb3dPolyline")
               || id.ObjectClass.Name.Equals("AcDbPolyline")
               || id.ObjectClass.Name.Equals("AcDbRegion")

               || id.ObjectClass.Name.StartsWith("AecsDb")
               || id.ObjectClass.Name.StartsWith("AecDb"))
            {

                return true;
            }
            return false;
        }
        internal static void WriteToRegistry1(string csKey, string csValue)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                rk.CreateSubKey("SOFTWARE\\Microsoft\\Notepad\\").SetValue(csKey, RegistryValueKind.String);
                rk.CreateSubKey("SOFTWARE\\Microsoft\\Notepad\\").SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a modal confirmation and returns true only when the dialog set its OK flag.
        /// </summary>
        static internal bool MessageAsk(string s)
        {
            MessageConfirmView mview1 = new MessageConfirmView(s);
            mview1.ShowDialog();
            if (mview1.OK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the midpoint by stepping from EndPoint half the distance toward StartPoint. For
        /// (0,0,0) and (10,0,0), it steps 5 back from (10,0,0) to (5,0,0).
        /// </summary>
        static internal Point3d GetMidPoint(Point3d StartPoint, Point3d EndPoint)
        {
            Vector3d oPathDirection =
                (StartPoint - EndPoint).GetNormal();

            double oLength =
            StartPoint.DistanceTo(EndPoint) * 0.5;
            Vector3d vect = oPathDirection * (oLength);
            return EndPoint + vect;
        }
        /// <summary>
        /// Reads the face limit passed to the exploder. It is -1 when UseMaxNumFaces is missing,
        /// empty or YES, or when MaxNumFaces is missing. Otherwise it is the MaxNumFaces integer,
        /// and unparsable text gives 0.
        /// </summary>
        internal static int GetMaxNumber()
        {
            int iVal = -1;
            try
            {
                string csValue = "";
                if (ReadFromRegistry("Settings", "UseMaxNumFaces", ref csValue))
                {
                    if (csValue.Equals("YES"))
                    {
                        iVal = -1;
                    }
                    else
                    {
                        csValue = "";
                        if (ReadFromRegistry("Settings", "MaxNumFaces", ref csValue))
                        {
                            int iii = 0;
                            int.TryParse(csValue, out iii);
                            iVal = iii;
                        }
                    }
                }
                else
                {
                    iVal = -1;
                }
                return iVal;
            }
            catch
            {
                return iVal;
            }
        }
        /// <summary>
        /// Detects the AutoCAD flavour once per session from the ACADPREFIX system variable, which
        /// holds the support search paths. The upper-cased text is tested, in order, for MEP
        /// followed by a space, PLANT 3D, and ACA followed by a space; the first hit wins, and no
        /// hit means PLAIN. bCadTypeSet is set only after success, so a failure lets the next call
        /// try again.
        /// </summary>
        internal static void SetAcadType()
        {
            try
            {
                if (EllaVioGV.bCadTypeSet)
                {
                    return;
                }
                string acadType = (string)ACADApp.GetSystemVariable("ACADPREFIX");
                if (acadType.ToUpper().Contains("MEP "))
                {
                    EllaVioGV.SetAcadVersionType(AcadVersionType.MEP);
                }
                else if (acadType.ToUpper().Contains("PLANT 3D"))
                {
                    EllaVioGV.SetAcadVersionType(AcadVersionType.PLANT);
                }
                else if (acadType.ToUpper().Contains("ACA "))
                {
                    EllaVioGV.SetAcadVersionType(AcadVersionType.ARC);
                }
                else
                {
                    EllaVioGV.SetAcadVersionType(AcadVersionType.PLAIN);
                }
                EllaVioGV.bCadTypeSet = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Shows a modal message. Text containing Error IFCout is also passed to IFCoutCommon's
        /// ReportError, and any failure there is ignored. Callers build such messages from that
        /// prefix and a code number such as 167 or 168.
        /// </summary>
        internal static void DisplayMessage(string s)
        {
            new MessageView(s).ShowDialog();
            if (s.Contains("Error IFCout"))
            {
                try
                {
                    var ClassObj = new IFCoutCommon.EntryPoint();
                    ClassObj.ReportError("IFCout", s);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Stores csValue as a string value named csKey under the given Settings section in
        /// HKEY_CURRENT_USER, creating the section when it is missing. The second SetValue
        /// overwrites the first, so the stored data ends up as csValue. Errors are ignored.
        /// </summary>
        internal static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {

                RegistryKey rk = Registry.CurrentUser;
                rk.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection).SetValue(csKey, RegistryValueKind.String);
                rk.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads a string from the given Settings section. Registry.GetValue returns null when the
        /// key does not exist and returns the empty default when the value is missing; both cases,
        /// and an empty stored string, give false. A value that is not a string fails the cast and
        /// returns false, with csValue left as passed in.
        /// </summary>
        internal static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string valSubKey = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection;
                csValue = (string)Registry.GetValue(valSubKey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Walks a block definition and appends every visible entity to coll, descending into
        /// nested block references. Each entry gets IsBlock set and the BlockTransform of the
        /// reference whose definition directly holds it; outer transforms are not combined with it.
        /// Erased entries are skipped, and one failure ends the walk of that definition.
        /// </summary>
        static internal void GetBlockrefEntities(Autodesk.AutoCAD.DatabaseServices.BlockReference blRef, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, ref List<SelectedEntity> coll)
        {
            try
            {
                var btr = acTrans.GetObject(blRef.BlockTableRecord, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId entId in btr)
                {
                    if (entId.IsErased) { continue; }
                    if (entId.IsEffectivelyErased) { continue; }
                    var ent = acTrans.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                    if (ent is BlockReference)
                    {
                        GetBlockrefEntities(ent as BlockReference, acTrans, ref coll);
                    }
                    else
                    {
                        if (ent.Visible)
                        {
                            SelectedEntity _SelectedEntity = new SelectedEntity();
                            _SelectedEntity.Id = ent.ObjectId;
                            _SelectedEntity.IsBlock = true;
                            _SelectedEntity.Mat = blRef.BlockTransform;
                            coll.Add(_SelectedEntity);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Splits an entity's XData into application names (code 1001, added to appnames) and
        /// string values (code 1000, returned). The two lists are filled independently, so they
        /// line up by index only when each application carries exactly one string.
        /// </summary>
        private static List<string> DisplayAllXData(Autodesk.AutoCAD.DatabaseServices.Entity obj, ref List<string> appnames)
        {
            List<string> strArray = new List<string>();
            {
                try
                {
                    string s = "";
                    ResultBuffer rb = obj.XData;

                    if (rb != null)
                    {
                        foreach (TypedValue tv in rb)
                        {
                            if (tv.TypeCode.Equals(1001))
                            {
                                appnames.Add((String)tv.Value);

                            }
                            if (tv.TypeCode.Equals(1000))
                            {
                                s = (String)tv.Value;
                                strArray.Add(s);
                            }
                        }
                        rb.Dispose();
                    }
                    return strArray;
                }
                catch
                {
                    return strArray;
                }
            }

        }

        /// <summary>
        /// Adds one Topic per XData application name found on accepted entities, pairing the k-th
        /// name with the k-th string value of the same entity. A name already seen on an earlier
        /// entity is skipped, so each name appears once with the value from the first entity that
        /// had it. Entities failing IsValidEntilty are ignored, and an error on one entity skips
        /// only that entity.
        /// </summary>
        internal static void SetAcadEntitiesFiltered(ref List<Topic> PropertyList)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                          Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selRes = doc.Editor.SelectAll();
                if (selRes.Status == PromptStatus.OK)
                {
                    int iCtr = 0;
                    HashSet<string> PropsSet = new HashSet<string>();
                    HashSet<string> PropsSet1 = new HashSet<string>();
                    SelectionSet acSSet = selRes.Value;
                    acedSetStatusBarProgressMeter(EllaVioGV.Translate("Getting ") + acSSet.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, acSSet.Count);
                    foreach (Autodesk.AutoCAD.EditorInput.SelectedObject selectedObj in acSSet)
                    {
                        try
                        {
                            if (selectedObj != null)
                            {
                                if (selectedObj.ObjectId.IsErased)
                                {
                                }
                                else if (selectedObj.ObjectId.IsEffectivelyErased)
                                {
                                }
                                else
                                {
                                    acedSetStatusBarProgressMeterPos(iCtr);
                                    ObjectId id = selectedObj.ObjectId;
                                    Entity acEnt = acTrans.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                                    if (IsValidEntilty(id))
                                    {
                                        List<string> names1 = new List<string>();
                                        List<string> outs = DisplayAllXData(acEnt, ref names1);
                                        if (outs.Count > 0)
                                        {
                                            int iCtr1 = 0;
                                            foreach (string anm in names1)
                                            {
                                                // For XData [1001 A, 1000 x, 1001 B, 1000 y], A gets
                                                // x and B gets y. If A was already listed from
                                                // another entity, only B is added.
                                                if (PropsSet.Add(anm) && outs.Count > iCtr1)
                                                {
                                                    Topic top = new Topic();
                                                    top.IsChecked = true;
                                                    top.Name = anm;
                                                    top.Value = outs[iCtr1];
                                                    top.ID = id;
                                                    PropertyList.Add(top);
                                                }

                                                iCtr1++;
                                            }

                                        }

                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    acedRestoreStatusBar();
                }
            }
        }
        /// <summary>
        /// Adds an EntityData, named and categorised by DXF class name, for each non-erased entity
        /// in allids. A failure on one id skips only that id. The result is true unless setting up
        /// the scan throws.
        /// </summary>
        internal static bool SetAcadEntities(ObjectIdCollection allids, ref List<EntityData> _AllEntities)
        {
            try
            {
                HashSet<string> PropsSet = new HashSet<string>();
                acedSetStatusBarProgressMeter(EllaVioGV.Translate("Getting ") + allids.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, allids.Count);
                int iCtr = 0;
                Autodesk.AutoCAD.ApplicationServices.Document doc =
                         Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId eolrid in allids)
                    {
                        try
                        {
                            if (eolrid.IsErased) { continue; }
                            if (eolrid.IsEffectivelyErased) { continue; }
                            acedSetStatusBarProgressMeterPos(iCtr);
                            iCtr++;
                            Entity acEnt = acTrans.GetObject(eolrid, OpenMode.ForRead, false, true) as Entity;
                            EntityData data1 = new EntityData();
                            if (acEnt != null)
                            {
                                PropsSet.Add(eolrid.ObjectClass.DxfName);
                                data1.Name = eolrid.ObjectClass.DxfName;
                                data1.Category = eolrid.ObjectClass.DxfName;
                                data1.EID = eolrid;
                                _AllEntities.Add(data1);
                            }

                        }
                        catch
                        {
                        }
                    }
                }
                acedRestoreStatusBar();
                return true;
            }
            catch
            {
                acedRestoreStatusBar();
            }
            return false;
        }

        /// <summary>
        /// Appends every accepted entity in the active drawing to allids and, at the same index,
        /// its resolved RGB channels to reds, greens and blues. A failure on one entity skips it.
        /// </summary>
        internal static void SetAllEntities(ref ObjectIdCollection allids,
           ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                                 Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selRes = doc.Editor.SelectAll();

                if (selRes.Status == PromptStatus.OK)
                {

                    foreach (Autodesk.AutoCAD.EditorInput.SelectedObject selectedObj in selRes.Value)
                    {
                        try
                        {
                            if (selectedObj != null)
                            {
                                if (selectedObj.ObjectId.IsErased) { continue; }
                                if (selectedObj.ObjectId.IsEffectivelyErased) { continue; }
                                if (!IsValidEntilty(selectedObj.ObjectId)) { continue; }
                                Entity acEnt = acTrans.GetObject(selectedObj.ObjectId, OpenMode.ForRead) as Entity;
                                // The colour is read before the id is added, so an entity whose
                                // colour cannot be read is left out of allids as well.
                                AddColor(acTrans, acEnt, ref reds, ref blues, ref greens);
                                allids.Add(selectedObj.ObjectId);

                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces ec with the colour of the given layer. On failure ec is unchanged and false is
        /// returned.
        /// </summary>
        internal static bool GetLayerColor(Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, ref Autodesk.AutoCAD.Colors.Color ec, Autodesk.AutoCAD.DatabaseServices.ObjectId layerId)
        {
            try
            {
                LayerTableRecord ltr = (LayerTableRecord)acTrans.GetObject(layerId, OpenMode.ForRead,
                                                             false, true);

                ec = ltr.Color;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Appends the entity's RGB channels to the three lists, resolving ByLayer through the
        /// layer's colour.
        /// </summary>
        internal static void AddColor(Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, Autodesk.AutoCAD.DatabaseServices.Entity acEnt, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            Autodesk.AutoCAD.Colors.Color ec = acEnt.Color;
            if (ec.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
            {
                bool bok = GetLayerColor(acTrans, ref ec, acEnt.LayerId);
            }
            blues.Add((int)ec.ColorValue.B);
            reds.Add((int)ec.ColorValue.R);
            greens.Add((int)ec.ColorValue.G);


        }
        internal static void SaveLayerStates()
        {
        }
        /// <summary>
        /// Imports CurrentLayerState.las from the local application data folder. If a state named
        /// CurrentLayerState then exists, only the locked setting of each layer is restored from
        /// it. Import errors, such as a missing file, are ignored, and the restore still runs when
        /// the state was already present.
        /// </summary>
        internal static void RestoreLayerState()
        {
            Autodesk.AutoCAD.DatabaseServices.LayerStateManager _LayerStateManager =
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.LayerStateManager;
            string sname = "CurrentLayerState";
            try
            {
                string sfilesaved = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData) + "\\" + "CurrentLayerState" + ".las";
                _LayerStateManager.ImportLayerState(sfilesaved);
            }
            catch (Exception)
            {
            }
            if (_LayerStateManager.HasLayerState(sname))
            {
                _LayerStateManager.RestoreLayerState(sname, ObjectId.Null, 0, Autodesk.AutoCAD.DatabaseServices.LayerStateMasks.Locked);
            }
        }

        /// <summary>
        /// Deserializes CustomizedPropsFile XML from s1 into savedprops. Any error leaves
        /// savedprops unchanged.
        /// </summary>
        static internal void SetSTDProps(string s1, ref CustomizedPropsFile savedprops)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CustomizedPropsFile));
                StreamReader reader = new StreamReader(s1);
                if (reader != null)
                {
                    savedprops = (CustomizedPropsFile)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Loads saved standard properties only when the file exists; otherwise savedprops stays as
        /// passed.
        /// </summary>
        internal static void SetSavedStandardProperties(string sfile, ref CustomizedPropsFile savedprops)
        {
            if (File.Exists(sfile))
            {
                SetSTDProps(sfile, ref savedprops);
            }
        }
        /// <summary>
        /// Looks up the display label for key in the default table from SetDefaultProps. Unknown
        /// keys come back unchanged, and the table is rebuilt on every call.
        /// </summary>
        static private string GetDisplayName(string key)
        {
            List<string> PropsColDef = new List<string>();
            SetDefaultProps(ref PropsColDef);
            foreach (string str1 in PropsColDef)
            {
                string[] scols = str1.Split('=');
                if (scols.Length == 2)
                {
                    if (scols[0].Equals(key))
                    {
                        return scols[1];
                    }
                }


            }
            return key;
        }
        /// <summary>
        /// Appends the default key=label pairs. Each key is an internal property name and each
        /// label is the text shown for it; GetDisplayName returns the first exact key match.
        /// </summary>
        static private void SetDefaultProps(ref List<string> PropsCol)
        {
            PropsCol.Add("AcquisitionProperties=Acquisition Properties");
            PropsCol.Add("ActuatorHeight=Actuator Height");
            PropsCol.Add("ActuatorType=Actuator Type");
            PropsCol.Add("ActuatorWidth=Actuator Width");
            PropsCol.Add("Area=Area");
            PropsCol.Add("AreaWeight=Area Weight");
            PropsCol.Add("AreaWeightUnit=Area Weight Unit");
            PropsCol.Add("BOP=BOP");
            PropsCol.Add("BoltCompatibleStd=Bolt Compatible Std");
            PropsCol.Add("BoltSize=Bolt Size");
            PropsCol.Add("NumberInSet=Number In Set");
            PropsCol.Add("BOS=BOS");
            PropsCol.Add("BranchAngle1=Branch Angle1");
            PropsCol.Add("BranchAngle2=Branch Angle2");
            PropsCol.Add("WeldNumber=Weld Number");
            PropsCol.Add("FlangeOffset=Flange Offset");

            PropsCol.Add("Cage=Cage");
            PropsCol.Add("Code=Code");
            PropsCol.Add("COG X=Center of Gravity X");
            PropsCol.Add("COG Y=Center of Gravity Y");
            PropsCol.Add("COG Z=Center of Gravity Z");
            PropsCol.Add("ColumnID=Column ID");
            PropsCol.Add("Comment=Comment");
            PropsCol.Add("CompatibleStandard=Compatible Standard");
            PropsCol.Add("ComponentDesignation=Component Designation");
            PropsCol.Add("ConnectionPortCount=Connection Port Count");
            PropsCol.Add("ContentIsoSymbolDefinition=Content Iso Symbol Definition");
            PropsCol.Add("ControlValve=Control Valve");
            PropsCol.Add("COS X=COS X");
            PropsCol.Add("COS Y=COS Y");
            PropsCol.Add("COS Z=COS Z");
            PropsCol.Add("CurveRadius=Curve Radius");
            PropsCol.Add("CutbackAngle=Cutback Angle");
            PropsCol.Add("CutLength=Cut Length");
            PropsCol.Add("DesignPressureFactor=Design Pressure Factor");
            PropsCol.Add("DesignStd=Design Std");
            PropsCol.Add("Eccentricity=Eccentricity");
            PropsCol.Add("End X=End X");
            PropsCol.Add("End Y=End Y");
            PropsCol.Add("End Z=End Z");
            PropsCol.Add("EndConnections=End Connections");
            PropsCol.Add("EndType=End Type");
            PropsCol.Add("EngagementLength=Engagement Length");
            PropsCol.Add("Facing=Facing");
            PropsCol.Add("Failure=Failure");
            PropsCol.Add("Fixed=Fixed");
            PropsCol.Add("FlangeStd=Flange Std");
            PropsCol.Add("FlangeThickness=Flange Thickness");
            PropsCol.Add("FlowDependent=Flow Dependent");
            PropsCol.Add("From Height=From Height");
            PropsCol.Add("GasketStd=Gasket Std");
            PropsCol.Add("Height=Height");
            PropsCol.Add("InsulationSpec=Insulation Spec");
            PropsCol.Add("InsulationThickness=Insulation Thickness");
            PropsCol.Add("InsulationType=Insulation Type");
            PropsCol.Add("ItemCode=Item Code");
            PropsCol.Add("JointType=Joint Type");
            PropsCol.Add("Justification=Justification");
            PropsCol.Add("Length=Length");
            PropsCol.Add("LengthUnit=Length Unit");
            PropsCol.Add("LinearWeight=Linear Weight");
            PropsCol.Add("LinearWeightUnit=Linear Weight Unit");
            PropsCol.Add("LineNumberTag=Line Number Tag");
            PropsCol.Add("LoopNumber=Loop Number");
            PropsCol.Add("Manufacturer=Manufacturer");
            PropsCol.Add("MatchingPipeOd=Matching Pipe Od");
            PropsCol.Add("Material=Material");
            PropsCol.Add("MaterialCode=Material Code");
            PropsCol.Add("MaterialStandard=Material Standard");
            PropsCol.Add("MaxLength=Max Length");
            PropsCol.Add("MinCutLength=Min Cut Length");
            PropsCol.Add("MinLength=Min Length");
            PropsCol.Add("NominalDiameter=Nominal Diameter");
            PropsCol.Add("NominalUnit=Nominal Unit");
            PropsCol.Add("Normally=Normally");
            PropsCol.Add("Number=Number");
            PropsCol.Add("Offset=Offset");
            PropsCol.Add("OperatorType=Operator Type");
            PropsCol.Add("Other=Other");
            PropsCol.Add("PartCategory=Part Category");
            PropsCol.Add("PartFamilyId=Part Family Id");
            PropsCol.Add("PartFamilyLongDesc=Long Description (Family)");
            PropsCol.Add("PartSizeLongDesc=Long Description (Size)");
            PropsCol.Add("PartSubType=Part Sub Type");
            PropsCol.Add("PathAngle=Path Angle");
            PropsCol.Add("PnPClassName=PnPClassName");
            PropsCol.Add("PnPGuid=PnPGuid");
            PropsCol.Add("PnPID=PnPID");
            PropsCol.Add("PnPRevision=PnPRevision");
            PropsCol.Add("PnPStatus=PnPStatus");
            PropsCol.Add("PnPTimestamp=PnPTimestamp");
            PropsCol.Add("PortName=Port Name");
            PropsCol.Add("Position X=X Coordinate (Port 1)");
            PropsCol.Add("Position Y=Y Coordinate (Port 1)");
            PropsCol.Add("Position Z=COP Elevation (Port 1)");
            PropsCol.Add("PressureClass=Pressure Class");
            PropsCol.Add("Reference=Reference");
            PropsCol.Add("Required Spec=Required Spec");
            PropsCol.Add("Schedule=Schedule");
            PropsCol.Add("SegmentCount=Segment Count");
            PropsCol.Add("Service=Service");
            PropsCol.Add("Shape Size=Shape Size");
            PropsCol.Add("Shop_Field=Shop/Field");
            PropsCol.Add("ShortDescription=Short Description");
            PropsCol.Add("Size=Size");
            PropsCol.Add("SizeRecordId=Size Record Id");
            PropsCol.Add("Spec=Spec");
            PropsCol.Add("SpecRecordId=Spec Record Id");
            PropsCol.Add("SpoolNumber=Spool Number");
            PropsCol.Add("Start X=Start X");
            PropsCol.Add("Start Y=Start Y");
            PropsCol.Add("Start Z=Start Z");
            PropsCol.Add("Status=Status");
            PropsCol.Add("Step Size=Step Size");
            PropsCol.Add("StepSizeRecordId=Step Size Record Id");
            PropsCol.Add("SupportDetail=Support Detail");
            PropsCol.Add("SupportType=Support Type");
            PropsCol.Add("Tag=Tag");
            PropsCol.Add("TieInNumber=Tie InNumber");
            PropsCol.Add("To Height=To Height");
            PropsCol.Add("TOP=Top of Pipe");
            PropsCol.Add("TOS=Bottom of Pipe");
            PropsCol.Add("TracingSpec=Tracing Spec");
            PropsCol.Add("TracingType=Tracing Type");
            PropsCol.Add("Type=Type");
            PropsCol.Add("Unit=Unit");
            PropsCol.Add("UseFixedLength=Use Fixed Length");
            PropsCol.Add("ValveAlignment=Valve Alignment");
            PropsCol.Add("ValveBodyType=Valve Body Type");
            PropsCol.Add("ValveCode=Valve Code");
            PropsCol.Add("ValveDetail=Valve Detail");
            PropsCol.Add("WallThickness=Wall Thickness ");
            PropsCol.Add("Weight=Weight");
            PropsCol.Add("WeightUnit=Weight Unit");
        }

    }



}
