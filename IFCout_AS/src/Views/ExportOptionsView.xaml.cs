/*
 * Gathers IFC export options, picks the AutoCAD entities to export and runs the conversion. The
 * constructor sets the labels and copies the current EllaVioGV flags into the checkboxes.
 * Window_Loaded adds the format choices, proposes an output path next to the drawing and overrides
 * flags with values stored in the registry. OKButton_Click writes each checkbox back to EllaVioGV
 * and the registry. It then collects object ids and colors through one of three selection
 * routines, converts them with GeneralUtils.ProgressAllObjectIds and passes the result to
 * GeneralUtils.GenerateIFC. Layer states are saved before selection and restored afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for ExportOptionsView.xaml
    /// </summary>
    public partial class ExportOptionsView : Window
    {
        public ObservableCollection<PropertyTree> PropertyTreeElements { get; set; }
        /// <summary>
        /// Set from the constructor argument and forwarded unchanged to GeneralUtils.GenerateIFC.
        /// </summary>
        private bool _isquazi;
        public ExportOptionsView(bool isquazi)
        {
            InitializeComponent();
            this.Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            Title = "[IFCout-AS] " + EllaVioGV.Translate("Export to IFC");
            h1.Header = EllaVioGV.Translate("Export File Location");
            All.Content = EllaVioGV.Translate("All");
            Select.Content = EllaVioGV.Translate("Select");
            Visible.Content = EllaVioGV.Translate("Visible");
            OKButton.Content = EllaVioGV.Translate("Export..");
            CancelButton.Content = EllaVioGV.Translate("Close");
            browse.Content = EllaVioGV.Translate("Browse...");
            ShowColorCheck.Content = EllaVioGV.Translate("Show Object Color?");
            h4.Header = EllaVioGV.Translate("IFC Format");

            string sAdditional = "";
            // The note is appended only when properties are exported in tabbed mode and at least
            // one custom property exists.
            if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed &&
                 EllaVioGV._customProps.Count > 0)
            {
                sAdditional = " [Custom Tabs are Used]";
            }
            // The whole string, including the multiplier and the optional note, goes through
            // Translate as one piece.
            scalfactor.Text = EllaVioGV.Translate("Scale Factor= " +
                     EllaVioCurrentGlobalVars.UnitMultiplier().ToString() + sAdditional);

            // Built as ApplicationData folder, then IFCoutADS, then EllaVioGV.sFile, and stored
            // globally rather than used in this class.
            EllaVioGV.sFullPath = System.IO.Path.Combine
                (System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "IFCoutADS"), EllaVioGV.sFile);

            // Checkboxes start from the current global flags; Window_Loaded may override them from
            // the registry.
            ShowColorCheck.IsChecked = EllaVioGV._ShowColor;
            IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
            IncludeBoltHole.IsChecked = EllaVioGV._IncludeBoltHole;
            TesselateBoltHole.IsChecked = EllaVioGV.TesselateHoles;
            ExportGRID.IsChecked = EllaVioGV.ExportGRID;
            ExportWP.IsChecked = EllaVioGV.ExportWP;

            // Cleared before GeneralUtils.SetInitialProp runs, so it starts from an empty list.
            EllaVioGV.SavedCategories.Clear();

            GeneralUtils.SetInitialProp();

            this._isquazi = isquazi;



        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception, such as from a missing active document, skips every later step
            // silently through the empty catch.
            try
            {
                // The insertion order defines the indices that IFcFormatcombo_SelectionChanged
                // maps to release versions, so both must change together.
                this.IFcFormatcombo.Items.Add("IFC2x3");
                this.IFcFormatcombo.Items.Add("IFC4");
                this.IFcFormatcombo.Items.Add("IFC2x2");
              

                 // Setting index 1 raises SelectionChanged, which makes IFC4 the default release
                 // version.
                 IFcFormatcombo.SelectedIndex = 1;



                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                string sDrawingFileName = doc.Name;
                string sOnlyFile = System.IO.Path.GetFileNameWithoutExtension(sDrawingFileName);

                // A drawing at C:\p\plan.dwg gives C:\p\plan.ifc.
                Path.Text = System.IO.Path.GetDirectoryName(sDrawingFileName) + "\\" + sOnlyFile + ".ifc";



                string sVal = "";
                // Each stored setting is applied only if the read succeeds. "YES" sets both the
                // flag and the checkbox true, and any other stored text sets them false. A missing
                // entry keeps the constructor's value.
                if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        EllaVioGV._ShowColor = true;
                        ShowColorCheck.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV._ShowColor = false;
                        ShowColorCheck.IsChecked = false;
                    }

                }

                sVal = "";
                // Only "YES" changes this flag; any other stored text leaves the current global
                // value, and no checkbox mirrors it.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportPropWithValues", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        EllaVioGV.ExportPropWithValues = true;

                    }


                }

                sVal = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "TesselateBoltHole", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        EllaVioGV.TesselateHoles = true;
                        TesselateBoltHole.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV.TesselateHoles = false;
                        TesselateBoltHole.IsChecked = false;
                    }

                }

                sVal = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportGRID", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        EllaVioGV.ExportGRID = true;
                        ExportGRID.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV.ExportGRID = false;
                        ExportGRID.IsChecked = false;
                    }

                }
                sVal = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportWP", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        EllaVioGV.ExportWP = true;
                        ExportWP.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV.ExportWP = false;
                        ExportWP.IsChecked = false;
                    }

                }


                sVal = "";
                // Stored include flags overwrite the checkboxes. Changing IncludeBoltHole raises
                // its Checked or Unchecked handler, which updates TesselateBoltHole.
                if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcad", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        IncludeAcad.IsChecked = true;
                        EllaVioGV._bIncludeAcadEntities = true;

                    }
                    else
                    {
                        IncludeAcad.IsChecked = false;
                        EllaVioGV._bIncludeAcadEntities = false;

                    }

                }

                sVal = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "IncludeBoltHole", ref sVal))
                {

                    if (sVal.Equals("YES"))
                    {
                        IncludeBoltHole.IsChecked = true;
                        EllaVioGV._IncludeBoltHole = true;

                    }
                    else
                    {
                        IncludeBoltHole.IsChecked = false;
                        EllaVioGV._IncludeBoltHole = false;

                    }

                }


            }
            catch { }



        }




        #region Selects

        /// <summary>
        /// Prompts the user to pick objects. For each live pick, GeneralUtils.AddColor records its
        /// color into the three lists and the id is appended to allids. Returns true when allids
        /// holds any id, and false after a cancelled prompt or an error, which is reported rather
        /// than thrown.
        /// </summary>
        private bool SelectOnSecreen(ref ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {

            try
            {

                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;


                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {

                    PromptSelectionResult selectionRes = doc.Editor.GetSelection();
                    if (selectionRes.Status == PromptStatus.OK)
                    {

                        foreach (SelectedObject selObj in selectionRes.Value)
                        {
                            // Null, erased and effectively erased picks are skipped, so GetObject
                            // is only asked for live objects.
                            if (selObj == null) continue;
                            if (selObj.ObjectId.IsErased) continue;
                            if (selObj.ObjectId.IsEffectivelyErased) continue;

                            // The last argument forces opening on locked layers, so such entities
                            // are not dropped; a non-Entity result arrives as null via the
                            // as-cast.
                            Entity ent = trans.GetObject(selObj.ObjectId, OpenMode.ForRead, false, true) as Entity;
                            GeneralUtils.AddColor(trans, ent, ref reds, ref blues, ref greens);
                            allids.Add(selObj.ObjectId);
                        }
                    }

                }



                return allids.Count > 0;
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout: 203" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same collection as SelectOnSecreen, but with no prompt and no try block, so any
        /// exception reaches OKButton_Click's catch.
        /// </summary>
        private void SetAllEntities(ref ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;



            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {

                // SelectAll takes every selectable entity in the drawing without user interaction.
                PromptSelectionResult selectionRes = doc.Editor.SelectAll();
                if (selectionRes.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject selObj in selectionRes.Value)
                    {
                        if (selObj == null) continue;
                        if (selObj.ObjectId.IsErased) continue;
                        if (selObj.ObjectId.IsEffectivelyErased) continue;

                        Entity ent = trans.GetObject(selObj.ObjectId, OpenMode.ForRead, false, true) as Entity;
                        GeneralUtils.AddColor(trans, ent, ref reds, ref blues, ref greens);
                        allids.Add(selObj.ObjectId);


                    }
                }
            }


        }




        #endregion

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unit setup must succeed first; a failure returns early and leaves the window
                // open.
                if (!GeneralUtils.SetUnits())
                {
                    return;
                }


                string sFileName = Path.Text.Trim();
                if (sFileName.Length == 0)
                {
                    GeneralUtils.DisplayMessage("File name cannot be null");
                    return;
                }
                // An invalid folder returns without a message from this method and leaves the
                // window open.
                if (!GeneralUtils.isValidFolder(sFileName))
                {
                    return;
                }
                // The check is case-insensitive and looks anywhere in the name: "out\plan" becomes
                // "out\plan.ifc", while "plan.IFC" is kept.
                if (sFileName.ToUpper().Contains(".IFC") == false)
                {
                    sFileName += ".ifc";
                }


                // Filled per entity by the selection routines, in step with allids.
                List<int> reds = new List<int>();
                List<int> blues = new List<int>();
                List<int> greens = new List<int>();

                // Each option is copied to EllaVioGV and persisted as "YES" or "NO" under
                // Settings. Window_Loaded reads these keys back on the next run.
                if (TesselateBoltHole.IsChecked == true)
                {
                    EllaVioGV.TesselateHoles = true;
                    GeneralUtils.WriteToRegistry("Settings", "TesselateBoltHole", "YES");
                }
                else
                {
                    EllaVioGV.TesselateHoles = false;
                    GeneralUtils.WriteToRegistry("Settings", "TesselateBoltHole", "NO");
                }


                if (ExportGRID.IsChecked == true)
                {
                    EllaVioGV.ExportGRID = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportGRID", "YES");
                }
                else
                {
                    EllaVioGV.ExportGRID = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportGRID", "NO");
                }


                if (ExportWP.IsChecked == true)
                {
                    EllaVioGV.ExportWP = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWP", "YES");
                }
                else
                {
                    EllaVioGV.ExportWP = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWP", "NO");
                }

                if (IncludeBoltHole.IsChecked == true)
                {

                    EllaVioGV._IncludeBoltHole = true;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeBoltHole", "YES");
                }
                else
                {
                    EllaVioGV._IncludeBoltHole = false;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeBoltHole", "NO");
                }

                if (ShowColorCheck.IsChecked == true)
                {
                    EllaVioGV._ShowColor = true;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "YES");
                }
                else
                {
                    EllaVioGV._ShowColor = false;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "NO");

                }

                if (IncludeAcad.IsChecked == true)
                {

                    EllaVioGV._bIncludeAcadEntities = true;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcad", "YES");
                }
                else
                {
                    EllaVioGV._bIncludeAcadEntities = false;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcad", "NO");
                }



                // Saved before selection; both the success path and the catch call
                // GeneralUtils.RestoreLayerState.
                GeneralUtils.SaveLayerStates();

                Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;


                ObjectIdCollection allids = new ObjectIdCollection();

                // Exactly one of the three radio buttons chooses the routine; if none is checked,
                // allids stays empty and the message below is shown.
                if (All.IsChecked == true)
                {

                    SetAllEntities(ref allids, ref reds, ref blues, ref greens);
                }
                else if (Select.IsChecked == true)
                {
                    SelectOnSecreen(ref allids, ref reds, ref blues, ref greens);
                }
                else if (Visible.IsChecked == true)// visible
                {
                    GeneralUtils.SetAllEntitiesVisible(ref allids, ref reds, ref blues, ref greens);
                }

                // Returns with the window still open.
                if (allids.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No entities were found in drawing to export");
                    return;

                }




                // Reset before conversion so GeneralUtils.ProgressAllObjectIds starts with this
                // flag false.
                EllaVioGV._bWithKnots = false;

                List<BrepSimpleClone> allBreps = GeneralUtils.ProgressAllObjectIds(allids);

                // When conversion yields no breps, no file is generated and no result message
                // appears.
                if (allBreps.Count > 0)
                {

                    int iTotalBreps = 0;

                    // GenerateIFC reports the exported count through iTotalBreps, which feeds the
                    // summary text below.
                    GeneralUtils.GenerateIFC(sFileName, allBreps, ref iTotalBreps, _isquazi);





                    MessageView mView = new MessageView(EllaVioGV.Translate(GeneralUtils.GetUnitsUsed(iTotalBreps.ToString())), "  " + sFileName);
                    mView.ShowDialog();

                }


                GeneralUtils.RestoreLayerState();

            }
            catch (System.Exception ex)
            {
                // Restores layers before reporting, so an error does not leave them in the
                // saved-and-changed state.
                GeneralUtils.RestoreLayerState();
                GeneralUtils.DisplayMessage("Error IFCout: 204" + ex.Message);

            }



            // Reached after a full export or after an exception; only the early returns above keep
            // the window open.
            this.Close();

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the user choose the output file, pre-filled with the current file name but not its
        /// folder. OpenFile creates the chosen file, and the stream is closed immediately. Only
        /// after that does Path.Text take the new name. Any exception is swallowed and the path
        /// stays unchanged.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                System.IO.Stream myStream;
                SaveFileDialog saveFileDialog = new SaveFileDialog();

                saveFileDialog.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                saveFileDialog.FilterIndex = 2;
                // Restores the process's current directory after the dialog closes.
                saveFileDialog.RestoreDirectory = true;
                string sFileName = System.IO.Path.GetFileName(Path.Text);
                saveFileDialog.FileName = sFileName;
                if (saveFileDialog.ShowDialog() == true)
                {
                    if ((myStream = saveFileDialog.OpenFile()) != null)
                    {
                        myStream.Close();
                        Path.Text = saveFileDialog.FileName;
                    }
                }
            }
            catch
            {

            }


        }




        /// <summary>
        /// Maps the combo index to the global release version: 0 to IFC2x3, 1 to IFC4, and any
        /// other non-negative index to IFC2x2. A negative index, as when nothing is selected,
        /// leaves the version unchanged.
        /// </summary>
        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iValue = IFcFormatcombo.SelectedIndex;

            if (iValue < 0) return;
            if (iValue == 0)
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC2x3;

            }


            else if (iValue == 1)
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC4;
               
            }
            else
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC2x2;
            }


        }

        private void IncludeBoltHole_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null check covers Checked firing while the window is still being built,
                // before TesselateBoltHole is assigned.
                if (TesselateBoltHole != null)
                {
                    TesselateBoltHole.IsEnabled = true;
                }


            }
            catch
            {
            }
        }

        /// <summary>
        /// Turning off bolt holes also disables and unticks tessellation, so OKButton_Click then
        /// stores TesselateHoles as false.
        /// </summary>
        private void IncludeBoltHole_Unchecked(object sender, RoutedEventArgs e)
        {

            try
            {
                if (TesselateBoltHole != null)
                {
                    TesselateBoltHole.IsEnabled = false;
                    TesselateBoltHole.IsChecked = false;

                }


            }
            catch
            {
            }

        }
    }
}
