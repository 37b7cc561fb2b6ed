/*
 * Gathers the entities of the active drawing, and of the external references it holds, into lists
 * of parts for export, and gives each part its color, its Plant data-link properties and its XData
 * groups. SelectAll and SelectAllAcad clear the shared EllaVioGV._databaseIds and refill it
 * through SetSelectionData or SetSelectionDataAcad. Those in turn call AddColors and SetPlantProp,
 * which falls back to SetAcadProp when an entity has no links. ProcessExport runs the collect and
 * write dialogs, and either appends the result to EllaVioGV.combinedbreps or writes it to a file.
 * Settings are read from and written to the current user's registry, and MultBy and GetUnitsUsed
 * depend on the unit multiplier that SetUnits loads there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using EllaVio.Models;
using Microsoft.Win32;
using EllaVio.Views;
using Color = Autodesk.AutoCAD.Colors.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Windows.Media;
using System.CodeDom;


namespace EllaVio.HelperClasses
{
    internal static partial class GeneralUtils
    {
        /// <summary>
        /// Binds a native function exported from accore.dll by its exact entry-point name, using
        /// the cdecl convention. It opens the status-bar progress meter with a label and a range
        /// from minPos to maxPos. SetAcadEntities opens the meter with the range 0 to the number of
        /// ids it was given.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "?acedSetStatusBarProgressMeter@@YAHPEB_WHH@Z")]
        public static extern int acedSetStatusBarProgressMeter(
            string label,
            int minPos,
            int maxPos
        );

        /// <summary>
        /// Moves the open progress meter to pos, which should lie inside the range passed to
        /// acedSetStatusBarProgressMeter.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "?acedSetStatusBarProgressMeterPos@@YAHH@Z")]
        public static extern int acedSetStatusBarProgressMeterPos(
            int pos
        );

        /// <summary>
        /// Puts the status bar back after a progress run. SetAcadEntities calls it on both its
        /// success path and its exception path, so the meter is taken down either way.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "?acedRestoreStatusBar@@YAXXZ")]
        public static extern int acedRestoreStatusBar();


        /// <summary>
        /// Copies the insulation and color settings from the registry's "Settings" section into
        /// EllaVioGV. A global changes only when its key exists and holds non-empty text, so a
        /// missing key keeps the value the global already had. Any exception is swallowed, which
        /// leaves the later settings unread.
        /// </summary>
        internal static void SetInsulationOptions()
        {
            try
            {
                var csValue = "";
                // Only the exact, case-sensitive text "YES" turns the flag on; "yes" or any other
                // stored text turns it off.
                if (ReadFromRegistry("Settings", "AddInsulation", ref csValue))
                    if (csValue.Equals("YES"))
                        EllaVioGV.AddInsulation = true;
                    else
                        EllaVioGV.AddInsulation = false;

                // csValue is not reset before this read, but ReadFromRegistry assigns it before it
                // reports success, so the AddInsulation text cannot leak into this check.
                if (ReadFromRegistry("Settings", "UsePipeColor", ref csValue))
                    if (csValue.Equals("YES"))
                        EllaVioGV.UsePipeColor = true;
                    else
                        EllaVioGV.UsePipeColor = false;

                csValue = "";
                if (ReadFromRegistry("Settings", "TransparencyValue", ref csValue))
                {
                    try
                    {
                        double transpval;
                        // Parsing uses the current culture, so "0.5" and "0,5" are read
                        // differently depending on the machine. When parsing fails, transpval is
                        // 0, and that 0 is stored.
                        var ret=Double.TryParse(csValue, out transpval);
                        EllaVioGV.InsulationTranceperancy = transpval;
                    }
                    catch
                    {
                    }
                }

                csValue = "";
                // The R, G and B components are read separately. Text that does not parse yields 0
                // for that component, and no 0 to 255 range is enforced here.
                if (ReadFromRegistry("Settings", "R", ref csValue))
                {
                    int r;
                    int.TryParse(csValue, out r);
                    EllaVioGV.R = r;
                }

                csValue = "";
                if (ReadFromRegistry("Settings", "G", ref csValue))
                {
                    int g;
                    int.TryParse(csValue, out g);
                    EllaVioGV.G = g;
                }

                csValue = "";
                if (ReadFromRegistry("Settings", "B", ref csValue))
                {
                    int b;
                    int.TryParse(csValue, out b);
                    EllaVioGV.B = b;
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads a CustomizedPropsFile from XML into the ref argument. It returns true only when
        /// the file exists, deserializes, and holds at least one entry in _CustomizedProps.
        /// </summary>
        internal static bool SetGroups(string FileName, bool shoemessage, ref CustomizedPropsFile _CustomizedPropsFile)
        {
            // A missing file returns false at once and leaves _CustomizedPropsFile as the caller
            // passed it.
            if (!File.Exists(FileName)) return false;
            try
            {
                var deserializer = new XmlSerializer(typeof(CustomizedPropsFile));
                var textReader = new StreamReader(FileName);
                if (textReader != null)
                {
                    _CustomizedPropsFile =
                        (CustomizedPropsFile)deserializer.Deserialize((TextReader)textReader);
                    textReader.Close();
                }

                // If deserialization yields a null object or a null list, this line throws, and
                // the catch turns that into false.
                return _CustomizedPropsFile._CustomizedProps.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tests whether a new file can be created in the folder of sfile without ever creating the
        /// folder. It returns false for a path with no folder part, such as a bare "out.ifc", for a
        /// folder that does not exist, and for access, I/O or security errors; only those errors
        /// are shown to the user.
        /// </summary>
        internal static bool IsFolderValidForSaving(string sfile)
        {
            // For a bare file name this returns an empty string, and for a root path it returns
            // null; the whitespace check turns away both.
            string directory = Path.GetDirectoryName(sfile);
            if (string.IsNullOrWhiteSpace(directory))
                return false;

            try
            {
                if (!Directory.Exists(directory))
                    return false;   // Do NOT create the folder

                // Creates a probe file with a random name, so no existing file is touched.
                // DeleteOnClose removes it when the using block disposes the stream, so a
                // successful check leaves nothing behind.
                using (var fs = File.Create(
                    Path.Combine(directory, Path.GetRandomFileName()),
                    1, FileOptions.DeleteOnClose))
                { }

                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException
                                      || ex is IOException
                                      || ex is System.Security.SecurityException)
            {
                // Only unauthorized-access, I/O and security exceptions are caught here; any other
                // exception type goes up to the caller.
                DisplayMessage("Cannot save to select folder: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same result as IsFolderValidForSaving, under a second name.
        /// </summary>
        internal static bool isValidFolder(string sfile)
        {
            return IsFolderValidForSaving(sfile);
        }

        /// <summary>
        /// Builds the completion text shown after a write. A count of "12" gives "12 Entities have
        /// been added to IFC file", a newline, then the multiplier text.
        /// </summary>
        internal static string GetUnitsUsed(string snum)
        {
            return snum + " Entities have been added to IFC file \n" +
                                "Units multiplication factor " +
                                EllaVioCurrentGlobalVars.UnitMultiplier();
        }

        /// <summary>
        /// Appends entity type names to TypesCol and never clears it. For Plant it appends a fixed
        /// list of 38 names without looking at the drawing. Otherwise it appends the DXF class name
        /// of each non-erased entity in the drawing, once per name, in selection order.
        /// </summary>
        internal static void SetAllTypes(ref List<string> TypesCol)
        {
            if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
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
                return;
            }

            try
            {
                // An unfiltered SelectAll over the active document. A status other than OK, as in
                // an empty drawing, adds nothing.
                var acSsPrompt = Application.DocumentManager.MdiActiveDocument.Editor.SelectAll();
                var list1 = new HashSet<string>();
                if (acSsPrompt.Status == PromptStatus.OK)
                    foreach (SelectedObject acSSObj in acSsPrompt.Value)
                        if (acSSObj != null)
                        {
                            if (acSSObj.ObjectId.IsErased) continue;
                            if (acSSObj.ObjectId.IsEffectivelyErased) continue;
                            // HashSet.Add returns false for a name already seen in this call,
                            // which removes duplicates within the call. It does not check names
                            // that TypesCol held before the call.
                            if (list1.Add(acSSObj.ObjectId.ObjectClass.DxfName))
                                TypesCol.Add(acSSObj.ObjectId.ObjectClass.DxfName);
                        }
            }
            catch
            {
                // An exception ends the scan, and the names added before it stay in TypesCol.
                return;
            }

        }

        /// <summary>
        /// Rebuilds PropertyList with one Topic for each entity that carries XData. The Topic's
        /// Name is the last app name (group 1001) met in that XData, and XdataList holds every 1000
        /// string. Topics from different entities are not merged, so the same name can appear many
        /// times.
        /// </summary>
        internal static void ListAcadProps(ref List<Topic> PropertyList)
        {
            try
            {
                // The list is cleared before the scan. If an exception escapes to the outer catch,
                // the list keeps whatever was added, unsorted.
                PropertyList.Clear();
                var list1 = new HashSet<string>();
                var doc = Application.DocumentManager.MdiActiveDocument;
                var mdoc = Application.DocumentManager.MdiActiveDocument;
                var _Database = mdoc.Database;
                var dbCol = new List<string>();
                var fromDwg = new DBObjectCollection();
                // The transaction is only used for reading and is disposed without a commit.
                using (var myt = _Database.TransactionManager.StartTransaction())
                {
                    var acSsPrompt = doc.Editor.SelectAll();
                    if (acSsPrompt.Status == PromptStatus.OK)
                    {
                        var dbs = new DatabaseIds();
                        dbs.db = _Database;
                        foreach (SelectedObject acSSObj in acSsPrompt.Value)
                        {
                            if (acSSObj != null)
                            {
                                if (acSSObj.ObjectId.IsErased) continue;
                                if (acSSObj.ObjectId.IsEffectivelyErased) continue;
                                // openErased is false and forceOpenOnLockedLayer is true, so
                                // entities on locked layers are read as well. A non-entity object
                                // gives null here, and the next null access lands in the inner
                                // catch, which skips it.
                                var acEnt = myt.GetObject(acSSObj.ObjectId,
                                    OpenMode.ForRead, false, true) as Entity;
                                var appNames = new List<string>();
                              
                                try
                                {
                                    var szText = "";
                                    
                                    // XData returns a ResultBuffer that is disposed after the
                                    // loop, or null when the entity has no XData, in which case no
                                    // Topic is added.
                                    var rbs = acEnt.XData;
                                    if (rbs != null)
                                    {
                                        var i = 0;
                                        var topic = new Topic();
                                        foreach (var rb in rbs)
                                        {
                                            // In the DXF XData codes, 1001 carries the registered
                                            // application name and 1000 carries a string. With two
                                            // applications' XData on one entity, Name ends up as
                                            // the second app while XdataList mixes both apps'
                                            // strings.
                                            if (rb.TypeCode.Equals(1001))
                                            {
                                                dbCol.Add((string)rb.Value);
                                                topic.Name = (string)rb.Value;

                                            }

                                            if (rb.TypeCode.Equals(1000))
                                                try
                                                {
                                                    szText = (string)rb.Value;
                                                    appNames.Add(szText);
                                                    topic.XdataList.Add(szText);
                                                }
                                                catch
                                                {
                                                    // ignored
                                                }

                                            i++;
                                        }

                                        // The Topic is added even when no 1000 string was found,
                                        // leaving it with an empty XdataList.
                                        PropertyList.Add(topic);
                                        rbs.Dispose();
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }

                // OrderBy builds a new list, and assigning it through ref makes the caller's
                // variable point to that sorted list.
                PropertyList = PropertyList.OrderBy(n => n.Name).ToList();
            }
            catch (Exception ex)
            {
                // Because the text contains "Error IFCout", DisplayMessage also sends it to the
                // error reporter.
                DisplayMessage("Error IFCout : 192" + ex.Message);
            }
        }
        /// <summary>
        /// Runs in three steps: optionally set a move-to-origin matrix, collect geometry in a first
        /// dialog, then either combine the results or write them to FilePath in a second dialog.
        /// When bCombine is set, breps are only appended to EllaVioGV.combinedbreps and no file is
        /// written in this call.
        /// </summary>
        internal static void ProcessExport(string FilePath, ReleaseVersion _ReleaseVersion, 
            bool bManual, List<string> entityfilter, bool bShowMessage, bool bCombine,bool isquazi)
        {
            // Starts as an empty list. If the collection dialog throws, it stays empty and the "No
            // entities" branch is taken.
            var _brepLst = new List<BrepSimpleClone>();
            try
            {
                // The origin step has its own try, so a failed point prompt does not stop the
                // export.
                if (EllaVioGV.bMoveToOrigin)
                {
                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    PromptPointOptions pPtOpts = new PromptPointOptions("\nSpecify a reference point on an entity:");
                    PromptPointResult pPtRes = ed.GetPoint(pPtOpts);

                    if (pPtRes.Status == PromptStatus.OK)
                    {
                        Point3d pt = pPtRes.Value;
                        // The picked point is scaled by MultBy, so the displacement is in export
                        // units. With a multiplier of 0.001, a pick at (1000, 2000, 0) gives a
                        // matrix that moves everything by (-1, -2, 0). If the prompt is cancelled,
                        // EllaVioGV.Mat is left as it was.
                        Point3d wp = new Point3d(MultBy(pt.X), MultBy(pt.Y), MultBy(pt.Z));
                        EllaVioGV.Mat = Matrix3d.Displacement(Point3d.Origin - wp);
                    }
                }
            }
            catch
            {

            }
            // This StartupSplash constructor, with the manual flag, entity filter, release and
            // quasi flag, is the collection dialog. Its breps are read only after the modal dialog
            // closes, and exceptions are discarded.
            try
            {
                var _js = new StartupSplash(bManual, entityfilter, _ReleaseVersion, isquazi);
                _js.ShowDialog();
                _brepLst = _js.GetBrep();
            }
            catch (Exception ex)
            {
            }

            // A null list from GetBrep skips every branch below, so no file is written and no
            // message is shown.
            if (_brepLst != null)
            {
                if (_brepLst != null && _brepLst.Count > 0)
                {
                    // Combine mode only appends to the global list. Nothing here clears
                    // combinedbreps, so repeated combined calls keep adding to it.
                    if (bCombine)
                    {
                        foreach (var item in _brepLst)
                        {
                            EllaVioGV.combinedbreps.Add(item);
                        }
                    }
                    else
                    {
                        try
                        {
                            // A blank or whitespace path silently skips the write. A null path
                            // throws at Trim, and the surrounding catch also ends the call without
                            // a message.
                            if (FilePath.Trim().Length > 0)
                            {
                                // This overload, with the release, breps, path and quasi flag, is
                                // the writer dialog. OK and csMessage are read from it after it
                                // closes.
                                var jw = new StartupSplash(_ReleaseVersion, _brepLst, FilePath, isquazi);
                                jw.ShowDialog();
                                // The failure text is shown only when the writer reported not OK,
                                // gave a message, and the caller asked for messages.
                                if (jw.csMessage.Length > 0 && !jw.OK && bShowMessage)
                                    DisplayMessage(jw.csMessage);
                                try
                                {
                                    // The success message reports the number of breps collected,
                                    // not a count returned by the writer. With 25 breps it reads
                                    // "25 Entities have been added to IFC file", the units factor,
                                    // and then FilePath.
                                    if (jw.OK && bShowMessage)
                                        DisplayMessage(GetUnitsUsed(_brepLst.Count.ToString())
                                                       + " \n" + FilePath);
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    try
                    {
                        // This message is reached only when the collection produced an empty list.
                        if (bShowMessage)
                            DisplayMessage("No entities have been exported.");
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Gets the DataLinksManager of the current Plant project's "Piping" part. It returns false
        /// when there is no current project, no such part, or no manager. On an exception dlm keeps
        /// the value the caller passed.
        /// </summary>
        internal static bool SetDataLink(ref DataLinksManager dlm)
        {
            try
            {
                var currentProject = PlantApplication.CurrentProject;
                var activeProject = currentProject.ProjectParts["Piping"];
                dlm = activeProject.DataLinksManager;
                return dlm != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Counts the parts flagged IsOnLockedLayer across every DatabaseIds from the last
        /// selection. Only SetSelectionData sets that flag, so a selection built by SelectAllAcad
        /// or by AddFromXref adds nothing to the count.
        /// </summary>
        internal static int CheckLockedLayers()
        {
            var nlockedCount = 0;
            foreach(var dbs in EllaVioGV._databaseIds)
            {
                foreach(var part in dbs._Plants)
                {
                    if(part.IsOnLockedLayer) nlockedCount++;
                }
            }
            return nlockedCount;
        }

        /// <summary>
        /// Needs a Plant data-links manager and returns false without one. The global _databaseIds
        /// is cleared only after that check passes. Points are skipped, invisible entities only with
        /// bVisible. The
        /// drawing's DatabaseIds is added only when it holds parts; SetSelectionData adds one of
        /// its own for each external reference that holds parts.
        /// </summary>
        internal static bool SelectAll(bool bVisible)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var _Database = doc.Database;
                DataLinksManager dlm = null;
                // The return value is ignored; the dlm null check on the next line covers both a
                // false return and a null manager.
                SetDataLink(ref dlm);
                if (dlm == null) return false;
                EllaVioGV._databaseIds.Clear();
                var dbCol = new DBObjectCollection();
                using (var tr = _Database.TransactionManager.StartTransaction())
                {
                    // Every object in the drawing is selected. The transaction is only used for
                    // reading and is never committed.
                    var acSsPrompt = doc.Editor.SelectAll();
                    if (acSsPrompt.Status == PromptStatus.OK)
                    {
                        var dbs = new DatabaseIds();
                        dbs.db = _Database;
                        foreach (SelectedObject acSSObj in acSsPrompt.Value)
                        {
                            if (acSSObj != null)
                            {
                                if (acSSObj.ObjectId.IsErased) continue;
                                if (acSSObj.ObjectId.IsEffectivelyErased) continue;
                                var acEnt = tr.GetObject(acSSObj.ObjectId,
                                    OpenMode.ForRead, false, true) as Entity;
                              
                                if (bVisible && !acEnt.Visible) continue;
                                if (acEnt is DBPoint) continue;
                                // Host parts go into dbs, while each external reference is added
                                // to EllaVioGV._databaseIds during this loop. Reference entries
                                // therefore come first in the list, in the order they are met, and
                                // the host entry last.
                                SetSelectionData(ref dbs, tr, dlm, acSSObj.ObjectId, false);
                            }
                        }

                        // A drawing that holds only external references gives a list made only of
                        // the reference entries.
                        if (dbs._Plants.Count > 0)
                            EllaVioGV._databaseIds.Add(dbs);
                    }
                }

                return EllaVioGV._databaseIds.Count > 0;
            }
            catch (Exception ex)
            {
                DisplayMessage("Error IFCout : 166" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same selection loop as SelectAll but without data links. Every surviving entity becomes
        /// one part through SetAcadProp, and block references and external references are not
        /// expanded. The host DatabaseIds is added even when it is empty, so any successful
        /// SelectAll makes this return true.
        /// </summary>
        internal static bool SelectAllAcad(bool bVisible)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var _Database = doc.Database;
                // Cleared before selecting, so a failed selection leaves the list empty and the
                // method returns false.
                EllaVioGV._databaseIds.Clear();
                var dbCol = new DBObjectCollection();
                using (var tr = _Database.TransactionManager.StartTransaction())
                {
                    var acSsPrompt = doc.Editor.SelectAll();
                    if (acSsPrompt.Status == PromptStatus.OK)
                    {
                        var dbs = new DatabaseIds();
                        dbs.db = _Database;
                        foreach (SelectedObject acSSObj in acSsPrompt.Value)
                        {
                            if (acSSObj != null)
                            {
                                if (acSSObj.ObjectId.IsErased) continue;
                                if (acSSObj.ObjectId.IsEffectivelyErased) continue;
                                var acEnt = tr.GetObject(acSSObj.ObjectId,
                                    OpenMode.ForRead, false, true) as Entity;

                                // With bVisible, hidden entities are skipped; points are always
                                // skipped.
                                if (bVisible && !acEnt.Visible) continue;
                                if (acEnt is DBPoint) continue;
                                // noxref is passed as false, and each selected id adds exactly one
                                // part to dbs.
                                SetSelectionDataAcad(ref dbs,tr, acSSObj.ObjectId, false);
                            }
                        }

                      
                           // Added without a count check, unlike SelectAll, so a drawing whose
                           // entities were all skipped still yields one empty entry.
                           EllaVioGV._databaseIds.Add(dbs);
                    }
                }

                return EllaVioGV._databaseIds.Count > 0;
            }
            catch (Exception ex)
            {
                DisplayMessage("Error IFCout : 167" + ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Splits an entity's XData into one XDATAList per application name and appends them to
        /// xds. It returns the text of the values with codes 1000, 1003, 1010 to 1013, 1041, 1042,
        /// 1070 and 1071. Example: [1001 A, 1000 "x", 1070 5, 1001 B, 1040 2.5] gives group A
        /// ["x","5"], group B ["2.5"], and returns ["x","5"].
        /// </summary>
        private static List<string> DisplayAllXData1(Entity obj, ref List<XDATAList> xds)
        {
            var appnames = new List<string>();
            
            try
            {
                var szText = "";
                // An entity without XData returns an empty list and adds no groups.
                var rbs = obj.XData;
                if (rbs != null)
                {

                    var xd = new XDATAList();
                    var i = 0;
                    foreach (var rb in rbs)
                    {
                        // The counter i is above zero after any code has been read, including the
                        // first 1001 itself. So each 1001 after the first pushes the previous
                        // group, even if that group has no values.
                        if (rb.TypeCode.Equals(1001))
                        {
                            if (i > 0)
                            {
                                xds.Add(xd);
                                xd = new XDATAList();
                                xd.AppName = (string)rb.Value;
                                i = 0;
                            }
                            else
                                xd.AppName = (string)rb.Value;
                        }

                        // Codes 1005 and 1040 go into the group's values but not into the returned
                        // list, because the check below sends them on to continue.
                        if (rb.TypeCode.Equals(1005) || rb.TypeCode.Equals(1040))
                        {
                            if (rb.Value is string)
                            {
                                szText = (string)rb.Value;
                                xd.PropValues.Add(szText);
                            }
                            else
                            {

                                szText = rb.Value.ToString();
                                xd.PropValues.Add(szText);
                            }

                        }

                        // Any code outside this set only counts and moves on. That covers 1001,
                        // 1005, 1040 and 1002, so 1002 entries are never stored.
                        if (!rb.TypeCode.Equals(1000) && !rb.TypeCode.Equals(1041) && !rb.TypeCode.Equals(1003) && !rb.TypeCode.Equals(1042) && !rb.TypeCode.Equals(1011) && !rb.TypeCode.Equals(1012) && !rb.TypeCode.Equals(1013) && !rb.TypeCode.Equals(1070) && !rb.TypeCode.Equals(1071) && !rb.TypeCode.Equals(1010))
                        {
                            i++;
                            continue;
                        }
                        
                        if (rb.Value is string)
                        {
                            szText = (string)rb.Value;
                            xd.PropValues.Add(szText);
                        }
                        else
                        {

                            szText = rb.Value.ToString();
                            xd.PropValues.Add(szText);
                        }

                        // Non-string values, such as points for 1010 or integers for 1070, are
                        // stored as their ToString text.
                        appnames.Add(szText);
                        i++;
                    }


                    rbs.Dispose();
                    // The last group is kept only when it has values. An app name with nothing
                    // after it at the end of the XData is dropped.
                    if (xd.PropValues.Count > 0) xds.Add(xd);
                }

                // On an exception the partial list is returned, and the groups already pushed stay
                // in xds.
                return appnames;
            }
            catch
            {
                return appnames;
            }
        }

        /// <summary>
        /// Fills a part that has no Plant links from its XData. It adds each XData group whose app
        /// name matches a Property in EllaVioGV.PropertyList, and adds every group when that list
        /// is empty. It then sets PnPClassName to the DXF class name. plnt.ObjectId must already be
        /// set, as every caller in this class does before the call.
        /// </summary>
        internal static void SetAcadProp(ref Plant3DPartData plnt, Entity acEnt)
        {
            try
            {
                var propsCol = new List<XDATAList>();

                // Groups are added only when the entity has at least one value in the returned
                // code set. An entity whose XData holds only 1040 or 1005 values therefore gets no
                // groups.
                if (DisplayAllXData1(acEnt, ref propsCol).Count > 0)
                {
                    var i = 0;
                    foreach (var prop in propsCol)
                    {
                        var bfound = false;
                        // An empty PropertyList means no filter, so every group is accepted.
                        if (EllaVioGV.PropertyList.Count == 0) bfound = true;
                        foreach (var pd in EllaVioGV.PropertyList)
                        {
                            if (pd.Property.Equals(prop.AppName))
                            {
                                bfound = true;
                                break;

                            }
                        }
                        // The comparison is an exact, case-sensitive match of the Property to the
                        // group's AppName.
                        if (bfound)
                        {
                            try
                            {
                                plnt.XDATAListCol.Add(prop);
                            }
                            catch
                            {
                            }
                        }

                        i++;
                    }
                }

                // This runs even when no XData was found, so every part that reaches here gets a
                // class name.
                plnt.PnPClassName = plnt.ObjectId.ObjectClass.DxfName;
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Fills a part from its Plant data links: class name (also ExtendedType, upper case),
        /// Guid, structural flags, all properties (in Standard mode only those in PropertyList,
        /// PnPClassName first), the insulation diameter (MatchingPipeOd + 2 x InsulationThickness),
        /// the insulation transparency from the settings and the XData groups that name a nested
        /// block by a "BlockName=..." value. An entity without links is read as plain AutoCAD by
        /// SetAcadProp.
        /// </summary>
        internal static void SetPlantProp(ref Plant3DPartData plnt, Entity acEnt, DataLinksManager dlm, Transaction acTrans)
        {
            try
            {
                var id = plnt.ObjectId;
                // A null manager or an object without links is read as plain AutoCAD, and the
                // Plant steps below are skipped.
                if (dlm == null || !dlm.HasLinks(id))
                {
                    SetAcadProp(ref plnt, acEnt);
                    return;
                }
                // Sets IsPlant3d or IsStructural from the class name. Its return value is ignored,
                // and a class outside both lists leaves the flags unchanged.
                IsPlantEntilty(id, ref plnt);
                plnt.PnPClassName = dlm.GetObjectClassname(id);
                var names = new StringCollection();
                var vals = new StringCollection();
                // Standard mode asks only for the listed names, with duplicates dropped. A
                // PropertyList of [Size, Spec, Size] queries [PnPClassName, Size, Spec].
                if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Standard)
                {
                    names.Add("PnPClassName");
                    foreach (var pd in EllaVioGV.PropertyList)
                        if (!names.Contains(pd.Property)) names.Add(pd.Property);
                    // vals is paired with names by position when SetProperties runs below, so the
                    // renaming loop changes names only and keeps the order.
                    vals = dlm.GetProperties(id, names, true);
                    // A property renamed in the settings is written under its new name.
                    for (var k = 0; k < names.Count; k++)
                    {
                        var pd = EllaVioGV.PropertyList.FirstOrDefault(p => p.Property == names[k]);
                        // When pd is null the lifted comparison is false, so a name with no
                        // PropertyList entry, PnPClassName included, keeps its original text.
                        if (pd?.ModifiedProperty.Length > 0) names[k] = pd.ModifiedProperty;
                    }
                }
                else
                {
                    // Other modes export every property of the linked row. If GetPipingProperties
                    // fails, props stays empty and the part gets no properties.
                    var props = new List<KeyValuePair<string, string>>();
                    GetPipingProperties(id, dlm, ref props);
                    foreach (var kv in props)
                    {
                        names.Add(kv.Key);
                        vals.Add(kv.Value);
                    }
                }
                // The lists are handed to the part as parallel name and value collections.
                plnt.SetProperties(names, vals);
                plnt.ExtendedType = plnt.PnPClassName.ToUpper();

                // A second, fixed query: index 0 is PnPGuid, 1 is MatchingPipeOd and 2 is
                // InsulationThickness, in the order of the collection.
                var aux = dlm.GetProperties(id, new StringCollection { "PnPGuid", "MatchingPipeOd", "InsulationThickness" }, true);
                plnt.PnPGuid = aux[0] ?? "";
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                // Parsed with the invariant culture and set only for a positive thickness and a
                // readable diameter. An OD of 60.3 with a thickness of 50 gives 160.3; otherwise
                // InsulationDiameter keeps its previous value. The values are not scaled by MultBy
                // here.
                if (double.TryParse(aux[2], System.Globalization.NumberStyles.Any, inv, out var thick) && thick > 0
                    && double.TryParse(aux[1], System.Globalization.NumberStyles.Any, inv, out var od))
                    plnt.InsulationDiameter = od + 2 * thick;
                // The transparency set by SetInsulationOptions is copied onto every linked part,
                // whether or not it has insulation.
                plnt.Transparency = EllaVioGV.InsulationTranceperancy;

                var xds = new List<XDATAList>();
                // Unlike SetAcadProp, these groups are not filtered by PropertyList. Only groups
                // holding a value that starts with "BlockName=" are kept.
                DisplayAllXData1(acEnt, ref xds);
                foreach (var xd in xds)
                {
                    // The prefix test is case-sensitive, and the first matching value wins.
                    // "BlockName=V1" sets BlockName to "V1".
                    var bn = xd.PropValues.FirstOrDefault(v => v.StartsWith("BlockName="));
                    if (bn == null) continue;
                    xd.BlockName = bn.Substring("BlockName=".Length);
                    plnt.XDATAListCol.Add(xd);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns the contents of a block definition met inside an external reference's model space
        /// into parts of dbs. Nested block references are flattened through GetBlockrefEntities,
        /// and every other entity becomes a part with IsBlock true and the outer reference's
        /// BlockTransform. Any failure skips only that entity.
        /// </summary>
        private static void AddFromXref(Transaction acTrans, DataLinksManager dbm,
                BlockReference blRef, ref DatabaseIds dbs,BlockTableRecord acBlkTblRec)
        {
     
                    // Erased entities are skipped, and an id that does not open as an Entity is
                    // passed over.
                    foreach (var acObjId in acBlkTblRec)
                    { 
                        try
                        {
                            if (acObjId.IsEffectivelyErased) continue;
                            var acEnt = acTrans.GetObject(acObjId,
                                OpenMode.ForRead, false, true) as Entity;
                            if (acEnt == null) continue;
                            // The test is an exact class-name match, so a class derived from
                            // BlockReference takes the else branch and becomes a single part.
                            if (acObjId.ObjectClass.Name ==
                                RXObject.GetClass(typeof(BlockReference)).Name)
                            {
                                var blkref = acEnt as BlockReference;  
                                var ss = new List<SelectedEntity>();
                                // Collects the visible leaf entities below the nested reference,
                                // each with IsBlock set and the transform of the reference that
                                // holds it directly.
                                GetBlockrefEntities(blkref, acTrans, ref ss);
                                        foreach (var item in ss)
                                        {
                                            var objid = item.Id;
                                            // Attribute definitions are left out of the nested
                                            // entities.
                                            if (objid.ObjectClass.Name.Equals("AcDbAttributeDefinition")) continue;
                                            var plnt = new Plant3DPartData();
                                            plnt.IsBlock = item.IsBlock;
                                            // Colors are read before ObjectId is set, since
                                            // AddColors needs only the entity and the transaction.
                                            plnt.Mat = item.Mat;
                                            var enityy = acTrans.GetObject(objid,
                                                OpenMode.ForRead, false, true) as Entity;
                                            if (EllaVioGV.m_bShowColor)
                                                AddColors(ref plnt, enityy, acTrans);
                                            plnt.ObjectId = objid;
                                            SetPlantProp(ref plnt, enityy, dbm,acTrans);
                                            dbs._Plants.Add(plnt);
                                }
                            }
                            else
                            {
                        // A direct child of the block definition becomes one part placed by the
                        // block reference's transform.
                        var plnt1 = new Plant3DPartData();
                       
                                plnt1.IsBlock = true;
                                // blRef is used only for this transform; the entities come from
                                // acBlkTblRec.
                                plnt1.Mat = blRef.BlockTransform;
                                if (EllaVioGV.m_bShowColor)
                                    AddColors(ref plnt1, acEnt, acTrans);
                                plnt1.ObjectId = acObjId;
                               SetPlantProp(ref plnt1, acEnt, dbm, acTrans);
                               dbs._Plants.Add(plnt1);
                    }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one entity moves on to the next, and the parts already
                            // added stay in dbs.
                            continue;
                    }

                    }
        }


        /// <summary>
        /// Adds one or more parts to dbs for a single selected id. An external-reference block
        /// expands into its referenced model space, whose parts go into a DatabaseIds of their own in
        /// EllaVioGV._databaseIds, and nested references inside it are flattened through
        /// AddFromXref. Any other block reference, and every non-block entity, becomes one part
        /// with IsBlock false. Returns true when dbs holds any parts, including parts added by
        /// earlier calls.
        /// </summary>
        internal static bool SetSelectionData(ref DatabaseIds dbs,
            Transaction acTrans, DataLinksManager dbm, ObjectId id, bool noxref)
        {
            try
            {
                var enty = acTrans.GetObject(id,
                    OpenMode.ForRead, false, true) as Entity;
                if (enty != null)
                {
                    // lastrec3 is the layer of the selected host entity. The external-reference
                    // branch below also uses it to set IsOnLockedLayer on each model-space part.
                    var lastrec3 = acTrans.GetObject(enty.LayerId,
                        OpenMode.ForRead) as LayerTableRecord;
                    if (id.ObjectClass.Name ==
                        RXObject.GetClass(typeof(BlockReference)).Name)
                    {
                        var acBlkRef = enty as BlockReference;
                        var acBlkTblRec = acTrans.GetObject(acBlkRef.BlockTableRecord,
                            OpenMode.ForRead) as BlockTableRecord;
                        // Starts as the block definition's PathName, then is replaced by the host
                        // file name and finally by the reference's own file name when it resolves.
                        var xrefIsPresent = acBlkTblRec.PathName;
                        if (acBlkTblRec.IsFromExternalReference)
                        {
                            try
                            {
                                // Builds the host drawing's reference graph so the node matching
                                // this block definition can be found and its database reached.
                                var db_hxg = Autodesk.AutoCAD.ApplicationServices.Core.Application
                                    .DocumentManager.MdiActiveDocument.Database.GetHostDwgXrefGraph(true);
                                xrefIsPresent = db_hxg.HostDrawing.Database.Filename;
                                var xrefN = db_hxg.GetXrefNode(acBlkTblRec.ObjectId);
                                // A reference whose database is null adds no parts at all, not
                                // even a part for the reference entity.
                                if (xrefN.Database != null)
                                {
                                    xrefIsPresent = xrefN.Database.Filename;
                                    var db = xrefN.Database;
                                    // The reference's parts go into a DatabaseIds of its own, with
                                    // its database and file name; dbs stays with the host drawing.
                                    var xdbs = new DatabaseIds();
                                    xdbs.db = db;
                                    xdbs.FileName = xrefIsPresent;
                                    // Now loop through entities in model space

                                    using (var tr = db.TransactionManager.StartTransaction())
                                    {
                                        // Reads the reference's block table in its own
                                        // transaction, which is used only for reading and is not
                                        // committed.
                                        var bt =
                                            (BlockTable)tr.GetObject(db.BlockTableId,
                                                OpenMode.ForRead);

                                        var brect = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                            OpenMode.ForRead);

                                        // Walks the reference's whole model space, not the block
                                        // definition. Each selected insert of the same reference
                                        // therefore adds another DatabaseIds entry with the same
                                        // FileName: two inserts give two entries.
                                        foreach (var i in brect)
                                        {
                                            if (!i.IsErased && !i.IsEffectivelyErased)
                                            {
                                                try
                                                {
                                                    var enty1 = tr.GetObject(i,
                                                        OpenMode.ForRead, false, true) as Entity;
                                                    if (i.ObjectClass.Name ==
                                                        RXObject.GetClass(typeof(BlockReference)).Name)
                                                    {
                                                        var blkref = enty1 as BlockReference;
                                                        var acBlkTblRec1 = tr.GetObject(blkref.BlockTableRecord,
                                                            OpenMode.ForRead) as BlockTableRecord;
                                                        // Nested block references inside the reference are
                                                        // flattened by AddFromXref into the same xdbs. Those
                                                        // parts are not given the locked-layer flag.
                                                        AddFromXref(tr,dbm,blkref,ref xdbs,acBlkTblRec1);
                                                    }
                                                    else
                                                    {
                                                    
                                                            var plnt = new Plant3DPartData();
                                                        // The locked flag comes from the host layer of the
                                                        // selected reference, not from the model-space
                                                        // entity's own layer.
                                                        if (lastrec3.IsLocked)
                                                        {
                                                            plnt.IsOnLockedLayer = true;
                                                        }
                                                
                                                            plnt.IsBlock = false;
                                                            if (EllaVioGV.m_bShowColor)
                                                                AddColors(ref plnt, enty1, tr);
                                                            plnt.ObjectId = i;
                                                            // Each model-space entity becomes a part with
                                                            // IsBlock false and no transform, and its data links
                                                            // are read through the current project's manager.
                                                            SetPlantProp(ref plnt, enty1, dbm, acTrans);
                                                            xdbs._Plants.Add(plnt);
                                                        
                                                    }
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    // Only a reference that produced parts gets an entry, and it
                                    // is added straight to the global list, not to dbs.
                                    if (xdbs._Plants.Count > 0)
                                        EllaVioGV._databaseIds.Add(xdbs);
                                }
                            }
                            catch (Exception ex)
                            {
                                // ignored
                            }
                        }
                        else
                        {
                            // A block reference that is not an external reference becomes one part
                            // for the reference itself; its contents are not expanded here.
                            var plnt1 = new Plant3DPartData();
                            if (lastrec3.IsLocked)
                            {
                                plnt1.IsOnLockedLayer = true;
                            }
                            plnt1.IsBlock = false;
                            if (EllaVioGV.m_bShowColor)
                                AddColors(ref plnt1, enty, acTrans);
                            plnt1.ObjectId = id;
                            SetPlantProp(ref plnt1, enty, dbm,acTrans);
                            dbs._Plants.Add(plnt1);
                        }
                    }
                    else
                    {
                        // Every entity that is not a block reference becomes one part, flagged
                        // when its own layer is locked.
                        var plnt1 = new Plant3DPartData();
                        if (lastrec3.IsLocked)
                        {
                            plnt1.IsOnLockedLayer = true;
                        }
                        plnt1.IsBlock = false;
                        if (EllaVioGV.m_bShowColor)
                            AddColors(ref plnt1, enty,acTrans);
                        plnt1.ObjectId = id;
                        SetPlantProp(ref plnt1, enty, dbm,acTrans);
                        dbs._Plants.Add(plnt1);
                    }
                }

                // Counts all parts in dbs, so an earlier call's parts can make this true even when
                // this id added nothing.
                return dbs._Plants.Count > 0;
            }
            catch
            {
                // An exception returns false, and any parts added before it stay where they are.
                return false;
            }
        }

        internal static bool SetSelectionDataAcad(ref DatabaseIds dbs,
            Transaction acTrans,  ObjectId id, bool noxref)
        {
            try
            {
                // No null check follows. A non-entity id still becomes a part, because AddColors
                // and SetAcadProp swallow their own failures.
                var enty = acTrans.GetObject(id,
                    OpenMode.ForRead, false, true) as Entity;
                var plnt2 = new Plant3DPartData();

                if (EllaVioGV.m_bShowColor)
                    AddColors(ref plnt2, enty, acTrans);
                plnt2.ObjectId = id;
                // Always goes through the plain AutoCAD path, with no data links and no
                // external-reference expansion.
                SetAcadProp(ref plnt2, enty);
                dbs._Plants.Add(plnt2);

                // Like SetSelectionData, this counts every part in dbs, including parts from
                // earlier calls.
                return dbs._Plants.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the entity's RGB onto the part and, when EllaVioGV.ExportLayer is set, adds the
        /// layer name as a "LAYER" name/value pair. A failure leaves the part with whatever color
        /// it had.
        /// </summary>
        internal static void AddColors(ref Plant3DPartData plnt,Entity acEnt,Transaction acTrans)
        {
            try
            {
                var ec = acEnt.Color;
                // A ByLayer color is replaced by the layer's color, so an entity on a layer with
                // ACI 1 gets 255, 0, 0. If the layer lookup fails, ec keeps the entity's ByLayer
                // color.
                if (ec.ColorMethod == ColorMethod.ByLayer) GetLayerColor(acTrans, ref ec, acEnt.LayerId);
                plnt.Red = ec.ColorValue.R;
                plnt.Green = ec.ColorValue.G;
                plnt.Blue = ec.ColorValue.B;
                // PropNames and PropValues are parallel lists, so the name and the value are added
                // together.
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
        /// Loads the saved IFC file unit first, since the multiplier depends on it. Returns -1 when
        /// the value is missing or not a whole number. A stored "0.001" also gives -1, because only
        /// Int32 parsing is tried.
        /// </summary>
        private static int GetSavedUnits()
        {
            try
            {
                var sno = "";
                // The stored number is cast to IFCUnits without a range check. Text that is not an
                // integer leaves _IFCUnits unchanged.
                if (ReadFromRegistry("Units", "IFCUnits", ref sno) && Int32.TryParse(sno, out int units))
                    EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)units;
                sno = "";
                // Reads the multiplier, which must be stored as a whole number to be used.
                if (ReadFromRegistry("Settings", "UNITSMULTIPLIER", ref sno))
                {
                    int bval;
                    if (Int32.TryParse(sno,out bval))
                        return bval;
                    else
                        return -1;
                }
                else
                    return -1;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Makes sure a unit multiplier is set before export. It returns true at once once units
        /// are set. With "do not ask" saved as YES, it uses the stored multiplier when that is
        /// positive; otherwise it shows the units dialog and returns its OK.
        /// </summary>
        internal static bool SetUnits()
        {
            try
            {
                // _bUnitsSet is set in this method only on the registry path below.
                if (EllaVioCurrentGlobalVars._bUnitsSet) return true;
                var _UnitsVariability = "";
                if (ReadFromRegistry("Settings", "UNITSDONOTASK", ref _UnitsVariability))
                    if (_UnitsVariability.Equals("YES"))
                    {
                        EllaVioCurrentGlobalVars.DonotaskAgain = true;
                        // A stored value of -1, meaning missing or unreadable, is handed on, and
                        // the positive check that follows then falls through to the dialog even
                        // though "do not ask" is set.
                        EllaVioCurrentGlobalVars.SetUnitMultiplier(GetSavedUnits());
                        if (EllaVioCurrentGlobalVars.UnitMultiplier() > 0)
                        {
                            EllaVioCurrentGlobalVars._bUnitsSet = true;
                            return true;
                        }
                    }
                
                // The dialog is reached when "do not ask" is missing or not YES, or when the saved
                // multiplier is not positive.
                var dlg = new UnitsView();
                dlg.ShowDialog();
                if (dlg.OK)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                DisplayMessage("Error IFCout : 168"+ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Two points count as the same when they are less than 0.1 drawing units apart: (0,0,0)
        /// and (0.05,0.05,0) are 0.0707 apart and match.
        /// </summary>
        private static bool SamePoint(Point3d pt1, Point3d pt2)
        {
            return pt1.DistanceTo(pt2) < 0.1;
        }

        /// <summary>
        /// Scales a drawing value into export units and rounds it to EllaVioGV.RoundVal decimals.
        /// With a multiplier of 0.001 and RoundVal 3, 1234.5678 gives 1.235. Math.Round here uses
        /// to-even rounding at exact midpoints.
        /// </summary>
        public static double MultBy(double val)
        {
            return Math.Round(val * EllaVioCurrentGlobalVars.UnitMultiplier(), EllaVioGV.RoundVal);
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Any, so "1,234.5" gives 1234.5. A
        /// null or non-finite result gives 1.0, while text that does not parse gives 0.
        /// </summary>
        internal static double ConvertToDouble(string Value)
        {
            try
            {
                if (Value == null)
                {
                    return 1.0;
                }

                double result1 = 0;
                // The return value is not checked; on failure TryParse leaves result1 at 0, and 0
                // is returned.
                double.TryParse(Value, System.Globalization.NumberStyles.Any, 
                    System.Globalization.CultureInfo.InvariantCulture, out result1);
                // "NaN" and infinity values do parse under NumberStyles.Any, so this check maps
                // them to 1.0.
                if (double.IsNaN(result1) || Double.IsInfinity(result1)) return 1.0;
                return result1;
            }
            catch
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Calls ZoomExtents on the application's COM object by late binding through reflection.
        /// Any failure is ignored.
        /// </summary>
        internal static void RefreshDB()
        {
            try
            {
                var acadObj = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                acadObj.GetType().InvokeMember("ZoomExtents",
                    BindingFlags.InvokeMethod, null, acadObj, null);
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Sets Visible to bval on every non-erased entity in the drawing and commits once. There
        /// is no try here, so an exception goes up and the disposed, uncommitted transaction keeps
        /// none of the changes.
        /// </summary>
        internal static void ShowAll(bool bval)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                // An empty drawing gives a failed selection status, and the commit then changes
                // nothing.
                var acSsPrompt = doc.Editor.SelectAll();
                if (acSsPrompt.Status == PromptStatus.OK)
                    foreach (SelectedObject acSsObj in acSsPrompt.Value)
                        if (acSsObj != null)
                        {
                            if (acSsObj.ObjectId.IsErased) continue;
                            if (acSsObj.ObjectId.IsEffectivelyErased) continue;
                            var acEnt = tr.GetObject(acSsObj.ObjectId,
                                OpenMode.ForWrite, false, true) as Entity;
                            // forceOpenOnLockedLayer was true in the GetObject call, so entities
                            // on locked layers are changed as well.
                            if (acEnt != null) acEnt.Visible = bval;
                        }

                tr.Commit();
            }
        }

        /// <summary>
        /// Sets Visible to bval on the given ids in one transaction. The erased check runs after
        /// each object is opened, and all changes are kept only if the loop finishes and the commit
        /// runs.
        /// </summary>
        internal static void ShowElements(ObjectIdCollection allids, bool bval)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId oid in allids)
                {
                    var acEnt = tr.GetObject(oid, OpenMode.ForWrite, false, true) as Entity;
                    if (acEnt != null && !oid.IsErased && !oid.IsEffectivelyErased)
                        acEnt.Visible = bval;
                }

                tr.Commit();
            }
        }
        
        /// <summary>
        /// Sorts a part by its Plant class name. The four pipe and equipment classes set IsPlant3d,
        /// and the eight support and structure classes set IsStructural and record the class name
        /// in StructuralName. Any other class returns false and leaves both flags unchanged.
        /// </summary>
        internal static bool IsPlantEntilty(ObjectId id, ref Plant3DPartData plnt)
        {
            // Matches are exact and case-sensitive on the runtime class name, not on the DXF name.
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipe") ||
                id.ObjectClass.Name.Equals("AcPpDb3dConnector"))
            {
                plnt.IsPlant3d = true; plnt.IsStructural = false;
                return true;
            }

            // Only this group records StructuralName; Plant parts keep whatever value they had.
            if (id.ObjectClass.Name.Equals("AcPpDb3dSupport") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage")
               )
            {
                plnt.StructuralName = id.ObjectClass.Name;
                plnt.IsPlant3d = false; plnt.IsStructural = true;
                return true;
            }

            // No flag is changed on this path.
            return false;
        }

        /// <summary>
        /// Accepts the Plant and structural classes, block references, solids, surfaces, regions,
        /// basic curves, and any class whose name starts with "AecsDb" or "AecDb". SetAllEntities
        /// uses it to decide which entities to collect.
        /// </summary>
        internal static bool IsValidEntilty(ObjectId id)
        {
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") || //a plant 3 d Equipment 
                   id.ObjectClass.Name.Equals("AcPpDb3dSupport") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") || //Inline assets
                id.ObjectClass.Name.Equals("AcPpDb3dPipe") || //Pipes
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") ||// Structurals
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") ||
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") ||
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") ||
                    id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") ||
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") ||
                    id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage") ||
                    id.ObjectClass.Name.Equals("AcDbBlockReference") ||
                id.ObjectClass.Name.Equals("AcPpDb3dConnector") ||
                id.ObjectClass.Name.Equals("AcDbSurface") ||
                id.ObjectClass.Name.Equals("AcDb3dSolid") ||
                id.ObjectClass.Name.Equals("AcDbRegion") ||

                id.ObjectClass.Name.Equals("AcDbLine") ||
                id.ObjectClass.Name.Equals("AcDbCircle") ||
                id.ObjectClass.Name.Equals("AcDbArc") ||
                id.ObjectClass.Name.Equals("AcDbEllipse") ||
                id.ObjectClass.Name.Equals("AcDb3dPolyline") ||
                id.ObjectClass.Name.Equals("AcDbPolyline") ||
                    id.ObjectClass.Name.Equals("AcDbRegion") ||
                id.ObjectClass.Name.StartsWith("AecsDb") ||
                    id.ObjectClass.Name.StartsWith("AecDb")
                )

                return true;
            // Any other class, such as text, points or hatches, is rejected.
            return false;
        }

        /// <summary>
        /// Shows a modal confirmation and returns true only when it closed with OK.
        /// </summary>
        internal static bool MessageAsk(string s)
        {
            var _MessageView = new MessageConfirmView(s);
            _MessageView.ShowDialog();
            if (_MessageView.OK) return true;
            return false;
        }

        /// <summary>
        /// Returns -1 when "UseMaxNumFaces" is missing or set to "YES". Otherwise it returns
        /// MaxNumFaces as an integer: "NO" with "500" gives 500, and unreadable text gives 0.
        /// </summary>
        internal static int GetMaxNumber()
        {
            var result = -1;
            try
            {
                var csMax = "";
                // A missing UseMaxNumFaces key falls to the else branch and gives -1.
                if (ReadFromRegistry("Settings", "UseMaxNumFaces", ref csMax))
                {
                    if (csMax.Equals("YES"))
                    {
                        result = -1;
                    }
                    else
                    {
                        csMax = "";
                        // With the flag off but MaxNumFaces missing, result keeps its -1.
                        if (ReadFromRegistry("Settings", "MaxNumFaces", ref csMax))
                        {
                            int bval;
                            // The return value is ignored, so unreadable text sets result to 0.
                            Int32.TryParse(csMax, out bval);
                            result = bval;
                        }
                    }
                    
                }
                else
                    result = -1;

                return result;
            }
            catch
            {
                return result;
            }
        }

        /// <summary>
        /// Decides once per session which product variant is running, from the ACADPREFIX system
        /// variable. The checks run in the order "MEP ", "PLANT 3D", "ACA ", with the first match
        /// winning, and anything else is PLAIN. An exception leaves bCadTypeSet false, so the next
        /// call tries again.
        /// </summary>
        internal static void SetAcadType()
        {
            try
            {
                // Once set, later calls keep the first result even if the support path changes.
                if (EllaVioGV.bCadTypeSet) return;
               
                var stype = (string)Application.GetSystemVariable("ACADPREFIX");
                // Both sides are compared in upper case, and the trailing spaces in "MEP " and
                // "ACA " are part of the text that must match.
                if(stype.ToUpper().Contains("MEP ")) EllaVioGV.SetAcadVersionType(AcadVersionType.MEP);
                else if (stype.ToUpper().Contains("PLANT 3D")) EllaVioGV.SetAcadVersionType(AcadVersionType.PLANT);
                else if (stype.ToUpper().Contains("ACA ")) EllaVioGV.SetAcadVersionType(AcadVersionType.ARC);
                else EllaVioGV.SetAcadVersionType(AcadVersionType.PLAIN);

                // Set only after a type was chosen, so a failure before it does not lock in a
                // type.
                EllaVioGV.bCadTypeSet = true;

            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows text in a modal view. Text containing "Error IFCout", compared case-sensitively,
        /// is also sent to the error reporter, and a failure while reporting is ignored.
        /// </summary>
        internal static void DisplayMessage(string s)
        {
            var _MessageView = new MessageView(s);
            _MessageView.ShowDialog();
            // Checked after the dialog closes, so the report is sent once the user has dismissed
            // it.
            if (s.Contains("Error IFCout"))
            {
                try
                {
                    var improve = new IFCoutCommon.EntryPoint();
                    improve.ReportError("IFCout", s);
                }
                catch { }
            }
        }
        /// <summary>
        /// Writes a string value under the current user's software settings key plus csSection.
        /// CreateSubKey opens the key, creating it when needed, and any failure is ignored.
        /// </summary>
        internal static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                var key = Registry.CurrentUser;

                key.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection).SetValue(csKey, RegistryValueKind.String);
                // This call stores csValue as a REG_SZ string under csKey, replacing whatever the
                // line above wrote.
                key.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads a string from the same settings path as WriteToRegistry. It returns true only for
        /// non-empty text, and csValue is set to "" when the key is absent or the value is missing
        /// or empty.
        /// </summary>
        internal static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                var key = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVio\\Settings\\" + csSection;
                // Registry.GetValue returns null when the key does not exist and the default ""
                // when only the value is missing. A value of another kind, such as a DWORD, fails
                // the string cast, and the catch returns false with csValue unchanged.
                csValue = (string)Registry.GetValue(key, csKey, "");
                // A missing key is turned into an empty string so callers never receive null.
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }

                // An existing but empty value counts as absent.
                if (csValue.Length == 0)
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks a block reference's definition depth first and appends its visible, non-erased
        /// leaf entities to coll. Nested references are followed and are not added themselves. An
        /// exception ends the walk, and the items collected so far stay in coll.
        /// </summary>
        internal static void GetBlockrefEntities(BlockReference blRef, Transaction acTrans,ref List<SelectedEntity> coll)
        {
            try
            {
                var acBlkTblRec = acTrans.GetObject(blRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                foreach (var acObjId in acBlkTblRec)
                {
                    if (acObjId.IsErased) continue;
                    if (acObjId.IsEffectivelyErased) continue;
                    var acEnt = acTrans.GetObject(acObjId,
                        OpenMode.ForRead, false, true) as Entity;
                    // Recursion continues through every level of nesting.
                    if (acEnt is BlockReference)
                        GetBlockrefEntities(acEnt as BlockReference, acTrans,ref coll);
                    else
                      if (acEnt.Visible)
                    {
                        var newitem = new SelectedEntity();
                        newitem.Id = acEnt.ObjectId;
                        newitem.IsBlock = true;
                        // Each item gets the transform of the reference whose definition holds it
                        // directly, not a product of the outer transforms.
                        newitem.Mat = blRef.BlockTransform;
                        coll.Add(newitem);
                    }
                }
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// Collects the app names (code 1001) of an entity's XData into appnames and returns its
        /// code-1000 strings. On an exception it returns what it had gathered so far.
        /// </summary>
        private static List<string> DisplayAllXData(Entity obj,ref List<string> appnames)
        {
            var textValues = new List<string>();
            try
            {
                var szText = "";
                var rbs = obj.XData;
                if (rbs != null)
                {
                    foreach (var rb in rbs)
                    {
                        
                        // appnames is appended to, not cleared, so names from earlier calls stay
                        // in it.
                        if (rb.TypeCode.Equals(1001))
                        {
                                appnames.Add((string)rb.Value);
                        }

                        // The cast assumes every 1000 value is a string. A failing cast lands in
                        // the catch and returns the strings gathered up to that point.
                        if (rb.TypeCode.Equals(1000))
                        {

                            szText = (string) rb.Value;
                            textValues.Add(szText);

                        }
                    }
                    rbs.Dispose();
                }
                return textValues;
            }
            catch
            {
                return textValues;
            }
        }

        /// <summary>
        /// Adds one EntityData per non-erased entity id, with both Name and Category set to the DXF
        /// class name, while showing a status-bar progress meter. It returns true unless an
        /// exception escapes the loop; a failure on one id skips that id.
        /// </summary>
        internal static bool SetAcadEntities(ObjectIdCollection allids, ref List<EntityData> _AllEntities)
        {
            try
            {
                var list1 = new HashSet<string>();
                // The label is built from translated pieces around the count, and the meter range
                // is 0 to the number of ids given, erased ones included.
                acedSetStatusBarProgressMeter(
                    EllaVioGV.Translate("Getting ")
                    + allids.Count.ToString() + EllaVioGV.Translate(" Entities"),
                    0,
                    allids.Count
                );

                var prog = 0;
                var acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (var tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {

                    foreach (ObjectId oid in allids)
                    {
                        try
                        {
                            //update progressbar
                            if(oid.IsErased)continue;
                            if(oid.IsEffectivelyErased)continue;

                            // The position moves only for ids that were not erased. With 10 ids of
                            // which 2 are erased, the last position set is 7, short of the maximum
                            // of 10.
                            acedSetStatusBarProgressMeterPos(prog);
                            prog++;

                            var acEnt = tr.GetObject(oid,OpenMode.ForRead, false, true) as Entity;
                            var _singleEntity = new EntityData();
                            if (acEnt != null)
                            {
                                list1.Add(oid.ObjectClass.DxfName);
                                // Name and Category both get the DXF name, so entities of one type
                                // share both fields and differ only by EID.
                                _singleEntity.Name = oid.ObjectClass.DxfName;
                                _singleEntity.Category = oid.ObjectClass.DxfName;
                                _singleEntity.EID = oid;
                                _AllEntities.Add(_singleEntity);
                            }

                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                }

                // Restoring the status bar on both exits keeps the meter from staying on screen.
                acedRestoreStatusBar();
                return true;
            }
            catch
            {
                // The exception path also restores the status bar before returning false.
                acedRestoreStatusBar();
                return false;
            }
        }

        /// <summary>
        /// Collects the ids of all valid, non-erased entities into allids and appends each one's
        /// resolved color to the reds, greens and blues lists in the same order. Any failure on one
        /// entity skips it, and no list is cleared first.
        /// </summary>
        internal static void SetAllEntities(ref ObjectIdCollection allids,
            ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // Every object is selected, then filtered by IsValidEntilty below.
                    var acSsPrompt = doc.Editor.SelectAll();
                    if (acSsPrompt.Status == PromptStatus.OK)
                    foreach (SelectedObject acSSObj in acSsPrompt.Value)
                        try
                        {
                            if (acSSObj != null)
                            {
                                if (acSSObj.ObjectId.IsErased) continue;
                                if (acSSObj.ObjectId.IsEffectivelyErased) continue;
                                // Only classes accepted by IsValidEntilty get an id and a color.
                                if(!IsValidEntilty(acSSObj.ObjectId)) continue;
                                var acEnt = tr.GetObject(acSSObj.ObjectId,
                                    OpenMode.ForRead) as Entity;

                                // The color is added before the id, in the same pass, so index k
                                // of each color list matches index k of allids for the entities
                                // added here.
                                AddColor(tr, acEnt, ref reds,ref blues, ref greens);
                                allids.Add(acSSObj.ObjectId);
                                }


                        }
                        catch
                        {
                        }
                }


            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces ec with the layer's color. It returns false, leaving ec unchanged, when the
        /// layer cannot be opened.
        /// </summary>
        internal static bool GetLayerColor(Transaction acTrans, ref Color ec, ObjectId layerId)
        {
            try
            {
                var acLyrTblRec =
                (LayerTableRecord)(acTrans.GetObject(layerId, OpenMode.ForRead, false, true));
                // The layer color is copied out so the caller can read its RGB through ColorValue.
                ec = acLyrTblRec.Color;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Resolves a ByLayer color the same way AddColors does and appends its blue, red and green
        /// parts to the three lists.
        /// </summary>
        internal static void AddColor(Transaction acTrans, Entity acEnt,ref List<int> reds, ref List<int> blues, ref List<int> greens) 
        {
            try
            {
                var ec = acEnt.Color;
                // Only ByLayer is resolved; any other color method is used as the entity's
                // ColorValue reports it.
                if (ec.ColorMethod == ColorMethod.ByLayer)  GetLayerColor(acTrans,ref ec, acEnt.LayerId);
                blues.Add(ec.ColorValue.B);
                reds.Add(ec.ColorValue.R);
                greens.Add(ec.ColorValue.G);
                

            }
            catch
            {
            }
        }
        /// <summary>
        /// Deserializes a CustomizedPropsFile from s1 into savedprops. Any failure is swallowed and
        /// leaves savedprops as it was.
        /// </summary>
        internal static void SetSTDProps(string s1, ref CustomizedPropsFile savedprops)
        {
            try
            {
                var deserializer = new XmlSerializer(typeof(CustomizedPropsFile));
                var textReader = new StreamReader(s1);
                if (textReader != null)
                {
                    // The assignment happens only after Deserialize returns, so a parse error
                    // cannot leave a half-built object in savedprops.
                    savedprops =
                        (CustomizedPropsFile)deserializer.Deserialize((TextReader)textReader);
                    textReader.Close();
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Loads saved standard properties only when the file exists; otherwise savedprops is left
        /// as passed.
        /// </summary>
        internal static void SetSavedStandardProperties(string sfile, ref CustomizedPropsFile savedprops)
        {
            try
            {
                if (File.Exists(sfile)) SetSTDProps(sfile, ref savedprops);

            }
            catch
            {
            }
        }
        /// <summary>
        /// Replaces the properties list with every property of the object's linked row. The list is
        /// left as passed when dlm is null, the object has no links, or a call throws.
        /// </summary>
        public static void GetPipingProperties(ObjectId id, DataLinksManager dlm,
            ref List<KeyValuePair<string, string>> properties)
        {
            try
            {
                if (dlm != null)
                {
                    if (dlm.HasLinks(id))
                    {
                        var selectedRowId = dlm.FindAcPpRowId(id);
                        // GetAllProperties is called with the row id found for the object, and its
                        // result replaces the caller's list.
                        properties = dlm.GetAllProperties(selectedRowId, true);
                        var propertyNames = new StringCollection();
                        var propertyDefaultValues = new StringCollection();

                        var selectedTableName = dlm.GetObjectClassname(id);
                        dlm.GetDefaultValuesForAllProperties(selectedTableName,
                            ref propertyNames, ref propertyDefaultValues);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// For each table derived from tablename, adds CustomizedProps entries to
        /// EllaVioGV._PropListData. A derived table with its own derived tables adds one entry per
        /// child instead of itself; a table without children adds itself. So "Valve" with children
        /// A and B adds A and B but not Valve. Only two levels are visited.
        /// </summary>
        private static void SetSubTableData(string tablename,ref PropDataUinq  uniquedata,ref List<string> PropsColDef, PnPDatabase db)
        {
            try
            {
                // A table name the database lacks throws here, and the catch adds nothing for that
                // family.
                foreach (string st in db.Tables[tablename].DerivedTables)
                {
                    var tblPipes = db.Tables[st];
                    if (tblPipes != null)
                    {
                        // A child's own derived tables are not followed, so a third level of
                        // tables is not listed.
                        var stblnames = tblPipes.DerivedTables;
                        if (stblnames.Count > 0)
                        {
                            foreach (string st1 in stblnames)
                            {
                                var tblPipes1 = db.Tables[st1];
                                if (tblPipes1 != null)
                                {
                                    var comppropItem = new CustomizedProps();
                                    comppropItem.Name = st1;
                                    AddToUniqueData(ref comppropItem, tblPipes1, PropsColDef);

                                    var propItem = new PropData();
                                    propItem.Property = st1;
                                    propItem.ModifiedProperty = st1;
                                    EllaVioGV._PropListData.Add(comppropItem);
                                }
                            }
                        }
                        else
                        {
                            // A table with no derived tables is listed under its own name, with
                            // its column properties.
                            var comppropItem = new CustomizedProps();
                            comppropItem.Name = st;
                            AddToUniqueData(ref comppropItem, tblPipes, PropsColDef);

                            var propItem = new PropData();
                            propItem.Property = st;
                            propItem.ModifiedProperty = st;
                            EllaVioGV._PropListData.Add(comppropItem);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Maps a property key to its display text through the default pairs, by an exact,
        /// case-sensitive match. "BoltSize" gives "Bolt Size", and an unknown key such as "Foo"
        /// comes back unchanged. The full default list is rebuilt on every call.
        /// </summary>
        private static string GetDisplayName(string key)
        {
            try
            {
                var PropsCol = new List<string>();
                // Filled from scratch on each call, so no state is shared between lookups.
                SetDefaultProps(ref PropsCol);

                foreach (var st10 in PropsCol)
                {
                    var s1 = st10.Split('=');
                    if (s1.Length == 2)
                    {
                        // Only pairs that split into exactly two parts are compared.
                        if (s1[0].Equals(key))
                            return s1[1];
                    }
                }
            }
            catch
            {
            }

            // Also reached after an exception, so the caller always gets a string.
            return key;
        }
        /// <summary>
        /// Appends the default "key=display text" pairs and does not clear PropsCol first. The
        /// display text may differ from the key, as in "PartFamilyLongDesc=Long Description
        /// (Family)", and GetDisplayName and AddToUniqueData rely on this format.
        /// </summary>
        private static void SetDefaultProps(ref List<string> PropsCol)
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
        /// <summary>
        /// Builds the property catalog for Plant only: it clears and refills
        /// EllaVioGV._PropListData from ten table families, then returns if PropsCol holds any
        /// entries. Otherwise PropsCol is replaced by the default pairs. Without a data-links
        /// manager it returns early with PropsCol unchanged.
        /// </summary>
        internal static void SetAllProps(ref List<string> PropsCol)
        {
            // Non-Plant variants return at once, leaving both PropsCol and _PropListData
            // untouched.
            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT) return;
            // Cleared before the data-link check, so a Plant session without a Piping manager ends
            // with an empty catalog.
            EllaVioGV._PropListData.Clear();
            var PropsColDef = new List<string>();
            try
            {
                SetDefaultProps(ref PropsColDef);
                DataLinksManager dlm = null;
                SetDataLink(ref dlm);
                // This return exits the method, so the default fallback at the end is not applied.
                if (dlm == null) return;

                var activeProject = PlantApplication.CurrentProject.ProjectParts["Piping"];
                PlantApplication.ProjectPart("Piping");
                var db = dlm.GetPnPDatabase();
                var uniquedata = new PropDataUinq();
                // Each family adds its derived tables' column lists; a family the database lacks
                // is skipped inside SetSubTableData.
                SetSubTableData("PipeRunComponent", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("Equipment", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("Fasteners", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructureMember", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructureLadder", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructureRailing", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructureStair", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructureStep", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("P3dConnector", ref uniquedata, ref PropsColDef, db);
                SetSubTableData("StructurePlate", ref uniquedata, ref PropsColDef, db);

                var i = 0;
                foreach (var uname in uniquedata.PropertyNames)
                {
                    PropsCol.Add(uname + "=" + uniquedata.DisplayedNames[i]);
                    i++;
                }
                PropsCol.Sort();
                // The catalog is reordered by table name, with OrderBy building a new list.
                EllaVioGV._PropListData = EllaVioGV._PropListData.OrderBy(n => n.Name).ToList();

                // Entries already in the caller's list also count here, so a non-empty PropsCol
                // returns without the defaults.
                if (PropsCol.Count > 0) return;
            }
            catch {

            }
            // Reached after an empty result or an exception. Assigning through ref makes the
            // caller's variable point to the default list.
            PropsCol = PropsColDef;
        }
        /// <summary>
        /// Appends one PropData per column of the table. Property is the column name, and
        /// ModifiedProperty is the column's DisplayName attribute, replaced by the default display
        /// text when it matches a default key. A column whose attribute lookup or comparison throws
        /// is skipped.
        /// </summary>
        private static void AddToUniqueData(ref CustomizedProps ComppropItem,
                                   PnPTable tblPipes, List<string> PropsColDef)
        {
            foreach (PnPColumn tblcol in tblPipes.AllColumns)
            {
                try
                {
                    // The column name is trimmed for the attribute lookup, but Property below
                    // keeps the untrimmed name.
                    var colname = tblPipes.GetColumnAttribute(tblcol.Name.Trim(), "DisplayName");
                    foreach (
                                  var s10 in PropsColDef)
                    {
                        var s1 = s10.Split('=');
                        if (s1.Length == 2)
                        {
                            // The first matching key wins. A DisplayName of "BoltSize" becomes
                            // "Bolt Size", and one with no matching key is kept as it is.
                            if (colname.Equals(s1[0]))
                            {
                                colname = s1[1];
                                break;
                            }
                        }
                    }
                    // A null DisplayName throws at Equals above, so such a column never reaches
                    // this point.
                    var propItem = new PropData();
                    propItem.Property = tblcol.Name;
                    propItem.ModifiedProperty = colname;
                    ComppropItem._PropData.Add(propItem);
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
