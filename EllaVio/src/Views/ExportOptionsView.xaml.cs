/*
 * Collects the settings for an IFC export and then starts it: the target file path, which entities
 * to take (all, picked on screen, or visible), the IFC release, and flags for mesh output, block
 * exploding and moving to the origin. The constructor labels the controls through
 * EllaVioGV.Translate and seeds checkboxes from EllaVioGV globals and the registry, and
 * Window_Loaded proposes a path from the active drawing and restores the saved IFC version. On OK
 * the path is validated and the flags are written back to EllaVioGV. The code then branches on the
 * host type: DoPlant or DoAcad fills the shared EllaVioGV._databaseIds list and calls
 * GeneralUtils.ProcessExport. Most options reach the export through static EllaVioGV state rather
 * than parameters, so that state must be set before ProcessExport runs.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.DataLinks;
using EllaVio.HelperClasses;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for ExportOptionsView.xaml
    /// </summary>
    public partial class ExportOptionsView : Window
    {
        /// <summary>
        /// Set by the constructor and passed unchanged as the last argument of every ProcessExport
        /// call from this window.
        /// </summary>
        bool _isquazi = false;
        /// <summary>
        /// Defaults to IFC4, which matches combo index 1 used as the fallback in Window_Loaded;
        /// IFcFormatcombo_SelectionChanged overwrites it.
        /// </summary>
        private ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        /// <summary>
        /// Filled by OKButton_Click from the trimmed path box with ".ifc" appended when missing,
        /// then read by DoPlant and DoAcad.
        /// </summary>
        private String FilePath = "";



        /// <summary>
        /// isquazi is only stored here; it takes no part in setting up the dialog.
        /// </summary>
        public ExportOptionsView(Boolean isquazi)
        {
            InitializeComponent();
            Icon = (System.Windows.Media.ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            Title = "[IFCout] " + EllaVioGV.Translate("Export Options");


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
            // The unit multiplier is concatenated before translation, so the whole text including
            // the number is what gets passed to Translate.
            scalfactor.Text = EllaVioGV.Translate("Scale Factor= " + EllaVioCurrentGlobalVars.UnitMultiplier().ToString());
            MoveToOrigin.Content = EllaVioGV.Translate("Move to origin?");


            // Property source priority: custom tab properties win when any exist and the mode is
            // Tabbed, otherwise any saved property list, otherwise the defaults.
            String PropMessage = "";
            if (EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0 && EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed)
            {
                PropMessage = EllaVioGV.Translate(" [Custom Tabs Properties are used]");
            }
            else if (EllaVioGV.PropertyList.Count > 0)
            {
                PropMessage = EllaVioGV.Translate(" [Saved Properties are used]");
            }
            else
            {
                PropMessage = EllaVioGV.Translate(" [Default Properties are used]");
            }

            PropertyStatusLabel.Text = PropMessage;
           

            _isquazi = isquazi;

            // This line only ever unchecks; when the global mesh flag is true the checkbox keeps
            // the state it already has.
            if (EllaVioGV.m_bExportMesh == false) ExportMesh.IsChecked = false;

            // Reset first so the checkbox reflects only the current global explode flag.
            ExplodeBlocksCheck.IsChecked = false;
            if (EllaVioGV.bExplodeBlock == true) ExplodeBlocksCheck.IsChecked = true;

            // Exactly "YES" (case-sensitive) enables insulation and any other stored value
            // disables it; if the key cannot be read, AddInsulation keeps its previous value.
            String result = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref result))
            {
                if (result.Equals("YES"))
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

            // Any failure here, such as no active document, is swallowed, leaving the path box as
            // it was and skipping SetInsulationOptions.
            try
            {
                String Activefullpath = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                String fn = System.IO.Path.GetFileNameWithoutExtension(Activefullpath);

                // For example, an active drawing "C:\Proj\Unit1.dwg" proposes "C:\Proj\Unit1.ifc"
                // in the same folder.
                Path.Text = System.IO.Path.GetDirectoryName(Activefullpath) + "\\" + fn + ".ifc";

                GeneralUtils.SetInsulationOptions();
            }
            catch { ;}

            // Item order defines the index mapping in IFcFormatcombo_SelectionChanged (0 is
            // IFC2x3, 1 is IFC4, 2 is IFC2x2) and the index stored in the registry, so all three
            // must change together.
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");
            Boolean RegistryFound = false;
            string result = "";

            int indexcb;
            // Setting SelectedIndex raises SelectionChanged, which sets _ReleaseVersion and writes
            // the same index back to the registry.
            if (GeneralUtils.ReadFromRegistry("Settings", "IFCVersion", ref result) && int.TryParse(result, out indexcb))
            {
                IFcFormatcombo.SelectedIndex = indexcb;
                RegistryFound = true;
            }
            if (!RegistryFound)
            {
                IFcFormatcombo.SelectedIndex = 1;
            }

        }


        /// <summary>
        /// Prompts the user to pick objects in the drawing and collects the Plant objects among
        /// them through the data links manager into EllaVioGV._databaseIds. It returns false when
        /// no manager is available, when nothing usable is picked, or on error.
        /// </summary>
        private Boolean SelectOnSecreen()
        {
            try
            {
                Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;
                DataLinksManager DLM = null;
                GeneralUtils.SetDataLink(ref DLM);
                if (DLM == null) return false;
                // The global list is cleared only after a data links manager was obtained, so an
                // early return leaves it untouched.
                EllaVioGV._databaseIds.Clear();

                DBObjectCollection entCollection = new DBObjectCollection();
                // The transaction lets SetSelectionData open the picked objects; it is disposed
                // without Commit, so anything changed through it is rolled back.
                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult selection = doc.Editor.GetSelection();
                    if (selection.Status == PromptStatus.OK)
                    {
                        DatabaseIds databaseIds = new DatabaseIds();
                        databaseIds.db = acCurDb;
                        foreach (SelectedObject obs in selection.Value)
                        {
                            if (obs != null)
                            {
                                if (!obs.ObjectId.IsErased)
                                {
                                    if (!obs.ObjectId.IsEffectivelyErased)
                                    {
                                        GeneralUtils.SetSelectionData(ref databaseIds, tr, DLM, obs.ObjectId, false);
                                    }
                                }
                            }
                        }
                        // Only a group holding at least one Plant object is added, so picking only
                        // non-Plant entities leaves the list empty and returns false.
                        if (databaseIds._Plants.Count > 0)
                        {
                            EllaVioGV._databaseIds.Add(databaseIds);
                        }
                    }
                }
                return (EllaVioGV._databaseIds.Count > 0);
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 170" + ex.Message);
                return false;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the Browse button. The current name is proposed only if it contains ".ifc"
        /// (case-sensitive). A confirmed choice replaces the path box, and cancelling leaves it
        /// unchanged.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Filter = @"IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                saveFileDialog1.FilterIndex = 2;
                saveFileDialog1.RestoreDirectory = true;
                if (Path.Text.Length > 0)
                {
                    String fileName = System.IO.Path.GetFileName(Path.Text);
                    if (fileName.Length > 0 && fileName.Contains(".ifc"))
                    {
                        saveFileDialog1.FileName = fileName;
                    }
                }
                if (saveFileDialog1.ShowDialog() == true)
                {
                    Path.Text = saveFileDialog1.FileName;
                }
            }
            catch { ;}
        }

        /// <summary>
        /// Maps the combo index to the release used by the export and persists the index as text. A
        /// negative index, meaning no selection, changes nothing.
        /// </summary>
        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = IFcFormatcombo.SelectedIndex;
            if (index < 0) return;

            if (index == 0)
            {
                _ReleaseVersion = ReleaseVersion.IFC2x3;
            }
            else if (index == 1)
            {
                _ReleaseVersion = ReleaseVersion.IFC4;
            }
            else
            {
                _ReleaseVersion = ReleaseVersion.IFC2x2;
            }

            GeneralUtils.WriteToRegistry("Settings", "IFCVersion", index.ToString());
        }

        /// <summary>
        /// The checkbox writes straight to the global flag read by the export, independent of the
        /// OK button.
        /// </summary>
        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
            EllaVioGV.m_bExportMesh = true;
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
            EllaVioGV.m_bExportMesh = false;
        }

        /// <summary>
        /// Plant export path. The first checked scope radio button decides how
        /// EllaVioGV._databaseIds is filled; if none is checked, the list keeps its existing
        /// contents.
        /// </summary>
        private void DoPlant()
        {
            if (All.IsChecked == true)
            {
                GeneralUtils.SelectAll(false);
            }
            else if (Select.IsChecked == true)
            {
                SelectOnSecreen();
            }
            else if (Visible.IsChecked == true)
            {
                GeneralUtils.SelectAll(true);
            }
            if (EllaVioGV._databaseIds.Count == 0)
            {
                GeneralUtils.DisplayMessage("No entities were found");
                return;
            }

            if (EllaVioGV.PropertyList.Count == 0 && EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
            {
                if (GeneralUtils.MessageAsk("There are no properties specified to export along the graphics. Do you wany to specify them now?"))
                {
                    SettingsView Prop_Def_Dlg = new SettingsView();
                    Prop_Def_Dlg.ShowDialog();

                    GeneralUtils.DisplayMessage("Please Run the Export again!");
                    Close();
                    return;
                }
            }


            // Declining here returns without exporting, but OKButton_Click still closes the window
            // afterwards.
            int lockedlayers = GeneralUtils.CheckLockedLayers();

            if (lockedlayers > 0)
            {
                if (!GeneralUtils.MessageAsk("There are : " + lockedlayers.ToString() + " Entities on locked layers, these entities will not be exported. Are you sure you want continue?"))
                {
                    return;
                }
            }


            // Uses the extension-normalised FilePath and the release picked in the combo.
            GeneralUtils.ProcessExport(FilePath, _ReleaseVersion, false, new List<string>(), true, false, _isquazi);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When units cannot be set, the handler returns before anything else and the
                // window stays open.
                if (!GeneralUtils.SetUnits()) return;

                FilePath = Path.Text.Trim();
                if (FilePath.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Export File Location cannot be null");
                    return;
                }
                else if (!GeneralUtils.isValidFolder(FilePath)) return;


                // The check is case-insensitive and matches anywhere in the path, e.g.
                // "C:\out\model" becomes "C:\out\model.ifc", while "D:\Out\Model.IFC" is kept as
                // is.
                if (!FilePath.ToUpper().Contains(".IFC"))
                {
                    FilePath = FilePath + ".ifc";
                }

                // Both globals are reset before being set from the checkboxes, so a value left
                // over from an earlier run does not carry over.
                EllaVioGV.bMoveToOrigin = false;
                if (MoveToOrigin.IsChecked == true)
                {
                    EllaVioGV.bMoveToOrigin = true;
                }

                EllaVioGV._ExplodeBlocksCheck = false;
                if (ExplodeBlocksCheck.IsChecked == true)
                {
                    EllaVioGV._ExplodeBlocksCheck = true;
                }


                // On Plant hosts with insulation export enabled, a PLANTINSULATIONDISPLAY value of
                // "0" triggers a warning. Declining returns before the export and leaves the
                // window open.
                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    if (EllaVioGV.AddInsulation)
                    {
                        Object setting = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTINSULATIONDISPLAY");
                        if (setting != null)
                        {
                            if (setting.ToString() == "0")
                            {
                                if (!GeneralUtils.MessageAsk("Export Insulation option is set but System Variable 'PLANTINSULATIONDISPLAY' is OFF. \nThis variable must be set to ON for the insulation graphics to be exported.\nDo you still want to continue?"))
                                {
                                    return;
                                }
                            }
                        }
                    }

                    DoPlant();
                }
                else
                {
                    DoAcad();
                }

                // Reached after DoPlant or DoAcad returns, whether it exported or stopped early on
                // an empty selection.
                Close();
            }
            catch (Exception ex)
            {
                // Any exception from validation, selection or export ends up here, and the window
                // stays open.
                GeneralUtils.DisplayMessage("Error IFCout : 171" + ex.Message);
            }
        }

        /// <summary>
        /// Export path for plain AutoCAD hosts. It fills the selection with the Acad helpers and
        /// exports without the property or locked-layer prompts used by DoPlant.
        /// </summary>
        private void DoAcad()
        {
            if (All.IsChecked == true)
            {
                GeneralUtils.SelectAllAcad(false);
            }
            else if (Select.IsChecked == true)
            {
                SelectOnSecreenAcad();
            }
            else if (Visible.IsChecked == true)
            {
                GeneralUtils.SelectAllAcad(true);
            }

            if (EllaVioGV._databaseIds.Count == 0)
            {
                GeneralUtils.DisplayMessage("No entities were found");
                return;
            }


            GeneralUtils.ProcessExport(FilePath, _ReleaseVersion, false, new List<string>(), true, false, _isquazi);
        }

        /// <summary>
        /// Picks objects on screen for plain AutoCAD without a data links manager. Unlike
        /// SelectOnSecreen, it adds the group even if SetSelectionDataAcad collected nothing, so it
        /// returns true whenever the prompt succeeds.
        /// </summary>
        private Boolean SelectOnSecreenAcad()
        {
            try
            {
                Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;

                EllaVioGV._databaseIds.Clear();

                DBObjectCollection entCollection = new DBObjectCollection();

                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult selection = doc.Editor.GetSelection();

                    if (selection.Status == PromptStatus.OK)
                    {
                        DatabaseIds databaseIds = new DatabaseIds();
                        databaseIds.db = acCurDb;
                        foreach (SelectedObject obs in selection.Value)
                        {
                            if (obs != null)
                            {
                                if (!obs.ObjectId.IsErased)
                                {
                                    if (!obs.ObjectId.IsEffectivelyErased)
                                    {
                                        GeneralUtils.SetSelectionDataAcad(ref databaseIds, tr, obs.ObjectId, false);
                                    }
                                }
                            }
                        }
                        EllaVioGV._databaseIds.Add(databaseIds);
                    }
                }

                return EllaVioGV._databaseIds.Count > 0;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 172" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads IsChecked rather than assuming the event, so the same handler gives the right
        /// value for both checked and unchecked. It sets bExplodeBlock, which seeds the checkbox
        /// next time; _ExplodeBlocksCheck is set separately on OK.
        /// </summary>
        private void ExplodeBlocksCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (ExplodeBlocksCheck.IsChecked == true)
            {
                EllaVioGV.bExplodeBlock = true;
            }
            else
            {
                EllaVioGV.bExplodeBlock = false;
            }
        }
    }
}
