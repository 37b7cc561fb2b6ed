/*
 * Shows a WPF dialog that gathers IFC export settings and then exports the active AutoCAD drawing.
 * The constructor localizes labels, picks a property-source status text and loads stored switches
 * from EllaVioGV globals and the registry. Window_Loaded proposes an output path next to the
 * drawing and restores the IFC version, while the checkbox handlers write their state straight
 * into globals. OK checks units and path, copies the remaining flags to globals, then DoAcad
 * collects BrepSimpleClone objects by one of three scope modes and passes them, with the release
 * version and path, to GeneralUtils.GenerateIFCCiv.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using EllaVio.HelperClasses;
using EllaVio.Models;
using EllaVioDBX.ExplodedSolids;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EllaVio.Views
{
    public partial class ExportOptionsView : Window
    {
        /// <summary>
        /// Starts as IFC4 to match the combo fallback index 1; IFcFormatcombo_SelectionChanged
        /// overwrites it whenever a version is selected.
        /// </summary>
        private ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        /// <summary>
        /// Passed through unchanged to GenerateIFCCiv in DoAcad.
        /// </summary>
        private bool _isquazi = false;
        /// <summary>
        /// Filled by OKButton_Click before DoAcad runs, so DoAcad always exports to the path
        /// validated in that click.
        /// </summary>
        private string FilePath = "";

        public ExportOptionsView(bool isquazi)
        {
            InitializeComponent();

            this.Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");

            this.Title = "[IFCout] " + EllaVioGV.Translate("Export Options");
            h1.Header = EllaVioGV.Translate("Export File Location");
            h2.Header = EllaVioGV.Translate("Export Options");
            All.Content = EllaVioGV.Translate("All");
            Select.Content = EllaVioGV.Translate("Select");
            Visible.Content = EllaVioGV.Translate("Visible");
            h4.Header = EllaVioGV.Translate("IFC Format");
            OKButton.Content = EllaVioGV.Translate("OK");
            CancelButton.Content = EllaVioGV.Translate("Close");
            browse.Content = EllaVioGV.Translate("Browse...");
            ExportMesh.Content = EllaVioGV.Translate("Export as MESH SURFACES");

            
            // Custom tab properties win only when custom props exist and the mode is Tabbed;
            // otherwise a saved property list is reported, else the default set.
            string Propstatus = "";
            if ((EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0) && (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed))
                Propstatus = EllaVioGV.Translate(" [Custom Tabs Properties are used]");
            else if (EllaVioGV.PropertyList.Count > 0)
                Propstatus = EllaVioGV.Translate(" [Saved Properties are used]");
            else
                Propstatus = EllaVioGV.Translate(" [Default Properties are used]");

            scalfactor.Text = EllaVioGV.Translate("Scale Factor= " + EllaVioCurrentGlobalVars.UnitMultiplier().ToString());
            MoveToOrigin.Content = EllaVioGV.Translate("Move to origin?");
            PropertyStatusLabel.Text = Propstatus;

            _isquazi = isquazi;
           
            // The code only unchecks the box here; when the global is true, the box keeps its
            // state from the markup.
            if (EllaVioGV.m_bExportMesh == false)
                ExportMesh.IsChecked = false;

            ExplodeBlocksCheck.IsChecked = false;
                
            if ( EllaVioGV.bExplodeBlock == true)
                ExplodeBlocksCheck.IsChecked = true;

            string val = "";

            // check if we need to add insulation
            if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref val))
            {
                // The comparison is exact and case-sensitive, so any stored value other than "YES"
                // turns insulation off; a missing key leaves the global untouched.
                if (val.Equals("YES"))
                {
                    EllaVioGV.AddInsulation = true;
                }
                else
                {
                    EllaVioGV.AddInsulation = false;
                }

            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // For a drawing at C:\proj\plan.dwg the proposed path is C:\proj\plan.ifc; any
                // exception here also skips SetInsulationOptions and leaves the path box as it
                // was.
                string path = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;             
                string filenamewithoutExt = System.IO.Path.GetFileNameWithoutExtension(path);
                this.Path.Text = System.IO.Path.GetDirectoryName(path) + "\\" + filenamewithoutExt + ".ifc";

                GeneralUtils.SetInsulationOptions();


            }
            catch
            {

            }

            // Item order defines the index mapping used by the selection handler and the registry
            // value: 0 is IFC2x3, 1 is IFC4, 2 is IFC2x2.
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");

            // read version from registry

            bool bfound = false;
            string val = "";

            if ((GeneralUtils.ReadFromRegistry("Settings", "IFCVersion", ref val)) == true) {

                int i = 0;
                if (Int32.TryParse(val, out i) == true)
                {
                    // Setting SelectedIndex raises SelectionChanged, which updates _ReleaseVersion
                    // and writes the same index back to the registry.
                    IFcFormatcombo.SelectedIndex = i;
                    bfound = true;

                }

            }

            if (bfound == false)
            {
                // Used when the registry key is missing or does not parse as an integer.
                IFcFormatcombo.SelectedIndex = 1; // IFC4
            }

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog fdlg = new SaveFileDialog();
                fdlg.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                fdlg.FilterIndex = 2;
                fdlg.RestoreDirectory = true;

                if (Path.Text.Length > 0)
                {
                    string filename = System.IO.Path.GetFileName(Path.Text);

                    if (filename.Length > 0)
                    {
                        // The check is case-sensitive, so a current name like model.IFC is not
                        // prefilled in the dialog.
                        if (filename.Contains(".ifc"))
                        {
                            fdlg.FileName = filename;
                        }

                    }


                }


                // Cancelling the dialog leaves the existing path text unchanged.
                if (fdlg.ShowDialog() == true)
                {
                    Path.Text = fdlg.FileName;
                }

            }
            catch
            {

            }

        }

        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            //Selectioning a new IFCFormat 

            int i = IFcFormatcombo.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected; the current version and the registry
            // value are then kept.
            if (i < 0)
                return;


            // Any index above 1 falls through to IFC2x2.
            if (i == 0)
                _ReleaseVersion = ReleaseVersion.IFC2x3;
            else if (i == 1)
                _ReleaseVersion = ReleaseVersion.IFC4;
            else
                _ReleaseVersion = ReleaseVersion.IFC2x2;


            // Save the format on registry so you remember it next time

            string val = i.ToString();
            // The index rather than the version name is stored, so reordering the combo items
            // changes what saved values mean.
            GeneralUtils.WriteToRegistry("Settings", "IFCVersion", val);

        }

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
            EllaVioGV.m_bExportMesh = true;
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
            EllaVioGV.m_bExportMesh = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {

                // Set the Global Variables values for Details and Units  - this function also displays a message that the units have been changed 
                // and asks you to save the current document to be sage

                if (GeneralUtils.SetUnits() == false)
                    return;

                FilePath = this.Path.Text.Trim();


                if (FilePath.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Export File Location cannot be null");
                    return;

                }
                else
                {

                    // Returning here keeps the dialog open for correction. The extension test is a
                    // case-insensitive substring match, so C:\out\model becomes C:\out\model.ifc,
                    // while a path that already contains .ifc anywhere, even in a folder name,
                    // gets nothing appended.
                    if (GeneralUtils.isValidFolder(FilePath)==false)
                        return;

                    // Add IFC file extension ONLY to File Name

                    if (FilePath.ToUpper().Contains(".IFC") == false)
                        FilePath += ".ifc";
                }

                // Reset first so an unchecked or indeterminate box clears a value left from an
                // earlier export.
                EllaVioGV.bMoveToOrigin = false;
                if (MoveToOrigin.IsChecked == true)
                    EllaVioGV.bMoveToOrigin = true;

                EllaVioGV._ExplodeBlocksCheck = false;
                if (this.ExplodeBlocksCheck.IsChecked == true)
                    EllaVioGV._ExplodeBlocksCheck = true;

                // Runs before Close, so an exception from the export is caught below and the
                // dialog stays open.
                DoAcad();

                this.Close();

            }
            catch (Exception ex)
            {

                GeneralUtils.DisplayMessage("Error IFCout : 171" + ex.Message);
            }
        }

        private void DoAcad()
        {

            // Set on every export from this dialog.
            EllaVioGV.ExportLayer = true;

            // The selection helpers fill this list through the ref parameter.
            List<BrepSimpleClone> _AllBreps = new List<BrepSimpleClone>();

            // create breps
            if (All.IsChecked == true)
            {
                // false selects every entity; the Visible branch passes true. If no radio button
                // is checked, the list stays empty and the message below is shown.
                GeneralUtils.SelectAllCIV(false, ref _AllBreps);
            }
            else if (Select.IsChecked == true)
            {
                SelectOnSecreenCIV(ref _AllBreps);
            }
            else if (Visible.IsChecked == true)
            {
                GeneralUtils.SelectAllCIV(true, ref _AllBreps);
            }

            // Covers a cancelled selection, a selection with nothing exportable, or no scope
            // chosen.
            if (_AllBreps.Count == 0)
            {
                GeneralUtils.DisplayMessage("No entities were found");
                return;
            }

            GeneralUtils.GenerateIFCCiv(_isquazi, _ReleaseVersion, FilePath, _AllBreps);


        }


        private bool SelectOnSecreenCIV(ref List<BrepSimpleClone> _AllBreps)
        {
            //
            // Very Important not to use assignment of the breps because id do not work since the ref is clearded
            // it has to be passed each time

            try
            {
                Document dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = dwg.Database;

                // Cleared so the return value reflects only this selection.
                EllaVioGV._databaseIds.Clear();

                // Both objects are disposed when the block ends; the transaction is never
                // committed because entities are only read.
                using (var explode = new MgExplodedSolids())
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {

                    PromptSelectionResult selRes = dwg.Editor.GetSelection();

                    // A cancelled or failed prompt adds nothing, and the method then returns
                    // false.
                    if (selRes.Status == PromptStatus.OK)
                    {
                        DatabaseIds spids = new DatabaseIds();
                        spids.db = db;

                        SelectionSet _selectionSet = selRes.Value;


                        // The meter runs from 0 to the selection count.
                        GeneralUtils.acedSetStatusBarProgressMeter(EllaVioGV.Translate("Processing ") + _selectionSet.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, _selectionSet.Count);


                        int t = 0;
                        foreach (SelectedObject sObj in _selectionSet)
                        {
                            if (sObj == null)
                            {
                                continue;
                            }
                            if (sObj.ObjectId.IsErased)
                            {
                                continue;
                            }
                            if (sObj.ObjectId.IsEffectivelyErased)
                            {
                                continue;
                            }

                            // Opened read-only, skipping erased objects but forcing open on locked
                            // layers; a non-entity yields null from the cast and is passed on as
                            // is.
                            Autodesk.AutoCAD.DatabaseServices.Entity Entity = (tr.GetObject(sObj.ObjectId, OpenMode.ForRead, false, true) as Entity);

                            // One part data record is created per processed entity and collected
                            // in spids for SetBrepCiv.
                            Plant3DPartData partdata = new Plant3DPartData();

                            EllaVio.HelperClasses.GeneralUtils.ProcessOneCivEntity(Entity, tr, ref partdata, ref _AllBreps);

                            spids._Plants.Add(partdata);

                            GeneralUtils.acedSetStatusBarProgressMeterPos(t);
                            // Skipped objects do not advance t, so the meter can stop short of the
                            // full count.
                            t++;
                        }

                        GeneralUtils.acedRestoreStatusBar();

                        // Runs after the loop so the breps are built from every collected part
                        // data record at once.
                        GeneralUtils.SetBrepCiv(explode, spids, ref _AllBreps);

                        EllaVioGV._databaseIds.Add(spids);
                    }

                }


                // True only when a selection was accepted; DoAcad ignores this and checks the brep
                // count instead.
                return (EllaVioGV._databaseIds.Count > 0);
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 172" + ex.Message);
                return false;
            }
        }


        private void ExplodeBlocksCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Reads IsChecked instead of assuming the event, so the same handler can serve both
            // Checked and Unchecked.
            if (ExplodeBlocksCheck.IsChecked == true)
                EllaVioGV.bExplodeBlock = true;
            else
                EllaVioGV.bExplodeBlock = false;
        }
    }
}
