/*
 * Shows the IFC export options dialog inside AutoCAD and runs the export from it. The constructor
 * sets the translated labels and clears shared state on EllaVioGV, and Window_Loaded fills the
 * format list and restores saved choices from the registry. OKButton_Click copies each checkbox
 * into an EllaVioGV field and back to the registry, gathers entity ids and colors from the active
 * drawing, and passes them through GeneralUtils to build and write the IFC file. Options reach the
 * export through those shared EllaVioGV fields, so they are all set before GenerateIFC is called.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IFCout_AS.Views
{
    public partial class ExportOptionsView : Window
    {
        public ObservableCollection<PropertyTree> PropertyTreeElements { get; set; }
        /// <summary>
        /// Flag supplied by the caller; it is kept only so that OKButton_Click can pass it to
        /// GeneralUtils.GenerateIFC.
        /// </summary>
        bool _isquazi;
        public ExportOptionsView(bool isquazi)
        {
            InitializeComponent();

            this.Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            this.Title = "[IFCout-AS] " + EllaVioGV.Translate("Export to IFC");
            h1.Header = EllaVioGV.Translate("Export File Location");
            All.Content = EllaVioGV.Translate("All");
            Select.Content = EllaVioGV.Translate("Select");
            Visible.Content = EllaVioGV.Translate("Visible");
            OKButton.Content = EllaVioGV.Translate("Export..");
            CancelButton.Content = EllaVioGV.Translate("Close");
            browse.Content = EllaVioGV.Translate("Browse...");
            ShowColorCheck.Content = EllaVioGV.Translate("Show Object Color?");
            h4.Header = EllaVioGV.Translate("IFC Format");
            // Suffix for the scale label. It is added only in tabbed property mode when at least
            // one custom property exists; e.g. a multiplier of 1000 gives the text "Scale Factor=
            // 1000 [Custom Tabs are Used]", which is then passed to Translate.
            string tabnote = "";
            if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed && EllaVioGV._customProps.Count > 0)
            {
                tabnote = " [Custom Tabs are Used]";
            }
            scalfactor.Text = EllaVioGV.Translate("Scale Factor= " + EllaVioCurrentGlobalVars.UnitMultiplier().ToString() + tabnote);
            // Builds the settings path as the user's roaming application data folder, then the
            // IFCoutADS subfolder, then EllaVioGV.sFile.
            EllaVioGV.sFullPath = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IFCoutADS"), EllaVioGV.sFile);

            // Starts the checkboxes from the current shared values; Window_Loaded can override
            // them afterwards from the registry.
            ShowColorCheck.IsChecked = EllaVioGV._ShowColor;
            IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
            EllaVioGV.SavedCategories.Clear();
            GeneralUtils.SetInitialProp();

            _isquazi = isquazi;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Item order matters: IFcFormatcombo_SelectionChanged maps index 0 to IFC2x3, 1 to
                // IFC4 and 2 to IFC2x2, so index 1 makes IFC4 the default.
                IFcFormatcombo.Items.Add("IFC2x3");
                IFcFormatcombo.Items.Add("IFC4");
                IFcFormatcombo.Items.Add("IFC2x2");

                IFcFormatcombo.SelectedIndex = 1;

                // Default output path: the active drawing's folder and base name with .ifc, e.g.
                // D:\Jobs\Frame.dwg becomes D:\Jobs\Frame.ifc.
                string pth = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                string fn = System.IO.Path.GetFileNameWithoutExtension(pth);
                Path.Text = System.IO.Path.GetDirectoryName(pth) + "\\" + fn + ".ifc";
                string reg = "";
                // Each setting below is applied only when its registry value exists. "YES" means
                // on and any other stored text means off. A missing value leaves both the field
                // and its checkbox unchanged.
                if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref reg))
                {
                    if (reg.Equals("YES"))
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
                reg = "";
                // There is no checkbox for this setting, and it can only be switched on here; any
                // other stored value leaves the field as it was.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportPropWithValues", ref reg))
                {
                    if (reg.Equals("YES"))
                    {
                        EllaVioGV.ExportPropWithValues = true;
                     
                    }
                }

                reg = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "TesselateBoltHole", ref reg))
                {

                    if (reg.Equals("YES"))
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

                reg = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportGRID", ref reg))
                {

                    if (reg.Equals("YES"))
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

                reg = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportWP", ref reg))
                {

                    if (reg.Equals("YES"))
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



                reg = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcad", ref reg))
                {
                    if (reg.Equals("YES"))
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

                reg = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "IncludeBoltHole", ref reg))
                {

                    if (reg.Equals("YES"))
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
        /// <summary>
        /// Prompts the user to pick objects. For each picked entity that is not erased, it adds the
        /// id to allids and its color to the three parallel lists through GeneralUtils.AddColor. It
        /// appends without clearing and returns true only if allids ends up non-empty. Errors are
        /// shown with code 203 and return false.
        /// </summary>
        private bool SelectOnSecreen(ref ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {
            try
            {

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;


                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var res = doc.Editor.GetSelection();

                    if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        foreach (Autodesk.AutoCAD.EditorInput.SelectedObject ent in res.Value)
                        {
                            if (ent != null && !ent.ObjectId.IsErased && !ent.ObjectId.IsEffectivelyErased)
                            {
                                // The last argument forces entities on locked layers to open, so
                                // they are exported too.
                                Entity e = tr.GetObject(ent.ObjectId, OpenMode.ForRead, false, true) as Entity;
                                GeneralUtils.AddColor(tr, e, ref reds, ref blues, ref greens);
                                allids.Add(ent.ObjectId);
                            }
                        }
                    }
                }
                return (allids.Count > 0);
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout: 203" + ex.Message);
                return false;

            }
        }
        /// <summary>
        /// Same collection as SelectOnSecreen, but over every entity SelectAll returns, with no
        /// prompt. It has no try/catch, so failures surface in OKButton_Click's handler (code 204,
        /// layer state restored).
        /// </summary>
        private void SetAllEntities(ref ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens)
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;


            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var res = doc.Editor.SelectAll();

                if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    foreach (Autodesk.AutoCAD.EditorInput.SelectedObject ent in res.Value)
                    {
                        if (ent != null && !ent.ObjectId.IsErased && !ent.ObjectId.IsEffectivelyErased)
                        {
                            Entity e = tr.GetObject(ent.ObjectId, OpenMode.ForRead, false, true) as Entity;
                            GeneralUtils.AddColor(tr, e, ref reds, ref blues, ref greens);
                            allids.Add(ent.ObjectId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole export: validate the path, persist the options, save layer states,
        /// collect ids, convert them, generate the IFC file, report, restore layers, then close.
        /// Each early return below leaves the dialog open; only a finished run or a caught
        /// exception reaches Close.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // If the units cannot be set, the export stops before anything is read or written.
                if (!GeneralUtils.SetUnits())
                {
                    return;
                }
                string fullFilePath = Path.Text.Trim();
                if (fullFilePath.Length == 0)
                {
                    GeneralUtils.DisplayMessage("File name cannot be null");
                    return;
                }

                if (!GeneralUtils.isValidFolder(fullFilePath))
                {
                    return;
                }
                // The check ignores case, so "C:\out\model" becomes "C:\out\model.ifc", while
                // "model.IFC" is kept as is.
                if (!fullFilePath.ToUpper().Contains(".IFC"))
                {
                    fullFilePath += ".ifc";
                }

                // Parallel per-entity color channel lists, filled by whichever collection method
                // runs below.
                List<int> reds = new List<int>();
                List<int> blues = new List<int>();
                List<int> greens = new List<int>();

                // Each option is copied to its shared field and stored as YES or NO, so that
                // Window_Loaded restores it next time. IsChecked is a nullable bool, and comparing
                // it with true treats an indeterminate state as unchecked.
                if(TesselateBoltHole.IsChecked==true)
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


                // Paired with RestoreLayerState, which runs both after generation and in the catch
                // block.
                GeneralUtils.SaveLayerStates();
                ObjectIdCollection allids = new ObjectIdCollection();
                // Only the first checked radio option is used. If none is checked, allids stays
                // empty and the "no entities" message is shown.
                if (All.IsChecked == true)
                {
                    SetAllEntities(ref allids, ref reds, ref blues, ref greens);
                }
                else if (Select.IsChecked == true)
                {
                    SelectOnSecreen(ref allids, ref reds,ref blues, ref greens);
                }
                else if (Visible.IsChecked == true)
                {
                    GeneralUtils.SetAllEntitiesVisible(ref allids, ref reds, ref blues, ref greens);
                }
                if (allids.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No entities were found in drawing to export");
                    return;
                }
                // Reset before conversion so that ProgressAllObjectIds starts with this flag off.
                EllaVioGV._bWithKnots = false;
                // If the conversion yields no objects, no file is written and no message is shown;
                // the layers are still restored.
                List<BrepSimpleClone> solist = GeneralUtils.ProgressAllObjectIds(allids);
                if (solist.Count > 0)
                {
                    int units = 0;
                    // GenerateIFC fills units by reference; the number is turned into display text
                    // by GetUnitsUsed for the result message.
                    GeneralUtils.GenerateIFC(fullFilePath, solist, ref units, _isquazi);
                    // The two-argument MessageView appends the indented output path directly after
                    // the translated units text.
                    MessageView mv = new MessageView(EllaVioGV.Translate(GeneralUtils.GetUnitsUsed(units.ToString())), "  " + fullFilePath);
                    mv.ShowDialog();
                }
                GeneralUtils.RestoreLayerState();

            }
            catch (System.Exception ex)
            {
                GeneralUtils.RestoreLayerState();
                GeneralUtils.DisplayMessage("Error IFCout: 204" + ex.Message);
            }

            this.Close();

        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {

            this.Close();

        }

        /// <summary>
        /// Browse handler. It pre-fills the dialog with the file name from the current path.
        /// SaveFileDialog.OpenFile creates or truncates the chosen file; the stream is closed at
        /// once, and only the chosen name is copied to the path box.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                dialog.FilterIndex = 2;
                dialog.RestoreDirectory = true;



                string fn = System.IO.Path.GetFileName(Path.Text);
                dialog.FileName = fn;

                if (dialog.ShowDialog() == true)
                {
                    Stream fileStream;
                    if ((fileStream = dialog.OpenFile()) != null)
                    {
                        fileStream.Close();
                        Path.Text = dialog.FileName;
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// A cleared selection (-1) leaves the release version unchanged; any index above 1 falls
        /// through to IFC2x2.
        /// </summary>
        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selindex = IFcFormatcombo.SelectedIndex;
            if (selindex < 0)
            {
                return;
            }

            if (selindex == 0)
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC2x3;
            }
            else if (selindex == 1)
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC4;
            }
            else
            {
                EllaVioGV._ReleaseVersion = ReleaseVersion.IFC2x2;

            }

        }

        /// <summary>
        /// The null check matters because a checkbox event can run during InitializeComponent,
        /// before later named controls exist.
        /// </summary>
        private void IncludeBoltHole_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TesselateBoltHole != null)
                {
                    TesselateBoltHole.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Turning bolt holes off also clears the tessellation option, so OKButton_Click then
        /// stores TesselateBoltHole as NO.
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
            catch { }
        }
    }
}
