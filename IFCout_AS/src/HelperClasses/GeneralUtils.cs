/*
 * Exports an Advance Steel drawing to IFC along one path: entities from the active drawing become
 * BrepSimpleClone entries, and GenerateIFC writes that list through the IFCoutCommon EntryPoint.
 * ProgressAllObjectIds walks the ids under a document lock and a single transaction. Ids for which
 * GetASData returns true are built from their model bodies; other entities go through Tesselate,
 * which explodes the solid with MgExplodedSolids into tagged string records that AddToAllBreps
 * parses into planes, curved surfaces, curves, texts and tessellations. Shared state lives in the
 * static EllaVioGV and EllaVioCurrentGlobalVars, and every parsed length goes through MultBy, so
 * the unit multiplier should be in place (SetUnits) before any parsing. Other members load saved
 * settings from XML and the registry, show dialogs, toggle visibility and drive the status-bar
 * progress meter.
 */
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using IFCout_AS.Models;
using IFCout_AS.Views;
using Microsoft.Win32;
using EllaVioDBX;
using EllaVioDBX.ExplodedSolids;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using IfcUtils = IFCoutCommon;

namespace IFCout_AS.HelperClasses
{
    public static partial class GeneralUtils
    {

        /// <summary>
        /// Native status-bar progress functions from accore.dll, each bound by its exact exported
        /// entry-point string. The callers use them in one order: acedSetStatusBarProgressMeter
        /// shows a label and a range, acedSetStatusBarProgressMeterPos moves the bar within that
        /// range, and acedRestoreStatusBar removes it.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedSetStatusBarProgressMeter@@YAHPEB_WHH@Z")]
        public static extern int acedSetStatusBarProgressMeter(string label, int minPos, int maxPos);
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedSetStatusBarProgressMeterPos@@YAHH@Z")]
        public static extern int acedSetStatusBarProgressMeterPos(int pos);
        /// <summary>
        /// Called once after each progress loop in ProgressAllObjectIds and GenerateIFC so the
        /// meter does not stay on the status bar.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedRestoreStatusBar@@YAXXZ")]
        public static extern int acedRestoreStatusBar();


        /// <summary>
        /// Loads the custom property sets from an XML file holding a List&lt;CustomizedProps&gt;
        /// into EllaVioGV._customProps. Returns true only when at least one set was read. A missing
        /// file returns false at once and leaves the current sets untouched.
        /// </summary>
        internal static bool SetGroups(string FileName, bool shoemessage)
        {
            if (!File.Exists(FileName))
            {
                return false;
            }
            try
            {
                // Clearing first means a failed deserialization below cannot leave the previous
                // sets in place; the result then falls to Count > 0, which is false.
                EllaVioGV._customProps.Clear();
                var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(List<CustomizedProps>));
                var _file = new FileStream(FileName, FileMode.Open);
                var xmlReader = System.Xml.XmlReader.Create(_file);

                EllaVioGV._customProps = (List<CustomizedProps>)deserializer.Deserialize(xmlReader);
                _file.Close();
            }
            catch
            {

            }
            return EllaVioGV._customProps.Count > 0;
        }

        /// <summary>
        /// Decides whether a file can be saved at sfile by testing its folder, not the file. A path
        /// with no directory part, such as a bare file name, or a folder that does not exist gives
        /// false without a message. Access, I/O and security errors while probing show a message
        /// and give false; other exception types are not caught here.
        /// </summary>
        internal static bool IsFolderValidForSaving(string sfile)
        {
            string folder = Path.GetDirectoryName(sfile);
            if (string.IsNullOrWhiteSpace(folder))
            {
                return false;
            }

            try
            {
                if (!Directory.Exists(folder))
                {
                    return false;
                }

                // Proves write access by creating a randomly named file in the folder.
                // DeleteOnClose removes it when the using block disposes the stream, so no file is
                // left behind.
                using (File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException || ex is SecurityException)
            {
                DisplayMessage("Cannot save to select folder: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Public name for IsFolderValidForSaving, with the same result and the same message on
        /// failure.
        /// </summary>
        public static bool isValidFolder(string sfile)
        {
            return IsFolderValidForSaving(sfile);
        }
        /// <summary>
        /// Builds the summary line shown after an export: the entity count text followed by the
        /// current unit multiplier, formatted by ToString under the current culture.
        /// </summary>
        public static string GetUnitsUsed(string snum)
        {
            return snum + " Entities have been added to IFC file  Units multipication factor: " + EllaVioCurrentGlobalVars.UnitMultiplier().ToString();
        }
        public static void ReadLanguageFile()
        {

        }
        /// <summary>
        /// Shows the units dialog only while units are not yet set; once _bUnitsSet is true it
        /// returns true without asking, and so does a stored "Do not ask me again" (SetSavedUnits).
        /// Cancelling the dialog, or any error, gives false.
        /// </summary>
        public static bool SetUnits()
        {
            try
            {
                if (EllaVioCurrentGlobalVars._bUnitsSet || SetSavedUnits())
                    return true;
                UnitsView view = new UnitsView();
                view.ShowDialog();
                if (view.OK)
                    return true;
                return false;
            }
            catch (Exception ee)
            {
                // Any exception in the checks, the registry read or the dialog ends here with
                // false, so the caller treats the units as not set.
                DisplayMessage("Error IFC-15: " + ee.Message);
                return false;
            }
        }

        /// <summary>
        /// With UNITSDONOTASK stored as YES by the units dialog, sets the units it saved: the IFC
        /// file unit first, since the multiplier depends on it, then the multiplier index. False
        /// (the dialog is shown) when not stored, or when no positive multiplier results.
        /// </summary>
        internal static bool SetSavedUnits()
        {
            string sVal = "";
            // The stored answer must be exactly YES. A missing value, an empty string or "yes" in
            // another case returns false before anything is changed.
            if (!ReadFromRegistry("Settings", "UNITSDONOTASK", ref sVal) || !sVal.Equals("YES"))
                return false;
            // Set as soon as the stored answer is found, even if the units read below turn out not
            // to give a usable multiplier.
            EllaVioCurrentGlobalVars.DonotaskAgain = true;
            // sVal is reused. A missing or non-numeric IFCUnits value keeps whatever _IFCUnits
            // already holds, and a number is cast straight to the IFCUnits enum.
            if (ReadFromRegistry("Units", "IFCUnits", ref sVal) && Int32.TryParse(sVal, out int units))
                EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)units;
            // Applied after the IFC unit. A missing or non-numeric index leaves the multiplier as
            // it was, and the check below still decides the result.
            if (ReadFromRegistry("Settings", "UNITSMULTIPLIER", ref sVal) && Int32.TryParse(sVal, out int index))
                EllaVioCurrentGlobalVars.SetUnitMultiplier(index);
            // Example: if the stored index leads to a multiplier of 0, _bUnitsSet stays false,
            // this returns false and SetUnits goes on to show the dialog.
            EllaVioCurrentGlobalVars._bUnitsSet = EllaVioCurrentGlobalVars.UnitMultiplier() > 0;
            return EllaVioCurrentGlobalVars._bUnitsSet;
        }


        /// <summary>
        /// Treats two points as equal when they are less than 0.1 drawing units apart. The
        /// tolerance is absolute and is not scaled by the unit multiplier: (0,0,0) and (0.05,0,0)
        /// match, while (0,0,0) and (0.1,0,0) do not.
        /// </summary>
        private static bool SamePoint(Point3d pt1, Point3d pt2)
        {
            return (pt1.DistanceTo(pt2) < 0.1);
        }
        /// <summary>
        /// Converts a drawing length into the export unit by multiplying by the current unit
        /// multiplier and rounding to EllaVioGV.RoundVal decimal places. Example with a multiplier
        /// of 0.001 and RoundVal of 4: 1234.56789 becomes 1.23456789 and then 1.2346. Every scaled
        /// length parsed in this file passes through here.
        /// </summary>
        public static double MultBy(double val)
        {
            return Math.Round(val * EllaVioCurrentGlobalVars.UnitMultiplier(), EllaVioGV.RoundVal);
        }

        /// <summary>
        /// True when tempPt1 is strictly nearer to startPt than tempPt2 is. On a tie it returns
        /// false, so tempPt2 is preferred. Distances are measured from startPt.
        /// </summary>
        private static bool ClosestPtToOrigin(Point3d startPt, Point3d tempPt1, Point3d tempPt2)
        {
            double dist1 = startPt.DistanceTo(tempPt1);
            double dist2 = startPt.DistanceTo(tempPt2);
            return (dist1 < dist2);
        }

        /// <summary>
        /// Parses with the invariant culture, so a dot is the decimal separator whatever the user's
        /// locale. Results: null gives 1.0; text that fails to parse gives 0, because TryParse
        /// leaves value at 0; NaN or an infinity gives 1.0; otherwise the parsed number. Example:
        /// "2.5" gives 2.5 and "abc" gives 0.
        /// </summary>
        public static double ConvertToDouble(string Value)
        {
            if (Value == null)
                return 1.0;
            double value = 0;
            double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            if (double.IsNaN(value) || double.IsInfinity(value))
                return 1.0;
            return value;
        }
        /// <summary>
        /// Calls ZoomExtents on the application's COM object through late-bound reflection, so no
        /// COM interop type is needed. Any failure is ignored.
        /// </summary>
        public static void RefreshDB()
        {
            try
            {
                object aCad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                aCad.GetType().InvokeMember("ZoomExtents", System.Reflection.BindingFlags.InvokeMethod, null, aCad, null);
            }
            catch (System.Exception )
            {

            }
       }

        /// <summary>
        /// Sets the Visible flag of every entity returned by the editor's SelectAll to bval and
        /// commits. Erased ids are skipped. If the selection does not succeed, nothing changes but
        /// the transaction still commits.
        /// </summary>
        public static void ShowAll(bool bval)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Document mydoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = mydoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult rgSelRes = mydoc.Editor.SelectAll();
                if (rgSelRes.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject rgSelObj in rgSelRes.Value)
                    {
                        if (rgSelObj == null)
                            continue;
                        if (rgSelObj.ObjectId.IsErased)
                            continue;
                        if (rgSelObj.ObjectId.IsEffectivelyErased)
                            continue;
                        // openErased is false and forceOpenOnLockedLayer is true, so entities on
                        // locked layers are changed too. A non-entity object comes back null from
                        // the as-cast and is left alone.
                        Entity ent = acTrans.GetObject(rgSelObj.ObjectId, OpenMode.ForWrite, false, true) as Entity;
                        if (ent != null)
                            ent.Visible = bval;
                    }
                }
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Sets the visibility of just the given ids to bval and commits. Ids that do not open as
        /// entities, or were erased since they were listed, are passed over.
        /// </summary>
        public static void ShowElements(ObjectIdCollection allids,bool bval)
        {
            Document mydoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = mydoc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in allids)
                {
                    // openErased is true here, so an erased id opens instead of throwing; the
                    // erased checks on the next lines then pass over it.
                    Entity ent = acTrans.GetObject(id, OpenMode.ForWrite, true, true) as Entity;
                    if (ent != null)
                        if (id.IsErased == false && id.IsEffectivelyErased == false)
                        {
                            ent.Visible = bval;
                        }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// True when the id's runtime class name is one of a fixed list of exact, case-sensitive
        /// names, or begins with AecsDb or AecDb. Only the class is read, so the object is never
        /// opened. Example: AcDbLine passes, while AcDbPoint and AcDbText give false.
        /// </summary>
        public static bool IsValidEntilty(ObjectId id)
        {
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") || id.ObjectClass.Name.Equals("AcPpDb3dSupport") || id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") || id.ObjectClass.Name.Equals("AcPpDb3dPipe") || id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") || id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") || id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") || id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") || id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") || id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") || id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage") || id.ObjectClass.Name.Equals("AcDbBlockReference") || id.ObjectClass.Name.Equals("AcPpDb3dConnector") || id.ObjectClass.Name.Equals("AcDbSurface") || id.ObjectClass.Name.Equals("AcDb3dSolid") || id.ObjectClass.Name.Equals("AcDbRegion") || id.ObjectClass.Name.Equals("AcDbLine") || id.ObjectClass.Name.Equals("AcDbCircle") || id.ObjectClass.Name.Equals("AcDbArc") || id.ObjectClass.Name.Equals("AcDbEllipse") || id.ObjectClass.Name.Equals("AcDb3dPolyline") || id.ObjectClass.Name.Equals("AcDbPolyline") || id.ObjectClass.Name.Equals("AcDbRegion") || id.ObjectClass.Name.StartsWith("AecsDb") || id.ObjectClass.Name.StartsWith("AecDb"))
                return true;
            return false;
        }
        /// <summary>
        /// Shows a modal confirmation dialog with s and returns true only when the dialog's OK flag
        /// is set after it closes; closing any other way gives false.
        /// </summary>
        public static bool MessageAsk(string s)
        {
            MessageConfirmView view = new MessageConfirmView(s);
            view.ShowDialog();
            if (view.OK)
                return true;
            return false;
        }
        /// <summary>
        /// Shows s in a modal dialog. Only if s contains "Error IFCout" is it also sent to the
        /// IFCoutCommon error reporter, after the user closes the dialog, and a failure while
        /// reporting is ignored. Example: "Error IFC-15: ..." from SetUnits is shown but not
        /// reported.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            MessageView view = new MessageView(s);
            view.ShowDialog();
            if (s.Contains("Error IFCout"))
            {
                try
                {
                    // report this message to our Error Logger...
                    var main = new IfcUtils.EntryPoint();
                    main.ReportError("IFCout", s);

                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Stores csValue as a string value named csKey in the section subkey csSection of the
        /// product's settings key under HKEY_CURRENT_USER. CreateSubKey opens the subkey or creates
        /// it if it is missing. Any error is swallowed, so the caller gets no sign when nothing was
        /// stored. ReadFromRegistry reads the same path.
        /// </summary>
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                RegistryKey oKey;
                RegistryKey oReg;
                oReg = Registry.CurrentUser;
                oKey = oReg.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVioAS\\Settings\\" + csSection);
                oKey.SetValue(csKey, RegistryValueKind.String);
                oKey = oReg.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVioAS\\Settings\\" + csSection);
                oKey.SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Reads csKey from the section written by WriteToRegistry and returns true only for a
        /// non-empty string. A missing key makes Registry.GetValue return null and a missing value
        /// returns the default ""; both give false with csValue set to "". A value stored as
        /// another type fails the string cast and gives false with csValue unchanged.
        /// </summary>
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string KeyVal;
                KeyVal = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\EllaVioAS\\Settings\\" + csSection;
                csValue = (string)Registry.GetValue(KeyVal, csKey, "");
                if (csValue == null)
                {
                    {
                        csValue = "";
                        return false;
                    }
                }
                else
                {
                    if (csValue.Length > 0)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the colour of the layer record layerId into ec. Returns false and leaves ec
        /// unchanged when the id cannot be opened as a layer record.
        /// </summary>
        private static bool GetLayerColor(Transaction acTrans, ref Autodesk.AutoCAD.Colors.Color ec, ObjectId layerId)
        {
            try
            {
                LayerTableRecord record = (LayerTableRecord)acTrans.GetObject(layerId, OpenMode.ForRead, false, true);
                ec = record.Color;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Appends one colour to each of the three parallel lists, so index n in reds, greens and
        /// blues always describes the same entity. A ByLayer colour is replaced by its layer's
        /// colour; if that lookup fails, the entity's own colour value is used. acEnt must not be
        /// null, because its Color is read first.
        /// </summary>
        public static void AddColor(Transaction acTrans, Entity? acEnt, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            Autodesk.AutoCAD.Colors.Color ec = acEnt.Color;
            if (ec.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
            {
                GetLayerColor(acTrans, ref ec, acEnt.LayerId);
            }
            blues.Add(ec.ColorValue.B);
            reds.Add(ec.ColorValue.R);
            greens.Add(ec.ColorValue.G);
        }

        /// <summary>
        /// Imports the layer state file CurrentLayerState.las from the local application data
        /// folder, then restores the state named CurrentLayerState with only the Locked mask, so
        /// only each layer's lock setting is applied. An import failure is ignored, and the restore
        /// still runs if a state of that name already exists in the drawing.
        /// </summary>
        public static void RestoreLayerState()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.LayerStateManager layerMgr = doc.Database.LayerStateManager;
            string _stateSetName = "CurrentLayerState";
            try
            {
                string localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CurrentLayerState.las";
                layerMgr.ImportLayerState(localFolder);
            }
            catch (Exception)
            { }
            if (layerMgr.HasLayerState(_stateSetName))
            {
                layerMgr.RestoreLayerState(_stateSetName, ObjectId.Null, 0, LayerStateMasks.Locked);
            }
        }

        /// <summary>
        /// Collects every selectable, non-erased entity that is currently visible: its colour goes
        /// into the parallel lists through AddColor and its id into allids, in the same order.
        /// Hidden entities are left out of both. The transaction is never committed, because
        /// nothing is changed.
        /// </summary>
        public static void SetAllEntitiesVisible(ref Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult rgSelRes = doc.Editor.SelectAll();
                if (rgSelRes.Status == PromptStatus.OK)
                {
                    SelectionSet selSet = rgSelRes.Value;
                    foreach (SelectedObject rgSelObj in rgSelRes.Value)
                    {
                        try
                        {
                            if (rgSelObj != null)
                            {
                                if (rgSelObj.ObjectId.IsErased == false && rgSelObj.ObjectId.IsEffectivelyErased == false)
                                {
                                    // A non-entity comes back null and fails at ent.Visible,
                                    // before AddColor runs, so the per-object catch skips it and
                                    // the lists stay aligned with allids.
                                    Entity ent = acTrans.GetObject(rgSelObj.ObjectId, OpenMode.ForRead, false, true) as Entity;

                                    if (ent.Visible == true)
                                    {
                                        AddColor(acTrans, ent, ref reds, ref blues, ref greens);
                                        allids.Add(rgSelObj.ObjectId);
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
        /// Adds bolt-hole and weld-fillet features of a plate or a beam to plnt.Features when
        /// EllaVioGV._IncludeBoltHole is set. Other element types and a null beam add nothing. Each
        /// hole pattern yields one Feature per hole origin, and each fillet yields one Feature
        /// carrying its scaled polygon. Any exception ends the scan but keeps the features already
        /// added.
        /// </summary>
        private static void SetHoles(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement? beam, ref Plant3DPartData plnt)
        {
            try
            {
                if (EllaVioGV._IncludeBoltHole == false)
                    return;
                if (beam is Autodesk.AdvanceSteel.Modelling.PlateBase || beam is Autodesk.AdvanceSteel.Modelling.Beam)
                {
                    if (beam is Autodesk.AdvanceSteel.Modelling.PlateBase)
                    {
                        double driling = ((Autodesk.AdvanceSteel.Modelling.PlateBase)beam).Thickness;
                    }
                    // GetFeatures(true) lists the element's feature objects. Each one is opened
                    // through DatabaseManager and handled by its runtime type; contour notches are
                    // recognised but add nothing.
                    IEnumerable<Autodesk.AdvanceSteel.CADLink.Database.ObjectId> SubenumerableObjectIds = beam.GetFeatures(true);

                    if (SubenumerableObjectIds != null)
                    {
                        var NumOfFeatures = beam.NumberOfHoles;
                        foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId featObject in SubenumerableObjectIds)
                        {
                            Autodesk.AdvanceSteel.CADAccess.FilerObject feat = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(featObject);
                            if (feat is Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature)
                            {
                                ConnectionHoleFeature fea = (Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature)feat;
                                var patternCenter = fea.GetPatternCenter();
                                var featureCenter = fea.GetCenterPoint();
                                // Diameter and depth are converted to export units once per
                                // pattern and shared by every hole in it.
                                var diam = MultBy(fea.Hole.Diameter);
                                var depth = MultBy(fea.Depth);

                                // Only holes named Hole or Slotted are exported; other hole kinds
                                // in a connection feature are passed over.
                                if (fea.Hole.Name.Equals("Hole") || fea.Hole.Name.Equals("Slotted"))
                                {
                                    Autodesk.AdvanceSteel.Geometry.Point3d[] orign;
                                    Autodesk.AdvanceSteel.Geometry.Point3d[] def;
                                    fea.GetElementOrigins(out orign);
                                    fea.GetDefinitionPoints(out def);
                                    for (int j = 0; j < orign.Length; j++)
                                    {

                                        // One Feature per element origin. The axis is the
                                        // feature's top direction, and StartPt and EndPt lie one
                                        // depth above and below the centre, so the exported axis
                                        // spans twice the depth. Example: centre (0,0,0), normal
                                        // (0,0,1) and depth 10 give StartPt (0,0,10) and EndPt
                                        // (0,0,-10). PerpVector points from this hole's origin
                                        // toward the pattern centre, both taken before scaling, so
                                        // only its direction matters.
                                        Feature f = new Feature();
                                        f.IsHole = true;
                                        f.Center = MultBy(orign[j]);
                                        f.HoleDepthOrYDist = depth;
                                        f.HoleDimOrXDist = diam;
                                        var axis = fea.GetTopDirection();
                                        f.Normal = axis;
                                        var temp = f.Normal.IsParallelTo(Autodesk.AdvanceSteel.Geometry.Vector3d.kZAxis);
                                        var vect1 = (patternCenter - orign[j]).GetNormal();
                                        f.StartPt = f.Center + f.Normal * depth;
                                        f.EndPt = f.Center - f.Normal * depth;
                                        f.PerpVector = vect1;
                                        plnt.Features.Add(f);
                                    }
                                }
                            }
                            else if (feat is Autodesk.AdvanceSteel.Modelling.PlateContourNotch)
                            {

                            }
                            else if (feat is Autodesk.AdvanceSteel.Modelling.PlateFeatWeldFillet)
                            {
                                // A weld fillet becomes a non-hole Feature. Its X and Y distances
                                // reuse the hole-dimension and depth fields and are scaled like
                                // lengths. A fillet type other than straight, concave or convex
                                // leaves f.type at its default.
                                var fillet = (Autodesk.AdvanceSteel.Modelling.PlateFeatWeldFillet)feat;
                                Feature f = new Feature();
                                f.IsHole = false;
                                f.HoleDepthOrYDist = MultBy(fillet.DistanceOnY);
                                f.HoleDimOrXDist = MultBy(fillet.DistanceOnX);

                                if (fillet.FilletType == Autodesk.AdvanceSteel.CADAccess.FilerObject.eFilletTypes.kFilletStraight)
                                {
                                    f.type = eFilletTypes.kFilletStraight;
                                }
                                else if (fillet.FilletType == Autodesk.AdvanceSteel.CADAccess.FilerObject.eFilletTypes.kFilletConcav)
                                {
                                    f.type = eFilletTypes.kFilletConcav;
                                }
                                else if (fillet.FilletType == Autodesk.AdvanceSteel.CADAccess.FilerObject.eFilletTypes.kFilletConvex)
                                {
                                    f.type = eFilletTypes.kFilletConvex;
                                }
                                // The context polygon's vertices are copied in order, each
                                // converted to export units.
                                f.FeaturesPts = new List<Autodesk.AdvanceSteel.Geometry.Point3d>();
                                foreach (Autodesk.AdvanceSteel.Geometry.Point3d pt in fillet.ContextPolygon.Vertices)
                                {
                                    f.FeaturesPts.Add(MultBy(pt));
                                }
                                // The normal comes from the plane through the first three
                                // vertices, so at least three are needed; with two or fewer,
                                // Normal keeps its default. The points are copied into AutoCAD
                                // Point3d values only to build the Plane.
                                if (f.FeaturesPts.Count > 2)
                                {
                                    Point3d newpt = new Point3d(f.FeaturesPts[0].x, f.FeaturesPts[0].y, f.FeaturesPts[0].z);
                                    Point3d newpt2 = new Point3d(f.FeaturesPts[1].x, f.FeaturesPts[1].y, f.FeaturesPts[1].z);
                                    Point3d newpt3 = new Point3d(f.FeaturesPts[2].x, f.FeaturesPts[2].y, f.FeaturesPts[2].z);
                                    Autodesk.AutoCAD.Geometry.Plane pla = new Autodesk.AutoCAD.Geometry.Plane(newpt, newpt2, newpt3);
                                    f.Normal = new Autodesk.AdvanceSteel.Geometry.Vector3d(pla.Normal.X, pla.Normal.Y, pla.Normal.Z);
                                }
                                plnt.Features.Add(f);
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
        /// Fills plnt's red, green and blue from the entity's colour when EllaVioGV._ShowColor is
        /// set, using the layer's colour for ByLayer. If the layer cannot be read, the colour
        /// fields stay as they were. Whatever the colour flag, the layer name is always appended as
        /// a LAYER property at the same index in PropNames, PropValues and propDisplayKeys.
        /// </summary>
        public static void SetColor(Entity acadEnt, ref Plant3DPartData plnt, Transaction acTrans)
        {
            if (EllaVioGV._ShowColor == true)
            {
                Autodesk.AutoCAD.Colors.Color col = acadEnt.Color;
                if (col.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
                {
                    try
                    {
                        ObjectId layid = acadEnt.LayerId;
                        LayerTableRecord _acLyrTblRecFrozen;
                        _acLyrTblRecFrozen = acTrans.GetObject(layid, OpenMode.ForRead, false, true) as LayerTableRecord;
                        Autodesk.AutoCAD.Colors.Color red = _acLyrTblRecFrozen.Color;
                        plnt.Red = red.ColorValue.R;
                        plnt.Green = red.ColorValue.G;
                        plnt.Blue = red.ColorValue.B;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    plnt.Red = col.ColorValue.R;
                    plnt.Green = col.ColorValue.G;
                    plnt.Blue = col.ColorValue.B;
                }
            }
            plnt.PropNames.Add("LAYER");
            plnt.PropValues.Add(acadEnt.Layer);
            plnt.propDisplayKeys.Add("LAYER");

        }

        /// <summary>
        /// Looks up item in EllaVioGV.SavedCategories by its own name and its parent's name and
        /// returns that entry's _isSelected; the first matching entry decides. Items without a
        /// parent, items with no saved entry and an empty saved list all count as checked. Example:
        /// a saved entry with Name Beam, ParentName Structure and _isSelected false unchecks the
        /// matching tree item.
        /// </summary>
        public static bool IsChecked(TreeItemEx item)
        {
            foreach (TreeItemExport t in EllaVioGV.SavedCategories)
            {
                if (item._parent == null)
                    return true;
                if (t.Name.Equals(item.Name) && t.ParentName.Equals(item._parent.Name))
                {
                    if (t._isSelected == true)
                        return true;
                    else
                        return false;
                }
            }
            return true;
        }
      
        /// <summary>
        /// Points EllaVioGV.sFullPath at sFile inside an IFCoutADS folder under the roaming
        /// application data folder, creating the folder if needed. sFullPath is set even when the
        /// file does not exist yet. When the file exists, the saved category selection is loaded
        /// from it. Any failure is ignored and SavedCategories keeps its previous contents, which
        /// IsChecked then reads.
        /// </summary>
        public static void SetInitialProp()
        {
            try
            {
                string appDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IFCoutADS");
                if (!Directory.Exists(appDataDirectory))
                {
                    Directory.CreateDirectory(appDataDirectory);
                }
                EllaVioGV.sFullPath = System.IO.Path.Combine(appDataDirectory, EllaVioGV.sFile);
                if (File.Exists(EllaVioGV.sFullPath))
                {
                    var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<TreeItemExport>));
                    var _file = new FileStream(EllaVioGV.sFullPath, FileMode.Open);
                    var xmlReader = System.Xml.XmlReader.Create(_file);

                    EllaVioGV.SavedCategories = (System.Collections.Generic.List<TreeItemExport>)deserializer.Deserialize(xmlReader);
                    _file.Close();
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Parses "x,y" or "x,y,z" into a point in export units. Each part goes through
        /// ConvertToDouble, so an unparsable part becomes 0 rather than an error. Two parts give z
        /// = 0, and so do four or more, since z is read only when there are exactly three. Example
        /// with multiplier 0.001: "1000,2000,500" gives (1, 2, 0.5). Fewer than two parts, or null
        /// input, returns false and leaves pt unchanged.
        /// </summary>
        private static bool GetPoint(string s, ref Point3d pt)
        {
            try
            {
                var s1 = s.Split(',');
                if (s1.Length >= 2)
                {
                    double x = ConvertToDouble(s1[0]);
                    double y = ConvertToDouble(s1[1]);
                    if (s1.Length == 3)
                    {
                        double z = ConvertToDouble(s1[2]);
                        pt = new Point3d(MultBy(x), MultBy(y), MultBy(z));
                        return true;
                    }
                    else
                    {
                        pt = new Point3d(MultBy(x), MultBy(y), 0);
                        return true;
                    }
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Parses exactly three comma-separated parts into a unit-length direction. The components
        /// are not scaled, since a direction has no length unit. Example: "0,0,2" gives (0,0,1).
        /// Any other number of parts returns false and leaves the vector unchanged.
        /// </summary>
        private static bool GetVector(string s, ref Vector3d pt)
        {
            try
            {
                var s1 = s.Split(',');
                if (s1.Length == 3)
                {
                    double x = ConvertToDouble(s1[0]);
                    double y = ConvertToDouble(s1[1]);
                    double z = ConvertToDouble(s1[2]);
                    pt = (new Vector3d(x, y, z)).GetNormal();
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Parses a length and converts it to export units through MultBy. ConvertToDouble does not
        /// throw for a string, so this returns true even for unparsable text, which yields 0.
        /// </summary>
        private static bool GetDouble(string s, ref double d)
        {
            try
            {
                double x = ConvertToDouble(s);
                d = MultBy(x);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// For values that are not lengths, such as the cone's half angle and the torus angles. The
        /// value is parsed and rounded to RoundVal places but not multiplied, since scaling an
        /// angle by the unit factor would change it.
        /// </summary>
        private static bool GetDoubleNoScale(string s, ref double d)
        {
            try
            {
                double x = ConvertToDouble(s);
                d = Math.Round(x, EllaVioGV.RoundVal);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Parses an integer flag with Int32.TryParse under the current culture. On failure it
        /// returns false and leaves d unchanged, and the Add* method that asked then drops its
        /// whole record.
        /// </summary>
        private static bool GetInt(string s, ref int d)
        {
            try
            {
                int x;
                if (Int32.TryParse(s, out x))
                {
                    d = x;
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
        /// Builds one flat plane from every entry after the tag, each read as a point; entries that
        /// GetPoint rejects are skipped. The plane is added even if no point was read.
        /// </summary>
        private static void AddPlane(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddPlane,{x,y,z},{x,y,z},...
            try
            {
                IFCFlatPlane plt = new IFCFlatPlane();
                for (int i = 1; i < (int)obj.Count; i++)
                {
                    Point3d pt = Point3d.Origin;
                    if (GetPoint(obj[i], ref pt))
                    {
                        plt._points.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                    }
                }
                plt._surfaceType = SurfaceType.Plane;
                brep.AddToPlanes(plt);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Reads the centre, the scaled radius and the void flag from entries 1 to 3. A flag of 1
        /// makes the sphere a void and any other integer a solid. If any entry fails to parse, no
        /// sphere is added. The caller sends records here only when they have at least four
        /// entries.
        /// </summary>
        private static void AddSphere(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddSphere,{x,y,z},r,isvoid,surfacetype
            try
            {
                IFCSphere sp = new IFCSphere();
                Point3d center = Point3d.Origin;
                if (GetPoint(obj[1], ref center))
                {
                    sp.Center = center;
                    double r = 0;
                    if (GetDouble(obj[2], ref r))
                    {
                        sp.Radius = r;
                        int iisvoid = 0;
                        if (GetInt(obj[3], ref iisvoid))
                        {
                            sp.bIsVoid = iisvoid == 1 ? true : false;
                            sp._surfaceType = SurfaceType.Sphere;
                            sp.Radius = r;
                            sp.Center = center;
                            brep.AddToSpheres(sp);
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Entries are the base point, lower bound, upper bound, radius, axis and void flag.
        /// GetVector normalises the axis, so the bounds act as scaled distances along it from the
        /// base point. Example with multiplier 1: base (0,0,0), axis "0,0,2" and bounds 0 and 100
        /// give startPt (0,0,0) and endPt (0,0,100).
        /// </summary>
        private static void AddCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddCylinder,{x,y,z},lowerBound,UpperBound,Radius,Axis,isvoid,surfacetype
            try
            {
                IFCCylinder cyl = new IFCCylinder();
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(obj[1], ref pt1))
                {
                    double lb = 0;
                    if (GetDouble(obj[2], ref lb))
                    {
                        double ub = 0;
                        if (GetDouble(obj[3], ref ub))
                        {
                            double rad = 0;
                            if (GetDouble(obj[4], ref rad))
                            {
                                Vector3d v1 = Vector3d.XAxis;
                                if (GetVector(obj[5], ref v1))
                                {
                                    int isvoid = 0;
                                    if (GetInt(obj[6], ref isvoid))
                                    {
                                        cyl.startPt = pt1 + v1 * lb;
                                        cyl.endPt = pt1 + v1 * ub;
                                        cyl.Radius = rad;
                                        cyl.bIsVoid = isvoid == 1 ? true : false;
                                        cyl._surfaceType = SurfaceType.Cylinder;
                                        brep.AddToCylinders(cyl);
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
        /// Six points in entries 1 to 6 define two arcs through three points each, the first three
        /// and the last three; entry 7 is the void flag. Only solid records, with flag 0, are
        /// added. A void half cylinder is read and then dropped.
        /// </summary>
        private static void AddHalfCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddHalfCylinder,{x,y,z},{x,y,z},{x,y,z},{x,y,z},{x,y,z},{x,y,z},isvoid,surfacetype

            try
            {
                IFCHalfCylinder ifcyl = new IFCHalfCylinder();
                List<Curve3d> curveObjects = new List<Curve3d>();
                Point3d p1 = Point3d.Origin;
                Point3d p2 = Point3d.Origin;
                Point3d p3 = Point3d.Origin;
                Point3d p4 = Point3d.Origin;
                Point3d p5 = Point3d.Origin;
                Point3d p6 = Point3d.Origin;
                if (GetPoint(obj[1], ref p1))
                {
                    if (GetPoint(obj[2], ref p2))
                    {
                        if (GetPoint(obj[3], ref p3))
                        {
                            if (GetPoint(obj[4], ref p4))
                            {
                                if (GetPoint(obj[5], ref p5))
                                {
                                    if (GetPoint(obj[6], ref p6))
                                    {
                                        int isvoid = 0;
                                        if (GetInt(obj[7], ref isvoid))
                                        {
                                            if (isvoid == 0)
                                            {
                                                CircularArc3d arc1 = new CircularArc3d(p1, p2, p3);
                                                CircularArc3d arc2 = new CircularArc3d(p4, p5, p6);
                                                ifcyl._curves.Add(arc1);
                                                ifcyl._curves.Add(arc2);
                                                ifcyl._surfaceType = SurfaceType.HalfCylinder;
                                                brep.AddToHalfCylinders(ifcyl);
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
        /// Entries 1 to 9 are the base centre, apex, half angle, lower bound, axis, reference axis,
        /// length, radius and void flag. The half angle is the only unscaled number, and both axes
        /// are normalised. Every entry must parse or no cone is added.
        /// </summary>
        private static void AddCone(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddCone,{x,y,z},{x,y,z},halfangle,lowerbound,Axis,RefAxis,Length,radius,isvoid,surfacetype
            try
            {
                IFCCone co = new IFCCone();
                Point3d bpt = Point3d.Origin;
                if (GetPoint(obj[1], ref bpt))
                {
                    co.BaseCenter = bpt;
                    Point3d apt = Point3d.Origin;
                    if (GetPoint(obj[2], ref apt))
                    {
                        co.Apex = apt;
                        double halfangle = 0;
                        if (GetDoubleNoScale(obj[3], ref halfangle))
                        {
                            co.HalfAngle = halfangle;
                            double lb = 0;
                            if (GetDouble(obj[4], ref lb))
                            {
                                co.LowerBound = lb;
                                Vector3d Axis = Vector3d.XAxis;
                                if (GetVector(obj[5], ref Axis))
                                {
                                    co.AxisOfSymmetry = Axis;
                                    Vector3d Ref = Vector3d.XAxis;
                                    if (GetVector(obj[6], ref Ref))
                                    {
                                        co.ReferenceAxis = Ref;
                                        double length = 0;
                                        if (GetDouble(obj[7], ref length))
                                        {
                                            double radius = 0;
                                            if (GetDouble(obj[8], ref radius))
                                            {
                                                int iisvoid = 0;
                                                if (GetInt(obj[9], ref iisvoid))
                                                {
                                                    co.bIsVoid = iisvoid == 1 ? true : false;
                                                    co.Radius = radius;
                                                    co.Length = length;
                                                    var dist = co.Apex.DistanceTo(co.BaseCenter);
                                                    co._surfaceType = SurfaceType.Cone;
                                                    brep.AddToCones(co);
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
        /// Entries 1 to 9 are the centre, two angles, major radius, minor radius, symmetry axis,
        /// reference axis, lemon flag and void flag. The two angles are not scaled; the radii are.
        /// Any non-zero lemon flag sets IsLemon, while only 1 sets bIsVoid.
        /// </summary>
        private static void AddTorus(StringCollection obj, ref BrepSimpleClone brep)
        {
            //"AddTorus,{x,y,z},ds21,ds22,majorad,minorad,axis,refaxsis,isLemon,isvoid,surfacetype


            try
            {
                IFCTorus tor = new IFCTorus();
                Point3d c = Point3d.Origin;
                if (GetPoint(obj[1], ref c))
                {
                    tor.Center = c;
                    double ds21 = 0;
                    if (GetDoubleNoScale(obj[2], ref ds21))
                    {
                        tor.ds21 = ds21;
                        double ds22 = 0;
                        if (GetDoubleNoScale(obj[3], ref ds22))
                        {
                            tor.ds22 = ds22;
                            double majorrad = 0;
                            if (GetDouble(obj[4], ref majorrad))
                            {
                                tor.MajorRadius = majorrad;
                                double minorrad = 0;
                                if (GetDouble(obj[5], ref minorrad))
                                {
                                    tor.MinorRadius = minorrad;
                                    Vector3d symma = Vector3d.XAxis;
                                    if (GetVector(obj[6], ref symma))
                                    {
                                        tor.AxisOfSymmetry = symma;
                                        Vector3d refa = Vector3d.XAxis;
                                        if (GetVector(obj[7], ref refa))
                                        {
                                            int islemon = 0;
                                            if (GetInt(obj[8], ref islemon))
                                            {
                                                int iisvoid = 0;
                                                if (GetInt(obj[9], ref iisvoid))
                                                {
                                                    tor.bIsVoid = iisvoid == 1 ? true : false;
                                                    tor.IsLemon = islemon == 0 ? false : true;
                                                    tor.ReferenceAxis = refa;
                                                    tor.FullTorus = true;
                                                    // Reads brep._plnt, so the part must be attached
                                                    // before parsing. A part whose ExtendedType is ELBOW
                                                    // gets a partial torus; all others get a full one. A
                                                    // null part or null ExtendedType makes this throw;
                                                    // the catch swallows it and the torus is not added.
                                                    if (brep._plnt.ExtendedType.Equals("ELBOW") == true)
                                                        tor.FullTorus = false;

                                                    tor._surfaceType = SurfaceType.Torus;
                                                    Autodesk.AutoCAD.Geometry.Vector3d dirVector = tor.ReferenceAxis;
                                                    Autodesk.AutoCAD.Geometry.Vector3d normVector = tor.AxisOfSymmetry;

                                                    CircularArc3d pCircularArc = new CircularArc3d(tor.Center, normVector, dirVector, tor.MajorRadius, tor.ds21, tor.ds22);
                                                    Point3d pt1 = pCircularArc.StartPoint;
                                                    Point3d pt2 = pCircularArc.EndPoint;
                                                    var vpt1 = (pt1 - tor.Center).GetNormal();
                                                    var vpt2 = (pt2 - tor.Center).GetNormal();
                                                    tor.Angle = ds21;
                                                    brep.AddToToruses(tor);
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
        /// Entries 1 to 7 are two centres, two normals, two radii and a void flag. Each end becomes
        /// a full circle built from its centre, normal and radius, and the pair is stored as an
        /// IFCHalfCylinder marked _isReducer. As in AddHalfCylinder, only records with flag 0 are
        /// added. The caller requires exactly nine entries, and entry 8 is not read here.
        /// </summary>
        private static void AddEccReducer(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder ifcyl = new IFCHalfCylinder();
                ifcyl._isReducer = true;
                List<Curve3d> curveObjects = new List<Curve3d>();
                Point3d p1 = Point3d.Origin;
                Point3d p2 = Point3d.Origin;
                if (GetPoint(obj[1], ref p1))
                {
                    if (GetPoint(obj[2], ref p2))
                    {
                        Vector3d normal1 = Vector3d.XAxis;
                        Vector3d normal2 = Vector3d.XAxis;
                        if (GetVector(obj[3], ref normal1))
                        {
                            if (GetVector(obj[4], ref normal2))
                            {
                                double radius1 = 0;
                                double radius2 = 0;
                                if (GetDouble(obj[5], ref radius1))
                                {
                                    if (GetDouble(obj[6], ref radius2))
                                    {
                                        int isvoid = 0;
                                        if (GetInt(obj[7], ref isvoid))
                                        {
                                            if (isvoid == 0)
                                            {
                                                CircularArc3d arc1 = new CircularArc3d(p1, normal1, radius1);
                                                CircularArc3d arc2 = new CircularArc3d(p2, normal2, radius2);
                                                ifcyl._curves.Add(arc1);
                                                ifcyl._curves.Add(arc2);
                                                ifcyl._surfaceType = SurfaceType.HalfCylinder;
                                                brep.AddToHalfCylinders(ifcyl);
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
        /// Entries are the centre, the normal and the scaled radius; the normal is normalised and
        /// not scaled. The circle is added to brep._curves only when all three parse.
        /// </summary>
        private static void AddCircle(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddCircle,{x,y,z},{x,y,z},r
            try
            {
                CECircle ceObject = new CECircle();
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(obj[1], ref pt1))
                {
                    Vector3d norm = Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        double rad = 0;
                        if (GetDouble(obj[3], ref rad))
                        {
                            ceObject.Center = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                            ceObject.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                            ceObject.Radius = rad;
                            brep._curves.Add(ceObject);

                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Two points become one line segment in brep._curves. If either point fails to parse,
        /// nothing is added.
        /// </summary>
        private static void AddLine(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddLine,{x,y,z},{x,y,z}
            try
            {
                CELine ceObject = new CELine();
                Point3d pt1 = Point3d.Origin;
                Point3d pt2 = Point3d.Origin;
                if (GetPoint(obj[1], ref pt1))
                {
                    if (GetPoint(obj[2], ref pt2))
                    {
                        ceObject.StartPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                        ceObject.EndPt = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                        brep._curves.Add(ceObject);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Entries are a first point, a normal, a radius and then two more points. The three points
        /// go to Pt1, Pt2 and Pt3 in that order, all scaled, and the radius is stored as
        /// CalculatedRadius.
        /// </summary>
        private static void AddArc(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddArc,{x,y,z},normal,radius,{x,y,z},{x,y,z}
            try
            {
                CEArc ceObject = new CEArc();
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(obj[1], ref pt1))
                {
                    ceObject.Pt1 = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                    Vector3d norm = Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        ceObject.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                        double rad = 0;
                        if (GetDouble(obj[3], ref rad))
                        {
                            Point3d sp = Point3d.Origin;
                            Point3d ep = Point3d.Origin;
                            if (GetPoint(obj[4], ref sp))
                            {
                                if (GetPoint(obj[5], ref ep))
                                {
                                    ceObject.Pt2 = new PointXYZ(sp.X, sp.Y, sp.Z);
                                    ceObject.Pt3 = new PointXYZ(ep.X, ep.Y, ep.Z);
                                    ceObject.CalculatedRadius = rad;
                                    brep._curves.Add(ceObject);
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
        /// Reads a run of LINE and ARC segments, each keyword followed by its own entries: two
        /// points for LINE, and for ARC five entries in the same order as AddArc. A segment with
        /// too few entries left ends the loop. Entries that are neither keyword are stepped over.
        /// </summary>
        private static void AddPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddPolyline,LINE,{x,y,z},{x,y,z},ARC,{x,y,z},normal,radius,{x,y,z},{x,y,z}
            try
            {

                for (int j = 1; j < obj.Count; j++)
                {
                    if (obj.Count <= j)
                        break;
                    string type = obj[j];
                    if (type.Equals("LINE"))
                    {
                        if (obj.Count <= j + 2)
                            break;
                        CELine ceObject = new CELine();
                        Point3d pt1 = Point3d.Origin;
                        Point3d pt2 = Point3d.Origin;
                        if (GetPoint(obj[j + 1], ref pt1))
                        {
                            if (GetPoint(obj[j + 2], ref pt2))
                            {
                                ceObject.StartPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                                ceObject.EndPt = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                                brep._curves.Add(ceObject);
                            }
                        }
                        // Together with the loop's j++, this moves past the line's two points to
                        // the next keyword.
                        j = j + 2;
                    }
                    else if (type.Equals("ARC"))
                    {
                        if (obj.Count <= j + 5)
                            break;
                        CEArc ceObject = new CEArc();
                        Point3d pt1 = Point3d.Origin;
                        if (GetPoint(obj[j + 1], ref pt1))
                        {
                            ceObject.Pt1 = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                            Vector3d norm = Vector3d.XAxis;
                            if (GetVector(obj[j + 2], ref norm))
                            {
                                ceObject.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                                double rad = 0;
                                if (GetDouble(obj[j + 3], ref rad))
                                {
                                    Point3d sp = Point3d.Origin;
                                    Point3d ep = Point3d.Origin;
                                    if (GetPoint(obj[j + 4], ref sp))
                                    {
                                        if (GetPoint(obj[j + 5], ref ep))
                                        {
                                            ceObject.Pt2 = new PointXYZ(sp.X, sp.Y, sp.Z);
                                            ceObject.Pt3 = new PointXYZ(ep.X, ep.Y, ep.Z);
                                            ceObject.CalculatedRadius = rad;
                                            brep._curves.Add(ceObject);
                                        }
                                    }
                                }
                            }
                        }
                        // With the loop's j++, this lands on the arc's last point, which matches
                        // neither keyword and is stepped over. Example: POLYLINE, LINE, a, b, ARC,
                        // c, n, r, s, e. LINE at 1 reads 2 and 3; ARC at 4 reads 5 to 9; j then
                        // passes through 9 to 10, and the loop ends.
                        j = j + 4;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Turns consecutive points into line segments: n points give n-1 lines, the i-th joining
        /// points i and i+1. A point that fails to parse drops both segments that touch it; the
        /// other segments are still added.
        /// </summary>
        private static void Add3dPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            //"AddPolyline, {x,y,z},{x,y,z}
            try
            {

                for (int j = 1; j < obj.Count - 1; j++)
                {
                    string s1 = obj[j];
                    string s2 = obj[j + 1];
                    CELine ceObject = new CELine();
                    Point3d pt1 = Point3d.Origin;
                    Point3d pt2 = Point3d.Origin;
                    if (GetPoint(s1, ref pt1))
                    {
                        if (GetPoint(s2, ref pt2))
                        {
                            ceObject.StartPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                            ceObject.EndPt = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                            brep._curves.Add(ceObject);
                        }
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Entries 1 to 6 are the centre, normal, major radius, minor radius, major axis direction
        /// and minor axis direction. The radii are scaled. The three directions are normalised and
        /// not scaled, and the two axes are stored as PointXYZ values.
        /// </summary>
        private static void AddEllipse(StringCollection obj, ref BrepSimpleClone brep)
        {
            //AddEllipse,{x,y,z},{x,y,z},major,minor,{x,y,z},{x,y,z}
            try
            {
                CEEllipse ceObject = new CEEllipse();
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(obj[1], ref pt1))
                {
                    Vector3d norm = Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        double major = 0;
                        double minor = 0;
                        if (GetDouble(obj[3], ref major))
                        {
                            if (GetDouble(obj[4], ref minor))
                            {
                                ceObject.Center = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                                ceObject.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                                Vector3d vecMa = Vector3d.XAxis;
                                if (GetVector(obj[5], ref vecMa))
                                {
                                    Vector3d vecmi = Vector3d.XAxis;
                                    if (GetVector(obj[6], ref vecmi))
                                    {
                                        ceObject.MajorAxis = new PointXYZ(vecMa.X, vecMa.Y, vecMa.Z);
                                        ceObject.MinorAxis = new PointXYZ(vecmi.X, vecmi.Y, vecmi.Z);
                                        ceObject.MajorRadius = major;
                                        ceObject.MinorRadius = minor;
                                        brep._curves.Add(ceObject);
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
        /// Parses one entity's exploded records into brep. Each record is a StringCollection whose
        /// first entry is a tag; the tag and the record's entry count choose the builder, and a
        /// record that matches no rule is ignored. The counts guard the indexes each builder reads:
        /// for example, a CIRCLE record must have exactly four entries, namely the tag, centre,
        /// normal and radius. The builders catch their own errors, so one bad record does not stop
        /// the rest.
        /// </summary>
        public static void AddToAllBreps(List<StringCollection> objData, ref BrepSimpleClone brep)
        {
            for (int j = 0; j < objData.Count; j++)
            {
                StringCollection obj = objData[j];

                // Empty records are skipped before obj[0] is read.
                if ((int)obj.Count > 0)
                {
                    if (obj[0].Equals("PLANE"))
                    {
                        AddPlane(obj, ref brep);
                    }
                    else if (obj[0].Equals("SPHERE") && (int)obj.Count > 3)
                    {
                        AddSphere(obj, ref brep);
                    }
                    else if (obj[0].Equals("CYLINDER") && (int)obj.Count > 6)
                    {
                        AddCylinder(obj, ref brep);
                    }
                    else if (obj[0].Equals("HALFCYLINDER") && (int)obj.Count == 8)
                    {
                        AddHalfCylinder(obj, ref brep);
                    }
                    else if (obj[0].Equals("CONE") && (int)obj.Count > 9)
                    {
                        AddCone(obj, ref brep);
                    }
                    else if (obj[0].Equals("TORUS") && (int)obj.Count >= 9)
                    {
                        AddTorus(obj, ref brep);
                    }
                    else if (obj[0].Equals("ECCREDUCER") && (int)obj.Count == 9)
                    {
                        AddEccReducer(obj, ref brep);
                    }
                    else if (obj[0].Equals("CIRCLE") && (int)obj.Count == 4)
                    {
                        AddCircle(obj, ref brep);
                    }
                    else if (obj[0].Equals("LINE") && (int)obj.Count == 3)
                    {
                        AddLine(obj, ref brep);
                    }
                    else if (obj[0].Equals("ARC") && (int)obj.Count == 6)
                    {
                        AddArc(obj, ref brep);
                    }
                    else if (obj[0].Equals("POLYLINE") && (int)obj.Count >= 4)
                    {
                        AddPolyline(obj, ref brep);
                    }
                    else if (obj[0].Equals("3DPOLYLINE") && (int)obj.Count >= 3)
                    {
                        Add3dPolyline(obj, ref brep);

                    }
                    else if (obj[0].Equals("ELLIPSE") && (int)obj.Count == 7)
                    {
                        AddEllipse(obj, ref brep);
                    }
                    else if (obj[0].Equals("TEXT") && obj.Count >= 6)
                    {
                        // A TEXT record holds a point, a normal, a rotation angle (not scaled),
                        // the text and a scaled height. The stored normal is the Y axis turned by
                        // the rotation about the given normal; for example, a rotation of π/2
                        // about (0,0,1) turns (0,1,0) into (-1,0,0). Text that is blank after
                        // trimming is not added.
                        try
                        {
                            CEText ceText = new CEText();

                            Point3d p1 = Point3d.Origin;
                            Vector3d Normal = Vector3d.ZAxis;
                            if (GetPoint(obj[1], ref p1))
                            {
                                ceText.Point = new PointXYZ(p1.X, p1.Y, p1.Z);
                                if (GetVector(obj[2], ref Normal))
                                {
                                    double rotation = 0;
                                    if (GetAngle(obj[3], ref rotation))
                                    {
                                        double height = 0;
                                        if (GetDouble(obj[5], ref height))
                                        {
                                            ceText.rotation = rotation;
                                            ceText.Text = obj[4];
                                            if (GetDouble(obj[5], ref height))
                                            {
                                                ceText.height = height;
                                                Vector3d newN = (Vector3d.YAxis.RotateBy(rotation, new Vector3d(Normal.X, Normal.Y, Normal.Z)));
                                                ceText.Normal = new VectorXYZ(newN.X, newN.Y, newN.Z);
                                                if (ceText.Text.Trim().Length > 0)
                                                    brep.Texts.Add(ceText);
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
                    else if (obj[0].Contains("TESSELLATE"))
                    {
                        // Any tag that contains TESSELLATE starts a tessellation. Entries with
                        // three comma parts are points collected into the current group; an entry
                        // with exactly one '=' closes the group and starts a new one. Points after
                        // the last such entry are not kept. Example: tag, p1, p2, p3, "k=v" gives
                        // one group of three points, and a separator before any point adds an
                        // empty group.
                        try
                        {
                            IFCTessellate tes = new IFCTessellate();
                            Point3d pt1 = Point3d.Origin;
                            List<Point3d> ptList = new List<Point3d>();
                            for (int j1 = 1; j1 < obj.Count; j1++)
                            {
                                string comp = obj[j1];
                                var compArray = comp.Split('=');
                                if (compArray.Length == 2)
                                {
                                    tes._AllPoints.Add(ptList);
                                    ptList = new List<Point3d>();
                                    continue;
                                }
                                var array = comp.Split(',');
                                if (array != null && array.Length == 3)
                                {
                                    if (GetPoint(comp, ref pt1))
                                    {
                                        ptList.Add(pt1);
                                    }
                                }
                            }
                            // A record that closed no group adds nothing to brep.
                            if (tes._AllPoints.Count > 0)
                                brep._tesselates.Add(tes);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses with the invariant culture, as ConvertToDouble does, but neither scales nor rounds.
        /// </summary>
        private static bool GetAngle(string s, ref double d)
        {
            double x;
            // On failure, d is left unchanged and the TEXT record that asked is dropped.
            if (Double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
            {
                d = x;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts one Advance Steel model body to flat planes. With UsePolyFaces, the first three
        /// points of every poly face are gathered into a single plane that goes into ifccys, and
        /// brep is not touched. Otherwise each face becomes its own plane added directly to brep,
        /// and ifccys stays empty. In ProgressAllObjectIds, a non-empty cys therefore means the
        /// poly-face path ran.
        /// </summary>
        public static void AddOneModelBody(ModelBody modelbody, ref List<IFCFlatPlane> ifccys, ref BrepSimpleClone brep)
        {
            if (modelbody.UsePolyFaces == true)
            {
                var _polyLineFace = modelbody.PolyFaces;
                IFCFlatPlane plane = new IFCFlatPlane();
                for (int j = 0; j < _polyLineFace.Count; j++)
                {
                    // Only indexes 0 to 2 of each face are read, so each poly face is treated as a
                    // triangle. A face with fewer points throws, and this method does not catch
                    // it.
                    for (int i = 0; i < 3; i++)
                    {
                        Point3d newN = new Point3d(_polyLineFace[j][i].X, _polyLineFace[j][i].Y, _polyLineFace[j][i].Z);
                        plane._points.Add(new PointXYZ(newN.X, newN.Y, newN.Z));
                    }
                    plane._surfaceType = SurfaceType.Plane;
                }
                ifccys.Add(plane);
            }
            else
            {
                Autodesk.AdvanceSteel.Geometry.Point3d[] vertexes = modelbody.vertices;
                Autodesk.AdvanceSteel.Modeler.ModelerBody.FaceInfo[] faces = modelbody.faces;

                if (faces != null)
                {
                    for (int i = 0; i < faces.Length; i++)
                    {
                        IFCFlatPlane plane = new IFCFlatPlane();
                        Autodesk.AdvanceSteel.Modeler.ModelerBody.FaceInfo fi = faces[i];
                        var outerContour = fi.OuterContour;

                        // Outer contour entries are indexes into vertexes, and the inner loop
                        // finds each index. Points therefore follow contour order, and an index
                        // outside the array adds nothing. Example: contour {0,2,3} adds vertices
                        // 0, 2 and 3 in that order.
                        for (int j = 0; j < outerContour.Length; j++)
                        {
                            for (int k = 0; k < vertexes.Length; k++)
                            {
                                if (outerContour[j] == k)
                                {
                                    Point3d newN = new Point3d(vertexes[k].x, vertexes[k].y, vertexes[k].z);
                                    plane._points.Add(new PointXYZ(newN.X, newN.Y, newN.Z));
                                }
                            }
                        }
                        plane._surfaceType = SurfaceType.Plane;
                        var inner = fi.InnerContours;
                        if (inner != null)
                        {

                            // Each inner contour becomes a hole loop in _innerpoints, resolved the
                            // same way. A loop whose indexes all miss is not added.
                            for (int m = 0; m < inner.Length; m++)
                            {
                                List<PointXYZ> pInner = new List<PointXYZ>();
                                var thingie = inner[m];
                                for (int j = 0; j < thingie.Length; j++)
                                {
                                    for (int k = 0; k < vertexes.Length; k++)
                                    {
                                        if (thingie[j] == k)
                                        {
                                            Point3d newN = new Point3d(vertexes[k].x, vertexes[k].y, vertexes[k].z);
                                            pInner.Add(new PointXYZ(newN.X, newN.Y, newN.Z));
                                        }
                                    }
                                }
                                if (pInner.Count > 0)
                                    plane._innerpoints.Add(pInner);
                            }
                        }
                        brep.AddToPlanes(plane);
                    }
                }
            }
        }


        /// <summary>
        /// Explodes one entity with MgExplodedSolids and adds a single BrepSimpleClone holding all
        /// its parsed records, or nothing if the explode gives no records. Colours are taken first
        /// when EllaVioGV._ShowColor is set. ExplodeSolid gets the unit multiplier, the minimum
        /// area and, from plnt, the class name, block flag, translation and insulation diameter.
        /// ConvertFromMgdClass5 then returns the result as groups of tagged string records for
        /// AddToAllBreps.
        /// </summary>
        public static void Tesselate(MgExplodedSolids mgExplode, Transaction acTrans, ref Plant3DPartData plnt, ObjectId id, ref List<BrepSimpleClone> _AllBreps, bool bExportMesh)
        {

            int count = 0;
            if (EllaVioGV._ShowColor == true)
            {
                Entity acadEnt = (Entity)acTrans.GetObject(id, OpenMode.ForRead, false, true);

                if (acadEnt.Color != null)
                {
                    SetColor(acadEnt, ref plnt, acTrans);
                }

            }
            count = 0;
            
            

            StringCollection entNames = new StringCollection();
            {

                int mNumFaces = 1;
                // bExportMesh is set to true here, so the value passed by the caller does not
                // reach ExplodeSolid.
                bExportMesh = true;
                bool bNormalsOutside = true;
                int iEllipCylinder = 1;
                bool shrink = false;

                List<int> iVoidList = new List<int>();
                if (mNumFaces != 0)
                {
                    StringCollection dataCollect = new StringCollection();
                    mgExplode.ExplodeSolid(id, EllaVioCurrentGlobalVars.UnitMultiplier(), plnt.PnPClassName, 1000, EllaVioGV._MinArea, ref entNames, bExportMesh, bNormalsOutside, iEllipCylinder, shrink, plnt.IsBlock, plnt.Mat.Translation, out dataCollect, false, -1, plnt.InsulationDiameter,out iVoidList);
                    List<List<StringCollection>> strcoll = new List<List<StringCollection>>();
                    mgExplode.ConvertFromMgdClass5(ref strcoll);
                    // No records means no brep at all for this entity, not an empty one.
                    if (strcoll.Count == 0)
                        return;

                    count = 0;
                    // A single brep collects every group, so each entity yields at most one entry
                    // in _AllBreps.
                    BrepSimpleClone brep = new BrepSimpleClone();
                    for (int j = 0; j < strcoll.Count; j++)
                    {
                        var stringCollect = strcoll[j];
                        if (stringCollect.Count == 0)
                            continue;
                        brep.iEllipCylinder = iEllipCylinder;
                        brep.entNames = entNames;
                        // Set before parsing: AddTorus reads the part's ExtendedType.
                        brep._plnt = plnt;
                        AddToAllBreps(stringCollect, ref brep);
                        count += stringCollect.Count;
                    }
                    _AllBreps.Add(brep);
                    count++;
                }
            }
        }

        /// <summary>
        /// In Tabbed mode with custom sets loaded, appends key and val once if any property in any
        /// set is named key, compared case-sensitively. The first match returns, so a key listed in
        /// several sets is still added only once. In other modes, or with no sets, nothing is
        /// added.
        /// </summary>
        public static void SetCheckedProp(ref List<string> propKeys, ref List<string> propValues, string parent, string key, string val)
        {
            if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed && EllaVioGV._customProps.Count > 0)
            {
                foreach (CustomizedProps props in EllaVioGV._customProps)
                {
                    foreach (PropData p2 in props._PropData)
                    {
                        if (p2.Property.Equals(key))
                        {
                            propKeys.Add(key);
                            propValues.Add(val);
                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns every id into BrepSimpleClone entries inside one document lock and one
        /// transaction, moving the status-bar meter as it goes. GetASData decides the route. When
        /// it returns true, the id is filtered by class and state and is then either tessellated,
        /// if it is a working plane to export, or built from plnt.modelbodies. Otherwise the id is
        /// tessellated only when EllaVioGV._bIncludeAcadEntities is set. A failure on one id skips
        /// only that id; a failure outside the loop returns null instead of a partial list.
        /// </summary>
        public static List<BrepSimpleClone> ProgressAllObjectIds(ObjectIdCollection _allids)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                List<BrepSimpleClone> _AllBreps = new List<BrepSimpleClone>();
                int numofSteps = _allids.Count;
                int i = 0;
                bool bExportMesh = false;
                // A single MgExplodedSolids is shared by every Tesselate call and disposed at the
                // end.
                using (MgExplodedSolids mgExplode = new MgExplodedSolids())
                {
                    using (DocumentLock lck = doc.LockDocument())
                    {
                        // The transaction is never committed, so ending the using block aborts it
                        // and nothing written through it is kept.
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            IFCoutGrid myGrid = new IFCoutGrid();
                            acedSetStatusBarProgressMeter("Processing... " + _allids.Count.ToString() + " Entities", 0, _allids.Count);
                            foreach (ObjectId id in _allids)
                            {
                                acedSetStatusBarProgressMeterPos(i);
                                try
                                {
                                    // Cleared before GetASData so that a value left by the
                                    // previous entity cannot stop this one from getting a brep.
                                    EllaVioGV.HolesWasTesselated = false;
                                    Plant3DPartData plnt = new Plant3DPartData();
                                    bool isAS = GetASData(id, ref plnt, acTrans, ref myGrid, mgExplode, ref _AllBreps);
                                    if (isAS)
                                    {
                                        // An erased or null id is dropped here only when it is
                                        // also not well behaved; the validity and residency test
                                        // below catches the rest.
                                        if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
                                        {
                                            if (id.IsWellBehaved == false)
                                            { continue; }
                                        }
                                      
                                       if (id.IsValid == false || id.IsResident == false)
                                        {
                                            continue;
                                        }

                                        // Annotation-like classes are never exported: viewports,
                                        // text, multiline text, points, leaders and any class name
                                        // that contains Dimension or AcDbHelix.
                                        if (id.ObjectClass.Name.Equals("AcDbViewport") || id.ObjectClass.Name.Equals("AcDbMText") || id.ObjectClass.Name.Equals("AcDbText") || id.ObjectClass.Name.Equals("AcDbPoint") || id.ObjectClass.Name.Contains("Dimension") || id.ObjectClass.Name.Contains("AcDbHelix") || id.ObjectClass.Name.Equals("AcDbLeader"))
                                        {
                                            continue;
                                        }

                                        // ASTGRID objects are skipped unless grids are exported.
                                        // When they are exported, GenerateIFC later reads their
                                        // Features as grid lines.
                                        if (id.ObjectClass.Name.ToUpper().Equals("ASTGRID") == true && EllaVioGV.ExportGRID == false)
                                        {
                                            continue;
                                        }
                                        plnt.IsPlant3d = false;
                                        plnt.IsStructural = false;
                                        string category = id.ObjectClass.Name;
                                        plnt.IsStructural = true;
                                        // A working-plane representation is tessellated only when
                                        // EllaVioGV.ExportWP is set. With the flag off, it falls
                                        // through to the model-body route below.
                                        if (category.ToUpper().Equals("ASTWORKINGPLANEREPR") == true && EllaVioGV.ExportWP == true)
                                        {
                                            bExportMesh = false;
                                            Tesselate(mgExplode, acTrans, ref plnt, id, ref _AllBreps, bExportMesh);

                                        }
                                        else
                                        {
                                            if (EllaVioGV.HolesWasTesselated == false)
                                            {
                                                BrepSimpleClone brep1 = new BrepSimpleClone();
                                                try
                                                {
                                                    // With one body, a poly-face result replaces
                                                    // brep1._planes, while face-by-face planes were
                                                    // already added to brep1 by AddOneModelBody. With
                                                    // several bodies, each poly-face list becomes one
                                                    // entry of _Multiplanes. An empty non-null body list
                                                    // skips the id with no brep, whereas a null list
                                                    // still adds a brep that carries plnt and no
                                                    // geometry.
                                                    if (plnt.modelbodies != null)
                                                    {
                                                        if (plnt.modelbodies.Count == 1)
                                                        {
                                                            List<IFCFlatPlane> cys = new List<IFCFlatPlane>();
                                                            AddOneModelBody(plnt.modelbodies[0], ref cys, ref brep1);
                                                            if (cys.Count > 0)
                                                            {

                                                                brep1._planes = cys;
                                                            }
                                                        }
                                                        else if (plnt.modelbodies.Count > 0)
                                                        {
                                                            for (int j = 0; j < plnt.modelbodies.Count; j++)
                                                            {
                                                                List<IFCFlatPlane> cys = new List<IFCFlatPlane>();
                                                                AddOneModelBody(plnt.modelbodies[j], ref cys, ref brep1);
                                                                if (cys.Count > 0)
                                                                {
                                                                    brep1._Multiplanes.Add(cys);
                                                                }
                                                            }
                                                        }
                                                        else
                                                            continue;
                                                    }
                                                    brep1._plnt = plnt;

                                                    _AllBreps.Add(brep1);
                                                }
                                                catch
                                                {

                                                }

                                            }
                                        }
                                        i++;
                                    }
                                    else //nonspecific entity
                                    {
                                        if (EllaVioGV._bIncludeAcadEntities == true)
                                        {
                                            bExportMesh = false;
                                            Tesselate(mgExplode, acTrans, ref plnt, id, ref _AllBreps, bExportMesh);

                                        }
                                    }
                                }
                                catch (System.Exception )
                                {

                                }
                                i++;
                            }
                            acedRestoreStatusBar();
                        }
                    }
                }
                return _AllBreps;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Before an entity is written, sends the writer the current property mode and a copy of
        /// the custom sets filtered for one class. Every set is passed on, even when none of its
        /// properties match. Within each set, only properties whose ClassName equals stype
        /// (ignoring case) or is USER ATTRIBUTES are kept. Example: with stype BEAM, properties of
        /// class Beam or BEAM are kept and those of class PLATE are dropped.
        /// </summary>
        private static void SetCustomProps(ref IfcUtils.EntryPoint _IfcUtils, ref string stype)
        {

            IFCoutCommon.ExportedPropertyMode mode = IFCoutCommon.ExportedPropertyMode.Component;
            // Modes other than Standard and Tabbed map to Component.
            if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Standard)
            {
                mode = IFCoutCommon.ExportedPropertyMode.Standard;
            }
            else if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed)
            {
                mode = IFCoutCommon.ExportedPropertyMode.Tabbed;
            }
            _IfcUtils.SetExportedPropertyMode(mode);
            List<IFCoutCommon.CustomizedProps> custom = new List<IFCoutCommon.CustomizedProps>();
            foreach (CustomizedProps cPr in EllaVioGV._customProps)
            {
                IFCoutCommon.CustomizedProps tempProps = new IFCoutCommon.CustomizedProps();
                tempProps.Name = cPr.Name;
                tempProps.OrignalName = cPr.OrignalName;
                List<IFCoutCommon.PropData> tp = new List<IFCoutCommon.PropData>();
                foreach (PropData p in cPr._PropData)
                {

                    if (stype.ToUpper().Equals(p.ClassName.ToUpper()) || p.ClassName.ToUpper().Equals("USER ATTRIBUTES"))
                    {
                        IFCoutCommon.PropData pr = new IFCoutCommon.PropData();
                        pr.Property = p.Property;
                        pr.ModifiedProperty = p.ModifiedProperty;
                        pr.ClassName = p.ClassName;
                        tp.Add(pr);
                        // A set with at least one match goes to this entity whatever tag the writer
                        // gives it: a beam is written as a COLUMN, BRACE ... after its role.
                        tempProps.OrignalName = "ALL";
                    }
                }
                tempProps._PropData = tp;
                custom.Add(tempProps);
            }
            _IfcUtils.SetcustomProps(custom);
        }

       
        /// <summary>
        /// Writes the breps to _filename through a new IFCoutCommon EntryPoint set up with the
        /// chosen release, the colour flag and the IFC unit, then creates the file. Grid lines are
        /// sent first, then each brep, with custom property sets refreshed per brep in Tabbed mode.
        /// A brep that fails to write is skipped. Returns true and sets iCount from the writer only
        /// when the file was created; otherwise iCount is unchanged.
        /// </summary>
        public static bool GenerateIFC(string _filename, List<BrepSimpleClone> _AllBreps, ref int iCount, bool isQuazi)
        {
            // Any release other than the three handled below is written as IFC2x3.
            IFCoutCommon.IFCVersion rele = IFCoutCommon.IFCVersion.IFC2x3;
            if (EllaVioGV._ReleaseVersion == ReleaseVersion.IFC2x3)
            {
                rele = IFCoutCommon.IFCVersion.IFC2x3;
            }
            else if (EllaVioGV._ReleaseVersion == ReleaseVersion.IFC4)
            {
                rele = IFCoutCommon.IFCVersion.IFC4;
            }
            else if (EllaVioGV._ReleaseVersion == ReleaseVersion.IFC2x2)
            {
                rele = IFCoutCommon.IFCVersion.IFC2x2;
            }
            // _IFCUnits is cast to the writer's own IFCUnits enum by numeric value, so the values
            // of the two enums must correspond.
            IfcUtils.EntryPoint _IfcUtils = new IfcUtils.EntryPoint(1, _filename, rele, EllaVioGV._ShowColor, (IfcUtils.IFCUnits)EllaVioCurrentGlobalVars._IFCUnits);
            _IfcUtils.SetNumOFEntities(_AllBreps.Count);
            _IfcUtils.SetExportLayer(false);
            _IfcUtils.SetExportWithValueOnly(EllaVioGV.ExportPropWithValues);
            int j = 0;
            acedSetStatusBarProgressMeter("Writing to IFC... " + _AllBreps.Count.ToString() + " Entities", 0, _AllBreps.Count);

            // Grid features are split by direction: a line parallel to the X axis counts as
            // horizontal and any other line as vertical. Example: (0,0,0) to (10,0,0) is
            // horizontal; (0,0,0) to (0,5,0) is vertical. Only breps whose class name is ASTGRID,
            // ignoring case, are read.
            if (EllaVioGV.ExportGRID)
            {
                List<Feature> h_List = new List<Feature>();
                List<Feature> v_List = new List<Feature>();
                foreach (var b in _AllBreps)
                {
                    if (b._plnt.PnPClassName.ToUpper().Equals("ASTGRID"))
                    {
                        foreach (var f in b._plnt.Features)
                        {
                            var v1 = (f.EndPt - f.StartPt).GetNormal();
                            if (v1.IsParallelTo(Autodesk.AdvanceSteel.Geometry.Vector3d.kXAxis))
                                h_List.Add(f);
                            else
                                v_List.Add(f);
                        }
                    }
                }
                // Nothing is sent to the writer when neither list holds a line.
                if (h_List.Count > 0 || v_List.Count > 0)
                {
                    List<IfcUtils.Feature> ifch_List = new List<IfcUtils.Feature>();
                    List<IfcUtils.Feature> ifcv_List = new List<IfcUtils.Feature>();
                    foreach (var h in h_List)
                    {
                        IfcUtils.Feature f = new IfcUtils.Feature();
                        f.StartPt = new IfcUtils.PointXYZ(h.StartPt.x, h.StartPt.y, h.StartPt.z);
                        f.EndPt = new IfcUtils.PointXYZ(h.EndPt.x, h.EndPt.y, h.EndPt.z);
                        f.Tag1 = h.Tag1;
                        ifch_List.Add(f);
                    }
                    foreach (var h in v_List)
                    {
                        IfcUtils.Feature f = new IfcUtils.Feature();
                        f.StartPt = new IfcUtils.PointXYZ(h.StartPt.x, h.StartPt.y, h.StartPt.z);
                        f.EndPt = new IfcUtils.PointXYZ(h.EndPt.x, h.EndPt.y, h.EndPt.z);
                        f.Tag1 = h.Tag1;
                        ifcv_List.Add(f);
                    }
                    _IfcUtils.SetFeatures(ifch_List, ifcv_List);
                }

            }



            foreach (BrepSimpleClone b in _AllBreps)
            {
                acedSetStatusBarProgressMeterPos(j);
                try
                {
                    // stype is the class name with every occurrence of AST removed, so ASTBEAM
                    // becomes BEAM; SetCustomProps compares it with each property's ClassName.
                    if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed && EllaVioGV._customProps.Count > 0)
                    {
                        string stype = b._plnt.PnPClassName.Replace("AST", "");
                        SetCustomProps(ref _IfcUtils, ref stype);
                    }
                    _IfcUtils.GenerateIFCModel(b, isQuazi);
                    // j counts only the breps written, so after a failure the meter lags behind
                    // the loop.
                    j++;
                }
                catch (System.Exception )
                {

                }
            }
            acedRestoreStatusBar();

            // iCount comes from the writer's own count, not from j or _AllBreps.Count.
            if (_IfcUtils.CreateTheIFCFile())
            {
                iCount = _IfcUtils.Count();
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Gathers every non-erased entity. Ids and colours are added for each one, but
        /// _EntityProps, _marks and _classNames take only those whose properties could be read.
        /// The colour lists therefore follow allids, not _EntityProps.
        /// </summary>
        public static void SetAllEntitiesFull(ref Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids, ref List<Plant3DPartData> _EntityProps,
           ref List<int> reds, ref List<int> blues, ref List<int> greens, ref HashSet<string> _marks, ref HashSet<string> _classNames)
        {
            // Only _EntityProps is cleared. allids, the colour lists and the two sets keep
            // whatever the caller passed in and are appended to.
            _EntityProps.Clear();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult rgSelRes = doc.Editor.SelectAll();
                if (rgSelRes.Status == PromptStatus.OK)
                {

                    SelectionSet selSet = rgSelRes.Value;
                    HashSet<string> OneHList = new HashSet<string>();
                    foreach (SelectedObject rgSelObj in rgSelRes.Value)
                    {
                        if (rgSelObj != null)
                        {
                            if (rgSelObj.ObjectId.IsErased == false && rgSelObj.ObjectId.IsEffectivelyErased == false)
                            {
                                Entity ent = acTrans.GetObject(rgSelObj.ObjectId, OpenMode.ForRead, false, true) as Entity;
                                AddColor(acTrans, ent, ref reds, ref blues, ref greens);
                                allids.Add(rgSelObj.ObjectId);

                                ADSEntity adsentity = new ADSEntity(rgSelObj.ObjectId);

                                Plant3DPartData tempentity = new Plant3DPartData();
                                // Category holds the full DXF name here, with any AST kept, and is
                                // the sort key at the end.
                                tempentity.Category = rgSelObj.ObjectId.ObjectClass.DxfName;
                                tempentity.ObjectId = rgSelObj.ObjectId;


                                if (adsentity.SetEntityProps(acTrans, ref tempentity) == true)
                                {
                                    // The sets collapse repeats, so each mark and class name
                                    // appears once however many entities share it.
                                    _marks.Add(tempentity.Mark);
                                    _classNames.Add(tempentity.PnPClassName);
                                    _EntityProps.Add(tempentity);
                                }
                            }
                        }
                    }
                }
            }
            // OrderBy builds a new list that is assigned to the ref parameter, so the caller's
            // variable sees the sorted list.
            _EntityProps = _EntityProps.OrderBy(x => x.Category).ToList();
        }

        /// <summary>
        /// Fills EllaVioGV._EntityProps with one sample entity per DXF class. Entities that are
        /// not Advance Steel objects are skipped.
        /// </summary>
        public static void SetAllEntities(ref Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            // Only the shared list is cleared; allids and the colour lists are appended to.
            EllaVioGV._EntityProps.Clear();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult rgSelRes = doc.Editor.SelectAll();
                if (rgSelRes.Status == PromptStatus.OK)
                {

                    SelectionSet selSet = rgSelRes.Value;
                    HashSet<string> OneHList = new HashSet<string>();
                    foreach (SelectedObject rgSelObj in rgSelRes.Value)
                    {
                        if (rgSelObj != null)
                        {
                            if (rgSelObj.ObjectId.IsErased == false && rgSelObj.ObjectId.IsEffectivelyErased == false)
                            {
                                // Converts the AutoCAD id to an Advance Steel id through its old
                                // pointer and opens it. This happens before the class is recorded,
                                // so a null result does not use up its DXF class.
                                Autodesk.AdvanceSteel.CADAccess.FilerObject feat = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(Autodesk.AdvanceSteel.CADAccess.DatabaseManager.GetFilerObjectId(new Autodesk.AdvanceSteel.CADLink.Database.ObjectId(rgSelObj.ObjectId.OldIdPtr), false));
                                if (feat == null)
                                    continue;
                                // The DXF class is claimed before the filters below, so the first
                                // entity of a class is the only one tried. If that entity is
                                // excluded or its properties cannot be read, no later entity of
                                // the same class is tried. Its id and colour are added even then.
                                if (OneHList.Add(rgSelObj.ObjectId.ObjectClass.DxfName))
                                {
                                    Entity ent = acTrans.GetObject(rgSelObj.ObjectId, OpenMode.ForRead, false, true) as Entity;
                                    AddColor(acTrans, ent, ref reds, ref blues, ref greens);
                                    allids.Add(rgSelObj.ObjectId);

                                    ADSEntity adsentity = new ADSEntity(rgSelObj.ObjectId);

                                    Plant3DPartData tempentity = new Plant3DPartData();
                                    // Category drops every AST from the DXF name. The
                                    // BLOCKREFERENCEEX, GRID and USERDIALOG categories, and any
                                    // that start with X or HOLE, are left out of the list.
                                    tempentity.Category = rgSelObj.ObjectId.ObjectClass.DxfName.Replace("AST", "");
                                    if (tempentity.Category.Equals("BLOCKREFERENCEEX") || tempentity.Category.Equals("GRID") || tempentity.Category.Equals("USERDIALOG") || tempentity.Category.StartsWith("X") || tempentity.Category.StartsWith("HOLE"))
                                        continue;
                                    // ExtendedType holds the ToString text of the opened Advance
                                    // Steel object.
                                    tempentity.ExtendedType = feat.ToString();

                                    if (adsentity.SetEntityProps(acTrans, ref tempentity) == true)
                                    {
                                        EllaVioGV._EntityProps.Add(tempentity);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            EllaVioGV._EntityProps = EllaVioGV._EntityProps.OrderBy(x => x.Category).ToList();
        }
        /// <summary>
        /// Refreshes EllaVioGV._EntityProps only; the ids and colours collected along the way are
        /// discarded.
        /// </summary>
        internal static void SetStandardProps()
        {
            ObjectIdCollection entids = new ObjectIdCollection();
            List<int> reds = new List<int>();
            List<int> blues = new List<int>();
            List<int> greens = new List<int>();
            SetAllEntities(ref entids, ref reds, ref blues, ref greens);

        }
    }
}
