/*
 * Settings window for an IFC export. It loads each option from registry values under "Settings"
 * into its controls and, for many keys, into EllaVioGV's static fields, and OKButton_Click_1
 * writes them back. The layout depends on EllaVioGV.GetAcadVersionType(): any type other than None
 * lists AutoCAD property topics whose check flags live under "AcadProp", while None restores
 * insulation and property-mode settings that DoPlant later stores. Property mode is one of three:
 * component properties, a standard list (ExportedPropertiesList, saved as an .ifsp file through
 * SaveToXML), or custom tabs (_CustomizedPropsFile, saved as an .ifcp file through
 * SaveGroupsToXML). Both file modes share the _CustomizedPropsFile field. Edits set _bmodified so
 * that Window_Closing offers to save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using EllaVio.HelperClasses;
using EllaVio.Models;
using Autodesk.AutoCAD.Windows;
using System.Linq;

namespace EllaVio.Views
{
    public partial class SettingsView : System.Windows.Window
    {
        /// <summary>
        /// Becomes true only at the end of OKButton_Click_1, after all settings were written.
        /// Cancel_Click sets it false, and a window closed any other way keeps the default false,
        /// so callers can read it after the window closes.
        /// </summary>
        public bool OK { get; set; }
        /// <summary>
        /// Properties of the component chosen in CompTypeListBox, sorted by Property. ApplyFilter1
        /// rebuilds PropertyListFiltered from it, so it is the unfiltered source for
        /// PropertiesListBox.
        /// </summary>
        private List<PropData> PropertyList = new List<PropData>();
        /// <summary>
        /// What PropertiesListBox shows: PropertyList narrowed by the filter text, in the same
        /// order.
        /// </summary>
        private List<PropData> PropertyListFiltered = new List<PropData>();
        /// <summary>
        /// Standard-mode selection of exported properties, re-sorted by Property after each load,
        /// add and rename. SaveToXML writes it as one "Standard" group, and DoPlant copies it into
        /// EllaVioGV.PropertyList.
        /// </summary>
        private List<PropData> ExportedPropertiesList = new List<PropData>();
        /// <summary>
        /// AutoCAD topics bound to XDATAListView, one per distinct Name. Their IsChecked flags are
        /// what OK writes under "AcadProp" and turns into EllaVioGV.PropertyList entries.
        /// </summary>
        private List<Topic> PropertyListAcad = new List<Topic>();
        private HashSet<string> PLNTPropNames = new HashSet<string>();
        /// <summary>
        /// Tab being edited in custom-tab mode. SetSelectedGroup and AddGroupButton_Click point it
        /// at an element of _CustomizedPropsFile._CustomizedProps, so edits made through it change
        /// that element directly; the write-backs by index store the same object.
        /// </summary>
        private CustomizedProps _CustomizedProps = new CustomizedProps();
        /// <summary>
        /// Path of the custom tab (.ifcp) file. SaveGroupsToXML writes to it, SaveGroups deletes it
        /// when no tabs remain, and SetGroups shows it in FilePathLabel1, so callers set it before
        /// loading.
        /// </summary>
        private string _filename = "";
        /// <summary>
        /// Set by tab and property edits. If it is still true when Window_Closing runs, the user is
        /// asked whether to save. Successful group saves and SaveButton_Click clear it.
        /// </summary>
        private bool _bmodified = false;
        /// <summary>
        /// DoPlant writes this as TransparencyValue. Nothing in this class assigns it after
        /// initialization, so the stored text is 0.4 formatted with the current culture.
        /// </summary>
        private double transparency = 0.4;
        /// <summary>
        /// Path of the standard property (.ifsp) file. SaveProps overwrites it without asking when
        /// the file exists, and moveButton_Click deletes it.
        /// </summary>
        private string sFullPath = "";
        /// <summary>
        /// Holds the loaded tab set in custom-tab mode. It is also the target of standard-file
        /// loads (ListExportedProps, OpenButton_Click) and is replaced by SaveToXML, so loading one
        /// file kind replaces whatever the other mode had loaded.
        /// </summary>
        private CustomizedPropsFile _CustomizedPropsFile = new CustomizedPropsFile();
        private List<string> PropsCol = new List<string>();
        /// <summary>
        /// Raw topic list filled by GeneralUtils.ListAcadProps, which may contain several topics
        /// with the same Name. ListAcadProps copies only the first of each into PropertyListAcad.
        /// </summary>
        private List<Topic> AcadProplist = new List<Topic>();

        public SettingsView()
        {
            // Each caption set below passes through EllaVioGV.Translate before it is shown.
            InitializeComponent(); this.Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            this.Title = "[IFCout] " + EllaVioGV.Translate("Export Settings");
            this.downi.Source = EllaVioGV.GetEmbeddedImage("EllaVio.Image.addimage.png");
            this.upi.Source = EllaVioGV.GetEmbeddedImage("EllaVio.Image.noimage.png");
            IncludeAcad.Content = EllaVioGV.Translate("Include AutoCAD Primitive Entities?");
            this.OKButton.Content = EllaVioGV.Translate("Set");
            this.Cancel.Content = EllaVioGV.Translate("Close");
            this.maxnumlbl.Content = EllaVioGV.Translate("Use Max. No. Planes per Entity?");
            this.OptimizeFileSize.Content = EllaVioGV.Translate("Optimize File Size");
            this.OpenButton.Content = EllaVioGV.Translate("Open...");
            this.SaveButton.Content = EllaVioGV.Translate("Save");
            this.SaveAs.Content = EllaVioGV.Translate("Save As...");
            this.ExportWithValueOnly.Content = EllaVioGV.Translate("Export Only Properties With Values?");
            this.g3.Text = EllaVioGV.Translate("Trancparency %");
            this.TabNameEdit.ToolTip = EllaVioGV.Translate("Type in here new Tab name. If left blank, component name will be displayed");
            this.g1.Header = EllaVioGV.Translate("All Standard Properties");
            this.UseCustom.Content = EllaVioGV.Translate("Export Custom Tabs Properties");
            this.hhj.Header = EllaVioGV.Translate("Hatch Pattern Details Options");
            this.AddButtontxt.Text = EllaVioGV.Translate("Add");
            this.RemoveButtontxt.Text = EllaVioGV.Translate("Remove");
            this.AddGroupButton.Content = EllaVioGV.Translate("Add");
            this.ModifyGroupButton.Content = EllaVioGV.Translate("Modify");
            this.OpenGroupButton.Content = EllaVioGV.Translate("Open");
            this.SaveGroupButton.Content = EllaVioGV.Translate("Save");
            this.SaveAsGroupButton.Content = EllaVioGV.Translate("Save...");
            this.ExportNestedEntities.Content = EllaVioGV.Translate("Export Nested Entities Separately?");
            this.ExportLayerCheck.Content = EllaVioGV.Translate("Export Layer?");
            this.InsulationGroup.Header = EllaVioGV.Translate("Insulation");
            this.IncludeInsulation.Content = EllaVioGV.Translate("Export Insulation Graphics?");
            this.UsePipeColor.Content = EllaVioGV.Translate("Use Pipe Color?");
            this.SetColorButton.Content = EllaVioGV.Translate("Select Color");
            this.ShowColorCheck.Content = EllaVioGV.Translate("Show Color?");
            this.h123.Header = EllaVioGV.Translate("Exported Properties");
            // The standard-file buttons start disabled. ListExportedProps, OpenButton_Click or
            // AddButton_Click enable them once exported properties exist.
            SaveButton.IsEnabled = false;
            SaveAs.IsEnabled = false;
            moveButton.IsEnabled = false;
            ModifyCustomPropButton.IsEnabled = false;
            // Reset every time the window is constructed; nothing else in this class sets it.
            EllaVioGV.bUseActualProperties = false;
            // Any AutoCAD type other than None gets the AutoCAD layout: the plant grid, the
            // insulation group and the three property-mode radio buttons are hidden, and the topic
            // list is filled through ListAcadProps. With None, the plant settings are restored
            // further down instead.
            if (EllaVioGV.GetAcadVersionType() != AutocadType.None)
            {
                PlantGrid.Visibility = System.Windows.Visibility.Collapsed;
                InsulationGroup.Visibility = System.Windows.Visibility.Collapsed;
                AcadGrid.Visibility = System.Windows.Visibility.Visible;
                UseDefualt.Visibility = System.Windows.Visibility.Collapsed;
                UseStandard.Visibility = System.Windows.Visibility.Collapsed;
                UseCustom.Visibility = System.Windows.Visibility.Collapsed;
                IncludeAcad.Visibility = System.Windows.Visibility.Visible;
                this.IncludeAcad.IsChecked = true;
                ListAcadProps();
            }
            // The item order is part of the stored format. Index 0 "All" and index 1 "None" are
            // stored as "-1" and "0". Any index n of 2 or more is stored as n and read back as (n
            // - 1) * 10 percent, so index 2 is 10% and index 8 is 70%.
            this.HatchPatternCombo.Items.Add("All");
            this.HatchPatternCombo.Items.Add("None");
            this.HatchPatternCombo.Items.Add("10%");
            this.HatchPatternCombo.Items.Add("20%");
            this.HatchPatternCombo.Items.Add("30%");
            this.HatchPatternCombo.Items.Add("40%");
            this.HatchPatternCombo.Items.Add("50%");
            this.HatchPatternCombo.Items.Add("60%");
            this.HatchPatternCombo.Items.Add("70%");

            string sval = "";
            // A missing MaxNumFaces key leaves 10000 in the box. SetOptions reads the same key
            // again and overwrites the text only when the key exists.
            if (GeneralUtils.ReadFromRegistry("Settings", "MaxNumFaces", ref sval))
            {
                this.MaxNumFaces.Text = sval;
            }
            else
            {
                this.MaxNumFaces.Text = "10000";
            }
            // SetOptions runs for both layouts. SetPlantOptions and GetInsulationSettings run only
            // for the None type, because they set controls that the AutoCAD layout hides.
            SetOptions();
            if (EllaVioGV.GetAcadVersionType() == AutocadType.None)
            {
                SetPlantOptions();
                GetInsulationSettings();
            }
            sval = "";

            // Reads the same key SetOptions already read. The missing-key case differs: here the
            // box is unchecked while EllaVioGV.ExportNestedEntities keeps its value until OK
            // writes it.
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref sval))
            {
                if (sval.Equals("YES"))
                {
                    EllaVioGV.ExportNestedEntities = true;
                    this.ExportNestedEntities.IsChecked = true;
                }
                else
                {
                    EllaVioGV.ExportNestedEntities = false;
                    this.ExportNestedEntities.IsChecked = false;
                }
            }
            else
            {
                this.ExportNestedEntities.IsChecked = false;
            }
            sval = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "HatchPatternOptions", ref sval))
            {
                // Stored "-1" selects "All" and "0" selects "None". Any other number is a combo
                // index that is converted to a percentage for EllaVioGV._HatchPatternOptions.
                if(sval.Equals("-1"))
                {
                    EllaVioGV._HatchPatternOptions = -1;
                    HatchPatternCombo.SelectedIndex = 0;
                }
                else if(sval.Equals("0"))
                {
                    EllaVioGV._HatchPatternOptions = 0;
                    HatchPatternCombo.SelectedIndex = 1;
                }
                else
                {
                    int val;
                    if(int.TryParse(sval, out val))
                    {
                        // Example: stored "3" selects index 3 ("20%") and sets
                        // _HatchPatternOptions to (3 - 1) * 10 = 20. A value that does not parse
                        // leaves both the global and the combo untouched.
                        EllaVioGV._HatchPatternOptions = (val - 1) * 10;  
                        HatchPatternCombo.SelectedIndex = val;
                    }
                }
            }
            else
            {
                EllaVioGV._HatchPatternOptions = -1;
                HatchPatternCombo.SelectedIndex = 0;
            }
            sval = "";
            // A stored value always wins. Without one, the AutoCAD layout checks the box and the
            // None layout mirrors the current EllaVioGV._bIncludeAcadEntities.
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcadEntities", ref sval))
            {

                if (sval.Equals("YES"))
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                    this.IncludeAcad.IsChecked = true;
                }
                else
                {
                    EllaVioGV._bIncludeAcadEntities = false;
                    this.IncludeAcad.IsChecked = false;
                }
            }
            else
            {
                if (EllaVioGV.GetAcadVersionType() != AutocadType.None)
                {
                    this.IncludeAcad.IsChecked = true;
                }
                else
                {
                    this.IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
                }
            }
            // These four controls are hidden in both layouts, including IncludeAcad, which the
            // AutoCAD branch made visible above. OKButton_Click_1 still reads their IsChecked
            // values and writes them.
            hhj.Visibility = System.Windows.Visibility.Collapsed;
            IncludeAcad.Visibility = System.Windows.Visibility.Collapsed;
            hg1.Visibility = System.Windows.Visibility.Collapsed;
            OptimizeFileSize.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Fills the importing-program combo and restores the general flags. Each key sets a
        /// checkbox and, for most keys, the matching EllaVioGV field. An exception shows error 91
        /// and skips the reads that follow it.
        /// </summary>
        private void SetOptions()
        {
            try
            {
                // OK stores the combo's index as "ImportingProgram". This method adds the items
                // but selects none.
                this.ImportingProCombo.Items.Add("Revit");
                this.ImportingProCombo.Items.Add("Navisworks");
                this.ImportingProCombo.Items.Add("BIMvision");
                this.ImportingProCombo.Items.Add("Solibri");
                this.ImportingProCombo.Items.Add("Trimble Connect");
                this.ImportingProCombo.Items.Add("Others");
                string sval = "";
                // ExportToRevit "YES" maps to ImportingProgram 0. Any other value, a missing key
                // or an exception maps to 1 with the box unchecked.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportToRevit", ref sval))
                {
                    try
                    {
                        int ival;
                        Int32.TryParse(sval, out ival);
                        if (sval.Equals("YES"))
                        {
                            EllaVioGV.ImportingProgram = 0;
                            this.ExportForRevit.IsChecked = true;
                        }
                        else
                        {
                            EllaVioGV.ImportingProgram = 1;
                            this.ExportForRevit.IsChecked = false;
                        }
                    }
                    catch
                    {
                        EllaVioGV.ImportingProgram = 1;
                        this.ExportForRevit.IsChecked = false;
                    }
                }
                else
                {
                    EllaVioGV.ImportingProgram = 1;
                    this.ExportForRevit.IsChecked = false;
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref sval))
                {
                    if (sval.Equals("YES"))
                    {
                        this.ShowColorCheck.IsChecked = true;
                        EllaVioGV.m_bShowColor = true;
                    }
                    else
                    {
                        EllaVioGV.m_bShowColor = false;
                        this.ShowColorCheck.IsChecked = false;
                    }
                }
                else
                {
                    // A missing ShowColor key only checks the box. EllaVioGV.m_bShowColor keeps
                    // its current value until OK writes it.
                    this.ShowColorCheck.IsChecked = true;
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref sval))
                {
                    if (sval.Equals("YES"))
                    {
                        EllaVioGV.ExportNestedEntities = true;
                        this.ExportNestedEntities.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV.ExportNestedEntities = false;
                        this.ExportNestedEntities.IsChecked = false;
                    }
                }
                sval = "";
                // Only "YES" touches EllaVioGV.ExportLayer. Any other stored value just unchecks
                // the box, and the global follows when OK writes ExportLayerCheck.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportLayer", ref sval))
                {
                    if (sval.Equals("YES"))
                    {
                        EllaVioGV.ExportLayer = true;
                        this.ExportLayerCheck.IsChecked = true;
                    }
                    else
                    {
                        this.ExportLayerCheck.IsChecked = false;
                    }
                }
                sval = "";
                // A missing key defaults to exporting only properties that have values.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportWithValueOnly", ref sval))
                {
                    if (sval.Equals("YES"))
                    {
                        EllaVioGV._bExportWithValueOnly = true;
                        this.ExportWithValueOnly.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV._bExportWithValueOnly = false;
                        this.ExportWithValueOnly.IsChecked = false;
                    }
                }
                else
                {
                    EllaVioGV._bExportWithValueOnly = true;
                    this.ExportWithValueOnly.IsChecked = true;
                }
                sval = "";
                // "YES", or a missing key, means the default limit is used and the number box is
                // disabled. "NO" enables the box for a custom value, which OK validates.
                if (GeneralUtils.ReadFromRegistry("Settings", "UseMaxNumFaces", ref sval))
                {

                    if (sval.Equals("YES"))
                    {
                        MaxNumFaces.IsEnabled = false;
                        maxnumlbl.IsChecked = true;
                    }
                    else
                    {
                        MaxNumFaces.IsEnabled = true;
                        maxnumlbl.IsChecked = false;
                    }
                }
                else
                {
                    MaxNumFaces.IsEnabled = false;
                    maxnumlbl.IsChecked = true;

                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "MaxNumFaces", ref sval))
                {

                    this.MaxNumFaces.Text = sval;
                }
                sval = "";
                // A missing key defaults to optimizing file size.
                if (GeneralUtils.ReadFromRegistry("Settings", "OptimizeFileSize", ref sval))
                {

                    if (sval.Equals("YES"))
                    {
                        this.OptimizeFileSize.IsChecked = true; EllaVioGV.bReduceFileSize = true;
                    }
                    else
                    {
                        EllaVioGV.bReduceFileSize = false;
                        this.OptimizeFileSize.IsChecked = false;
                    }
                }
                else
                {
                    this.OptimizeFileSize.IsChecked = true;
                    EllaVioGV.bReduceFileSize = true;
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 91 " + ex.Message);
            }

        }
        /// <summary>
        /// Restores insulation and the property mode for the None layout. PropertiesMode "0" is
        /// Component, "1" is Standard, any other stored value is Tabbed, and a missing key means
        /// Component. Errors show code 142.
        /// </summary>
        private void SetPlantOptions()
        {
            try
            {
                string sval = "";
                // A missing key leaves both the box and EllaVioGV.AddInsulation as they were.
                if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref sval))
                {
                    if (sval.Equals("YES"))
                    {
                        this.IncludeInsulation.IsChecked = true;
                        EllaVioGV.AddInsulation = true;
                    }
                    else
                    {
                        this.IncludeInsulation.IsChecked = false;
                        EllaVioGV.AddInsulation = false;
                    }
                }
                string sval1 = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "PropertiesMode", ref sval1))
                {
                    if (sval1.Equals("0"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                        this.UseDefualt.IsChecked = true;
                        PropertyTab.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else if (sval1.Equals("1"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                        this.UseStandard.IsChecked = true;
                        PropertyTab.Visibility = System.Windows.Visibility.Visible;
                        sFullPath = "";
                        // The exported list loads only when a StandardPropFilePath was stored;
                        // sFullPath receives that path.
                        if (GeneralUtils.ReadFromRegistry("Settings", "StandardPropFilePath", ref sFullPath))
                        {
                            ListExportedProps();
                        }
                    }
                    else
                    {
                        PropertyTab.Visibility = System.Windows.Visibility.Visible;
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                        this.UseCustom.IsChecked = true;
                        sval1 = "";
                        // The stored path goes straight into _filename, which SetGroups and the
                        // later saves use. The label shows the path either way, but the tabs load
                        // only when that file still exists.
                        if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref _filename))
                        {
                            this.FilePathLabel1.Text = _filename;
                            if (File.Exists(_filename))
                            {
                                SetGroups(_filename, false);
                            }
                        }
                    }
                }
                else
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    this.UseDefualt.IsChecked = true;
                }
                return;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 142 " + ex.Message);
            }
        }
        /// <summary>
        /// Writes no settings; only the OK path stores the options to the registry.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TransparencyBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Shows the AutoCAD color dialog. The RGB values are copied to EllaVioGV.R/G/B and the
        /// swatch is updated only when the chosen color is by ACI; any other color kind, or a
        /// cancelled dialog, leaves them unchanged. The return value is always 0.
        /// </summary>
        private int AcadColorDialog()
        {
            ColorDialog cc = new ColorDialog();
            if (cc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var trueColor = cc.Color;
                if (trueColor.IsByAci)
                {
                    EllaVioGV.R = trueColor.ColorValue.R;
                    EllaVioGV.G = trueColor.ColorValue.G;
                    EllaVioGV.B = trueColor.ColorValue.B;
                    this.ColorImage.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)(EllaVioGV.R), (byte)(EllaVioGV.G), (byte)(EllaVioGV.B)));
                }
            }
            return 0;
        }
        private void SetColorButton_Click(object sender, RoutedEventArgs e)
        {
            this.AcadColorDialog();
        }

        /// <summary>
        /// While the pipe color is used, the separate color button is disabled. The null check
        /// covers the handler running before SetColorButton has been assigned.
        /// </summary>
        private void UsePipeColor_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SetColorButton != null)
                {
                    this.SetColorButton.IsEnabled = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Unchecking re-enables the color button so a separate insulation color can be picked.
        /// </summary>
        private void UsePipeColor_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SetColorButton != null)
                {
                    this.SetColorButton.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Turning insulation on enables the transparency, color and pipe-color controls together.
        /// All three must exist before any is changed.
        /// </summary>
        private void IncludeInsulation_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.TransparencyBox != null && this.SetColorButton != null && this.UsePipeColor != null)
                {
                    this.TransparencyBox.IsEnabled = true;
                    this.SetColorButton.IsEnabled = true;
                    this.UsePipeColor.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Turning insulation off disables the same three controls as a group.
        /// </summary>
        private void IncludeInsulation_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.TransparencyBox != null && this.SetColorButton != null && this.UsePipeColor != null)
                {
                    this.TransparencyBox.IsEnabled = false;
                    this.SetColorButton.IsEnabled = false;
                    this.UsePipeColor.IsEnabled = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// Restores the insulation color and transparency. Values that fail to parse become 0
        /// through TryParse, so a bad R, G or B entry gives a zero channel. Errors show code 90.
        /// </summary>
        private void GetInsulationSettings()
        {
            try
            {
                string sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "UsePipeColor", ref sval))
                {

                    if (sval.Equals("YES"))
                    {
                        this.UsePipeColor.IsChecked = true; EllaVioGV.UsePipeColor = true;
                    }
                    else
                    {
                        this.UsePipeColor.IsChecked = false; EllaVioGV.UsePipeColor = false;
                    }
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "Transparency", ref sval))
                {

                    int ival;
                    Int32.TryParse(sval, out ival);
                    // The stored index is applied only when it is below the item count. A stored
                    // "-1", which DoPlant writes when nothing was selected, passes this check and
                    // clears the selection.
                    if (this.TransparencyBox.Items.Count > ival)
                    {
                        TransparencyBox.SelectedIndex = ival;
                    }
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "R", ref sval))
                {

                    int ival;
                    Int32.TryParse(sval, out ival);
                    EllaVioGV.R = ival;
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "G", ref sval))
                {

                    int ival;
                    Int32.TryParse(sval, out ival);
                    EllaVioGV.G = ival;
                }
                sval = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "B", ref sval))
                {

                    int ival;
                    Int32.TryParse(sval, out ival);
                    EllaVioGV.B = ival;
                }
                // Each channel is cast to byte, which in an unchecked context keeps only the low 8
                // bits; for example, a stored 256 shows as 0.
                this.ColorImage.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)(EllaVioGV.R), (byte)(EllaVioGV.G), (byte)(EllaVioGV.B)));
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 90 " + ex.Message);
            }
        }
        /// <summary>
        /// Turns the five tab-management buttons on or off together; within this class ListGroups
        /// calls it only with true.
        /// </summary>
        private void EnableButtons(bool b)
        {
            try
            {
                this.ModifyGroupButton.IsEnabled = b;
                this.RemoveGroupButton.IsEnabled = b;
                this.SaveGroupButton.IsEnabled = b;
                this.SaveAsGroupButton.IsEnabled = b;
                this.AddGroupButton.IsEnabled = b;
            }
            catch { }
        }
        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Removes the selected tab by building a new list without that index, then ListGroups
        /// rebinds. ListGroups reselects the first tab, or clears the property list when none
        /// remain. Example: tabs A, B, C with B selected leave A, C.
        /// </summary>
        private void RemoveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected group?")) return;
                CustomizedPropsFile _CustomizedPropsFilen = new CustomizedPropsFile();
                for (int i = 0; i < _CustomizedPropsFile._CustomizedProps.Count; i++)
                {
                    if (i != index)
                    {
                        _CustomizedPropsFilen._CustomizedProps.Add(_CustomizedPropsFile._CustomizedProps[i]);
                    }
                }
                _CustomizedPropsFile = _CustomizedPropsFilen;
                ListGroups();
                _bmodified = true;
            }
            catch { }
        }

        private void SaveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveGroups(false);
                // SaveGroups clears the flag after a write; an empty tab list leaves nothing to save.
                if (_CustomizedPropsFile._CustomizedProps.Count == 0)
                {
                    _bmodified = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// With tabs present, SaveGroups(true) always opens the Save As dialog. With no tabs, it
        /// deletes the file at _filename instead.
        /// </summary>
        private void SaveAsGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveGroups(true);
                _bmodified = false;
            }
            catch
            { }
        }

        /// <summary>
        /// SetSelectedGroup makes _CustomizedProps the selected tab before the dialog opens, so the
        /// rename applies to that tab. Afterwards ListGroups reselects the first tab.
        /// </summary>
        private void ModifyGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                EditOneFieldIFC d = new EditOneFieldIFC();
                d.bShowApplyToAll = false;
                d.DlgTitle = "Modify Tab";
                d.LabelName.Text = "New Name";
                d.Value = _CustomizedProps.Name;
                d.ShowDialog();
                if (d.OK)
                {

                    _CustomizedProps.Name = d.Value;
                    _CustomizedPropsFile._CustomizedProps[index] = _CustomizedProps;
                    ListGroups();
                    _bmodified = true;
                }
            }
            catch { }

        }

        /// <summary>
        /// Closing also runs after OK and Cancel. In Standard mode the prompt saves the standard
        /// property file through SaveProps; otherwise it saves the custom tab file through
        /// SaveGroups, and with zero tabs that deletes the file at _filename.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this._bmodified)
            {
                // Answering no closes without saving. Any exception from the save is swallowed,
                // and the window still closes.
                if (GeneralUtils.MessageAsk("You have made changes to the current settings, do you want to save these changes?"))
                {
                    try
                    {
                        if (this.UseStandard.IsChecked == true)
                        {
                            SaveProps(false);
                        }
                        else
                        {
                            SaveGroups(false);
                        }
                    }
                    catch { }

                }
            }
        }

        private void ExportedPropertiesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Matches the filter as a case-insensitive substring of ModifiedProperty, and a blank
        /// filter copies every property; for example, "dia" matches "Pipe Diameter". ItemsSource is
        /// cleared first so the list box shows the rebuilt list, and NumProps shows the match
        /// count.
        /// </summary>
        private void ApplyFilter1(string s)
        {
            try
            {
                this.PropertiesListBox.ItemsSource = null;
                PropertyListFiltered.Clear();
                foreach (PropData p in this.PropertyList)
                {
                    if (s.Trim().Length == 0)
                    {
                        PropertyListFiltered.Add(p);
                    }
                    else
                    {
                        if (p.ModifiedProperty.ToUpper().Contains(s.ToUpper()))
                        {
                            PropertyListFiltered.Add(p);
                        }
                    }
                }
                this.PropertiesListBox.ItemsSource = (IEnumerable)PropertyListFiltered;
                this.NumProps.Text = PropertyListFiltered.Count.ToString();
            }
            catch { }
        }
        private void FilterBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The text is already upper-cased and trimmed here. ApplyFilter1 upper-cases it
                // again, so both call paths match the same way.
                string s = FilterBox1.Text.ToUpper().Trim();
                ApplyFilter1(s);
            }
            catch { }
        }

        /// <summary>
        /// SaveProps(false) either overwrites an existing .ifsp without asking or opens the Save
        /// dialog. The modified flag is cleared afterwards in either case.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveProps(false);
                _bmodified = false;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 190 " + ex.Message);
            }

        }

        /// <summary>
        /// Save As is refused for an empty exported list. Unlike SaveButton_Click, it leaves
        /// _bmodified as it is.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (ExportedPropertiesList.Count > 0)
            {
                SaveProps(true);
            }
            else
            {
                GeneralUtils.DisplayMessage("No data to save!");
            }
        }
        /// <summary>
        /// Loads the standard file at sFullPath into the shared _CustomizedPropsFile, then flattens
        /// every group's properties into ExportedPropertiesList. An empty or null load returns
        /// right after the list is cleared, leaving the buttons, labels and binding as they were.
        /// Errors show code 191.
        /// </summary>
        private void ListExportedProps()
        {
            try
            {
                ExportedPropertiesList.Clear();
                GeneralUtils.SetSavedStandardProperties(sFullPath, ref _CustomizedPropsFile);
                if (_CustomizedPropsFile == null || _CustomizedPropsFile._CustomizedProps == null || _CustomizedPropsFile._CustomizedProps.Count == 0)
                {
                    return;
                }
                foreach (var p in _CustomizedPropsFile._CustomizedProps)
                {
                    foreach (var ip in p._PropData)
                    {
                        ExportedPropertiesList.Add(ip);
                    }
                }
                // Sorting produces a new list object, so the list box is unbound and rebound to
                // it.
                ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                this.ExportedPropertiesListBox.ItemsSource = null;
                this.ExportedPropertiesListBox.ItemsSource = (IEnumerable)ExportedPropertiesList;
                // TabNameEdit shows the file's GroupName, and SaveToXML writes it back from the
                // same box.
                this.TabNameEdit.Text = _CustomizedPropsFile.GroupName;
                if (File.Exists(sFullPath))
                {
                    FilePathLabel.Text = sFullPath;
                }
                if (ExportedPropertiesList.Count > 0)
                {

                    SaveButton.IsEnabled = true;
                    SaveAs.IsEnabled = true;
                    ModifyCustomPropButton.IsEnabled = true;
                    moveButton.IsEnabled = true;
                }
                else
                {
                    SaveButton.IsEnabled = false;
                    SaveAs.IsEnabled = false;
                    ModifyCustomPropButton.IsEnabled = false;
                    moveButton.IsEnabled = false;
                }

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 191 " + ex.Message);
            }
        }
        /// <summary>
        /// Renames a property of the current tab. The GroupPropertyListBox index is used directly
        /// as the _PropData index, and ListGroupProp then redraws the tab's names.
        /// </summary>
        private void ModifyCustomPropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = this.GroupPropertyListBox.SelectedIndex;
                if (index < 0) return;
                if (_CustomizedProps._PropData.Count <= index) return;
                string orignal = _CustomizedProps._PropData[index].ModifiedProperty;
                EditOneFieldIFC d = new EditOneFieldIFC();
                d.bShowApplyToAll = false;
                d.DlgTitle = "Modify Property";
                d.DlgLabel = "New Name";
                d.Value = orignal;
                d.ShowDialog();
                if (d.OK)
                {
                    _CustomizedProps._PropData[index].ModifiedProperty = d.Value;
                    _bmodified = true;
                    ListGroupProp();
                }
            }
            catch { }
        }
        /// <summary>
        /// The rename changes only ModifiedProperty, and sorting stays by Property, so the item
        /// keeps its position. Items added through AddButton_Click are the same objects held by
        /// PropertyList, so the new name shows there too.
        /// </summary>
        private void ModifyPropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = this.ExportedPropertiesListBox.SelectedIndex;
                if (index < 0) return;
                if (ExportedPropertiesList.Count <= index) return;
                string orignal = ExportedPropertiesList[index].ModifiedProperty;
                EditOneFieldIFC d = new EditOneFieldIFC();
                d.bShowApplyToAll = false;
                d.DlgTitle = "Modify Property";
                d.DlgLabel = "New Name";
                d.Value = orignal;
                d.ShowDialog();
                if (d.OK)
                {
                    ExportedPropertiesList[index].ModifiedProperty = d.Value;
                    ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                    this.ExportedPropertiesListBox.ItemsSource = null;
                    this.ExportedPropertiesListBox.ItemsSource = (IEnumerable)ExportedPropertiesList;
                    _bmodified = true;
                }
            }
            catch { }

        }
        private void ListAcadProps()
        {
            try
            {
                PropertyListAcad.Clear();
                AcadProplist.Clear();
                GeneralUtils.ListAcadProps(ref AcadProplist);
               
                // Keeps only the first topic for each Name; for example, topics A, B, A yield A
                // and B. The kept Topic objects are shared with AcadProplist.
                var set = new HashSet<string>();
                foreach (var itopic in AcadProplist)
                {
                    if (set.Add(itopic.Name))
                    {
                            string sval = "";
                            // The flag is read per name under "AcadProp". "1" checks the topic,
                            // any other stored value unchecks it, and a missing key checks it, so
                            // new topics start selected.
                            if (GeneralUtils.ReadFromRegistry("AcadProp", itopic.Name, ref sval))
                            {
                                if (sval.Equals("1"))
                                {
                                    itopic.IsChecked = true;
                                }
                                else
                                {
                                    itopic.IsChecked = false;
                                }
                            }
                            else
                            {
                                itopic.IsChecked = true;
                            }
                            {

                                PropertyListAcad.Add(itopic);
                            }
                    }
                }

                this.XDATAListView.ItemsSource = null;
                this.XDATAListView.ItemsSource = (IEnumerable)PropertyListAcad;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 192" + ex.Message);
            }
        }

        private void PropertiesListBoxModified_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectItems = this.PropertiesListBox.SelectedItems;
                if (selectItems.Count > 0)
                {
                    if ((bool)this.UseStandard.IsChecked)
                    {
                        // Standard mode skips any selection whose ModifiedProperty is already
                        // listed and adds the selected PropData objects themselves, not copies.
                        foreach (PropData p in selectItems)
                        {
                            bool bfound = false;
                            foreach (PropData ip in ExportedPropertiesList)
                            {
                                if (p.ModifiedProperty.Equals(ip.ModifiedProperty))
                                {
                                    bfound = true;
                                    break;
                                }
                            }
                            if (!bfound)
                            {
                                ExportedPropertiesList.Add(p);
                            }
                        }
                        ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                        this.ExportedPropertiesListBox.ItemsSource = null;
                        this.ExportedPropertiesListBox.ItemsSource = (IEnumerable)ExportedPropertiesList;
                        if (ExportedPropertiesList.Count > 0)
                        {
                            SaveButton.IsEnabled = true;
                            SaveAs.IsEnabled = true;
                            ModifyCustomPropButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        int index = 0;

                        // A tab must be selected. _CustomizedProps is taken to be that tab,
                        // because GroupListView_SelectionChanged calls SetSelectedGroup.
                        index = this.GroupListView.SelectedIndex;
                        if (index == -1)
                        {
                            GeneralUtils.DisplayMessage("No Tab name has been specified to add these properties to.");
                            return;
                        }
                        // Tab mode skips by Property rather than ModifiedProperty and adds new
                        // PropData copies that carry only Property and ModifiedProperty.
                        if (_CustomizedProps != null && _CustomizedProps._PropData != null)
                        {
                            foreach (PropData p in selectItems)
                            {
                                bool bfound = false;
                                foreach (PropData ip in _CustomizedProps._PropData)
                                {
                                    if (p.Property.Equals(ip.Property))
                                    {
                                        bfound = true;
                                        break;
                                    }
                                }
                                if (!bfound)
                                {
                                    PropData pd = new PropData();
                                    pd.Property = p.Property;
                                    pd.ModifiedProperty = p.ModifiedProperty;
                                    this._CustomizedProps._PropData.Add(pd);
                                    // The name is appended to the list box directly instead of
                                    // redrawn by ListGroupProp, so new names appear at the end.
                                    GroupPropertyListBox.Items.Add(pd.ModifiedProperty);
                                    _CustomizedPropsFile._CustomizedProps[index] = _CustomizedProps;
                                }
                            }
                        }
                        var selectedItems = GroupPropertyListBox.SelectedItems;
                    }
                }
                else
                {
                    GeneralUtils.DisplayMessage("No Properties have been selected to add");
                }
            }
            catch { }
        }

        /// <summary>
        /// Standard mode removes the selected PropData items from ExportedPropertiesList. Tab mode
        /// asks for confirmation and then removes by displayed name.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((bool)this.UseStandard.IsChecked)
                {
                    var selectItems = this.ExportedPropertiesListBox.SelectedItems;
                    if (selectItems.Count > 0)
                    {
                        foreach (PropData p in selectItems)
                        {
                            ExportedPropertiesList.Remove(p);
                        }
                        this.ExportedPropertiesListBox.ItemsSource = null;
                        this.ExportedPropertiesListBox.ItemsSource = (IEnumerable)ExportedPropertiesList;
                        if (ExportedPropertiesList.Count > 0)
                        {
                            SaveButton.IsEnabled = true;
                            SaveAs.IsEnabled = true;
                            ModifyCustomPropButton.IsEnabled = true;
                        }
                        else
                        {
                            SaveButton.IsEnabled = false;
                            SaveAs.IsEnabled = false;
                            ModifyCustomPropButton.IsEnabled = false;
                        }
                    }
                    else
                    {
                        GeneralUtils.DisplayMessage("No Properties have been selected to remove");
                    }
                }
                else
                {
                    int index = 0;

                    index = this.GroupListView.SelectedIndex;
                    if (index == -1)
                    {
                        GeneralUtils.DisplayMessage("No Tab name has been specified to remove these properties from.");
                        return;
                    }

                    var selectedItems = GroupPropertyListBox.SelectedItems;
                    if (selectedItems.Count <= 0) return;
                    if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected properties?")) return;
                    List<PropData> Propsnew = new List<PropData>();
                    // Keeps each PropData whose ModifiedProperty matches none of the selected list
                    // strings, ignoring case. Example: selecting "Size" also drops another entry
                    // named "SIZE".
                    foreach (PropData p in _CustomizedProps._PropData)
                    {
                        bool bfound = false;
                        foreach (var ip in selectedItems)
                        {
                            if (ip.ToString().Equals(p.ModifiedProperty, StringComparison.OrdinalIgnoreCase))
                            {
                                bfound = true;
                                break;
                            }
                        }
                        if (!bfound)
                        {
                            Propsnew.Add(p);
                        }
                    }
                    _CustomizedProps._PropData = Propsnew;
                    _CustomizedPropsFile._CustomizedProps[index] = _CustomizedProps;
                    ListGroupProp();
                    _bmodified = true;
                }
            }
            catch
            { }
        }

        private void GroupPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // This handler only enables; clearing the selection leaves both buttons enabled.
                if (this.GroupPropertyListBox.SelectedIndex == -1) return;
                this.RemoveButton.IsEnabled = true;
                this.ModifyCustomPropButton.IsEnabled = true;
                return;
            }
            catch
            { }
        }

        /// <summary>
        /// Deletes the standard property file at sFullPath after confirmation and empties the
        /// exported list. With no file at that path, nothing happens. A failed delete is swallowed
        /// before the list is touched.
        /// </summary>
        private void moveButton_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(sFullPath))
            {
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove file " + sFullPath))
                {
                    return;
                }
                try
                {
                    File.Delete(sFullPath);
                    ExportedPropertiesList.Clear();
                    ExportedPropertiesListBox.ItemsSource = null;
                    FilePathLabel.Text = "";
                }
                catch { }
            }
        }

        /// <summary>
        /// Standard mode shows the standard tab and moves TabControlMain to page 1. The custom
        /// handler below differs only in which tab is visible; the default-mode handler hides both
        /// tabs and returns to page 0.
        /// </summary>
        private void UseStandard_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = System.Windows.Visibility.Visible;
                CustomTap.Visibility = System.Windows.Visibility.Collapsed;
                AddButton.Visibility = System.Windows.Visibility.Visible;
                RemoveButton.Visibility = System.Windows.Visibility.Visible;
                PropertyTab.Visibility = System.Windows.Visibility.Visible;
                TabControlMain.SelectedIndex = 1;
            }
            catch { }
        }

        private void AlwaysUseCustom_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = System.Windows.Visibility.Collapsed;
                CustomTap.Visibility = System.Windows.Visibility.Visible;
                AddButton.Visibility = System.Windows.Visibility.Visible;
                RemoveButton.Visibility = System.Windows.Visibility.Visible;
                PropertyTab.Visibility = System.Windows.Visibility.Visible;
                TabControlMain.SelectedIndex = 1;
            }
            catch { }
        }

        private void UseDefualt_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = System.Windows.Visibility.Collapsed;
                CustomTap.Visibility = System.Windows.Visibility.Collapsed;
                AddButton.Visibility = System.Windows.Visibility.Collapsed;
                RemoveButton.Visibility = System.Windows.Visibility.Collapsed;
                PropertyTab.Visibility = System.Windows.Visibility.Collapsed;
                TabControlMain.SelectedIndex = 0;
            }
            catch { }
        }
        /// <summary>
        /// Writes the insulation and color settings, then the property mode and its file path. It
        /// then sets EllaVioGV._ExportedPropertyMode and, outside custom-tab mode,
        /// EllaVioGV.PropertyList. Errors show code 194.
        /// </summary>
        private void DoPlant()
        {
            try
            {
                if ((bool)this.IncludeInsulation.IsChecked)
                {
                    EllaVioGV.AddInsulation = true;
                    GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "YES");

                }
                else
                {
                    EllaVioGV.AddInsulation = false;
                    GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "NO");
                }
                // TransparencyValue comes from the field. Transparency is the combo index, -1 when
                // nothing is selected, and GetInsulationSettings reads it back.
                GeneralUtils.WriteToRegistry("Settings", "TransparencyValue", this.transparency.ToString());
                GeneralUtils.WriteToRegistry("Settings", "Transparency", this.TransparencyBox.SelectedIndex.ToString());
                GeneralUtils.WriteToRegistry("Settings", "UsePipeColor", (bool)this.UsePipeColor.IsChecked ? "YES" : "NO");
                GeneralUtils.WriteToRegistry("Settings", "R", EllaVioGV.R.ToString());
                GeneralUtils.WriteToRegistry("Settings", "G", EllaVioGV.G.ToString());
                GeneralUtils.WriteToRegistry("Settings", "B", EllaVioGV.B.ToString());
                if ((bool)this.UseDefualt.IsChecked)
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "0");
                }
                else if ((bool)this.UseStandard.IsChecked)
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                    // The stored path is the label text: the last standard file loaded or saved
                    // through this window, or empty after moveButton_Click.
                    GeneralUtils.WriteToRegistry("Settings", "StandardPropFilePath", FilePathLabel.Text);
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "1");
                }
                else
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", FilePathLabel1.Text);
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "2");
                }

                if ((bool)this.UseCustom.IsChecked)
                {
                    // This return ends only DoPlant. OKButton_Click_1 still sets OK and closes,
                    // with PropertiesMode "2" already written and the mode left as Tabbed.
                    if (this._CustomizedPropsFile._CustomizedProps.Count == 0)
                    {
                        GeneralUtils.DisplayMessage("You have selected 'Use Customized Tabs Properties' but no properties have been specified.");
                        return;
                    }
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                }
                else
                {
                    // Outside custom-tab mode, the final mode depends only on
                    // ExportedPropertiesList: non-empty gives Standard and empty gives Component,
                    // whichever of the two radio buttons is checked.
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    int i = this.ExportedPropertiesList.Count;
                    EllaVioGV.PropertyList.Clear();
                    foreach (var pr in ExportedPropertiesList)
                    {
                        EllaVioGV.PropertyList.Add(pr);
                    }
                    {
                        if (EllaVioGV.PropertyList.Count > 0)
                        {
                            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                        }
                        else
                        {
                            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                        }
                    }
                }

            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 194 " + ex1.Message);
            }
        }
        /// <summary>
        /// Writes every general option first, then either the plant settings or the AutoCAD topic
        /// flags, and finally closes with OK true. An exception shows code 193 and keeps the window
        /// open.
        /// </summary>
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((bool)this.maxnumlbl.IsChecked)
                {
                    GeneralUtils.WriteToRegistry("Settings", "UseMaxNumFaces", "YES");
                }
                else
                {
                    // "NO" is stored before the number is checked. A value of 1 or less, or text
                    // that fails to parse (giving 0), shows a message, resets the box to
                    // GeneralUtils.GetMaxNumber() and returns before anything after this is
                    // written. Example: "1" is refused, "2" is stored.
                    GeneralUtils.WriteToRegistry("Settings", "UseMaxNumFaces", "NO");
                    try
                    {
                        int ival;
                        Int32.TryParse(this.MaxNumFaces.Text, out ival);
                        if (ival <= 1)
                        {
                            GeneralUtils.DisplayMessage("Max. number must be greater than 1");
                            this.MaxNumFaces.Text = (GeneralUtils.GetMaxNumber()).ToString();
                            return;
                        }
                        GeneralUtils.WriteToRegistry("Settings", "MaxNumFaces", this.MaxNumFaces.Text);
                    }
                    catch
                    {
                        GeneralUtils.DisplayMessage("Invalid number");
                        return;
                    }
                }
                if ((bool)this.ShowColorCheck.IsChecked)
                {
                    EllaVioGV.m_bShowColor = true;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "YES");
                }
                else
                {
                    EllaVioGV.m_bShowColor = false;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "NO");
                }
                // Inverse of the constructor's mapping: index 0 or -1 stores "-1", index 1 stores
                // "0", and index n above 1 stores n.
                int index = this.HatchPatternCombo.SelectedIndex;
                string val = "-1";
                if (index == 1)
                {
                    val = "0";
                }else if(index > 1)
                {
                    val = index.ToString();
                }
                GeneralUtils.WriteToRegistry("Settings", "HatchPatternOptions", val);
                if ((bool)this.ExportNestedEntities.IsChecked)
                {

                    EllaVioGV.ExportNestedEntities = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportNestedEntities", "YES");
                }
                else
                {
                    EllaVioGV.ExportNestedEntities = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportNestedEntities", "NO");
                }
                if ((bool)this.OptimizeFileSize.IsChecked)
                {

                    EllaVioGV.bReduceFileSize = true;
                    GeneralUtils.WriteToRegistry("Settings", "OptimizeFileSize", "YES");
                }
                else
                {
                    EllaVioGV.bReduceFileSize = false;
                    GeneralUtils.WriteToRegistry("Settings", "OptimizeFileSize", "NO");
                }
                if ((bool)this.ExportWithValueOnly.IsChecked)
                {
                    EllaVioGV._bExportWithValueOnly = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWithValueOnly", "YES");
                }
                else
                {
                    EllaVioGV._bExportWithValueOnly = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWithValueOnly", "NO");
                }
                // Stored from the combo selection, so it is -1 when nothing is selected.
                GeneralUtils.WriteToRegistry("Settings", "ImportingProgram", this.ImportingProCombo.SelectedIndex.ToString());
                GeneralUtils.WriteToRegistry("Settings", "ExportToRevit", (bool)this.ExportForRevit.IsChecked ? "YES" : "NO");
                if ((bool)this.IncludeAcad.IsChecked)
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadEntities", "YES");
                }
                else
                {
                    EllaVioGV._bIncludeAcadEntities = false;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadEntities", "NO");
                }
                GeneralUtils.WriteToRegistry("Settings", "ExportLayer", (bool)this.ExportLayerCheck.IsChecked ? "YES" : "NO");
                if ((bool)this.ExportLayerCheck.IsChecked)
                {
                    EllaVioGV.ExportLayer = true;
                }
                else
                {
                    EllaVioGV.ExportLayer = false;
                }

                // Same layout split as the constructor. None runs DoPlant; any other type rebuilds
                // EllaVioGV.PropertyList from the checked topics.
                if (EllaVioGV.GetAcadVersionType() == AutocadType.None)
                {
                    DoPlant();
                }
                else
                {
                    EllaVioGV.PropertyList.Clear();
                    int i = 0;
                    foreach (Topic itopic in PropertyListAcad)
                    {
                        // Every listed topic writes "1" or "0", the flags ListAcadProps reads on
                        // the next open. Only checked topics reach EllaVioGV.PropertyList.
                        GeneralUtils.WriteToRegistry("AcadProp", itopic.Name, itopic.IsChecked ? "1" : "0");
                        if (itopic.IsChecked)
                        {
                            // Topic entries use the topic name for both Property and
                            // ModifiedProperty and carry the topic's XdataList.
                            PropData pd = new PropData();
                            pd.Property = itopic.Name;
                            pd.ModifiedProperty = itopic.Name;
                            pd.XdataList = itopic.XdataList;
                            EllaVioGV.PropertyList.Add(pd);
                        }
                        i++;
                    }
                }
                OK = true;
                this.Close();
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 193" + ex1.Message);
            }
        }
        private void maxnumlbl_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The direction depends on MaxNumFaces.AcceptsReturn. When it is false, checking
                // disables the number box, matching what SetOptions sets for "YES"; when it is
                // true, the effect is reversed.
                if (!MaxNumFaces.AcceptsReturn)
                {
                    MaxNumFaces.IsEnabled = false;
                }
                else
                {
                    MaxNumFaces.IsEnabled = true;
                }
            }
            catch { }
        }

        private void maxnumlbl_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the checked handler: with AcceptsReturn false, unchecking enables the
                // box for a custom limit.
                if (!MaxNumFaces.AcceptsReturn)
                {
                    MaxNumFaces.IsEnabled = true;
                }
                else
                {
                    MaxNumFaces.IsEnabled = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// Rebinds GroupListView to the tab list and selects the first tab, which raises
        /// SelectionChanged and loads that tab's properties. With no tabs, it empties the current
        /// tab's properties and redraws the empty list.
        /// </summary>
        private void ListGroups()
        {
            try
            {
                this.GroupListView.ItemsSource = null;
                this.GroupListView.ItemsSource = (IEnumerable)_CustomizedPropsFile._CustomizedProps;
                if (_CustomizedPropsFile._CustomizedProps.Count > 0)
                {
                    this.GroupListView.SelectedIndex = 0;
                    EnableButtons(true);
                }
                else
                {
                    if (_CustomizedProps != null)
                    {
                        _CustomizedProps._PropData.Clear();
                    }
                    ListGroupProp();
                }
            }
            catch { }
        }

        private void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_CustomizedPropsFile == null)
                {
                    GeneralUtils.DisplayMessage("No group has been specified!");
                    return;
                }
                int index = CompTypeListBox.SelectedIndex;

                if ((bool)CompSpecificCheck.IsChecked)
                {
                    if (index == -1 || index == 0)
                    {
                        GeneralUtils.DisplayMessage("You have selected 'Component Specific Tab' option. You must select a component from the above list first. The 'ALL' option does not apply.");
                        return;
                    }
                }
                // CompTypeListBox has an extra first entry ("ALL") ahead of
                // EllaVioGV._PropListData, so list index n maps to _PropListData[n - 1]. The
                // one-tab-per-component check runs whenever a component is selected, even when an
                // "ALL" tab is being added.
                if (index > 0)
                {
                    index--;
                    if (EllaVioGV._PropListData.Count <= index) return;
                    string Namevar = EllaVioGV._PropListData[index].Name;
                    foreach (var props in _CustomizedPropsFile._CustomizedProps)
                    {
                        if (props.OrignalName.Equals(Namevar))
                        {
                            GeneralUtils.DisplayMessage("Component name: '" + Namevar + "' already has a tab");
                            return;
                        }
                    }
                }
                EditOneFieldIFC d = new EditOneFieldIFC();
                d.bShowApplyToAll = false;
                d.DlgTitle = "Add New Tab";
                d.DlgLabel = "Tab Name";
                // Built before the dialog shows; _CustomizedProps points at this new tab only
                // once the dialog is confirmed and the tab is added.
                CustomizedProps newTab = new CustomizedProps();
                if ((bool)CompSpecificCheck.IsChecked)
                {
                    if (EllaVioGV._PropListData.Count <= index) return;
                    CustomizedProps  _propClass = EllaVioGV._PropListData[index];
                    d.Value = _propClass.Name;
                    newTab.OrignalName = _propClass.Name;
                }
                else
                {
                    // Default name counts existing tabs; for example, with two tabs the dialog
                    // offers "Tab-3".
                    d.Value = "Tab-" + (this._CustomizedPropsFile._CustomizedProps.Count + 1).ToString();
                    newTab.OrignalName = "ALL";
                }
                d.ShowDialog();
                if (d.OK)
                {
                    
                    _CustomizedProps = newTab;
                    _CustomizedProps.Name = d.Value;
                    _CustomizedPropsFile._CustomizedProps.Add(_CustomizedProps);
                    ListGroups();
                    _bmodified = true;
                }

            }
            catch { }
        }

        private void CompTypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 ("ALL") and no selection leave the property list unchanged. Any other
                // index n maps to _PropListData[n - 1].
                int index = CompTypeListBox.SelectedIndex;
                if (index == -1) return;
                if (index == 0) return;
                index--;
                if (EllaVioGV._PropListData.Count <= index) return;
                CustomizedProps  _propClass = EllaVioGV._PropListData[index];
                PropertyList.Clear();
                PropertyListFiltered.Clear();
                foreach (var iprop in _propClass._PropData)
                {
                    // ClassName is written onto the PropData objects held in
                    // EllaVioGV._PropListData itself, not onto copies.
                    iprop.ClassName = _propClass.Name;
                    this.PropertyList.Add(iprop);
                    this.PropertyListFiltered.Add(iprop);
                }
                this.NumProps.Text = PropertyListFiltered.Count.ToString();
                // The count is taken before sorting, which does not change it. Both lists are
                // re-sorted by Property and rebound so the filter starts from sorted order.
                this.PropertyList = this.PropertyList.OrderBy(n => n.Property).ToList();
                this.PropertyListFiltered = this.PropertyListFiltered.OrderBy(n => n.Property).ToList();
                this.PropertiesListBox.ItemsSource = null;
                this.PropertiesListBox.ItemsSource = (IEnumerable)PropertyListFiltered;
                this.g1.Header = EllaVioGV.Translate("All Standard Properties [" + this.PropertyListFiltered.Count.ToString() + "]");
                return;
            }
            catch { }
        }

        private bool SetSelectedGroup(ref int index)
        {
            try
            {
                // Returns false for no selection or an index past the tab list. Otherwise it makes
                // that tab current and syncs CompSpecificCheck: unchecked for OrignalName "ALL",
                // checked for any other name. An exception, such as a null OrignalName, also
                // returns false.
                index = this.GroupListView.SelectedIndex;
                if (index == -1) return false;
                if (index >= _CustomizedPropsFile._CustomizedProps.Count) return false;
                _CustomizedProps = _CustomizedPropsFile._CustomizedProps[index];
                if (_CustomizedProps.OrignalName.Equals("ALL"))
                {
                    CompSpecificCheck.IsChecked = false;
                }
                else
                {
                    CompSpecificCheck.IsChecked = true;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        private void ListGroupProp()
        {
            try
            {
                // Fills GroupPropertyListBox through Items, skipping entries with an empty
                // Property. It disables the modify button when nothing is listed but never enables
                // it.
                this.GroupPropertyListBox.Items.Clear();
                foreach (var p in _CustomizedProps._PropData)
                {
                    if (p.Property.Length > 0)
                    {
                        this.GroupPropertyListBox.Items.Add(p.ModifiedProperty);
                    }
                }
                if (GroupPropertyListBox.Items.Count == 0)
                {
                    this.ModifyCustomPropButton.IsEnabled = false;
                }
            }
            catch
            {
            }
        }
        private void GroupListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                ListGroupProp();
                return;
            }
            catch
            { }
        }

        private void AddTabGroupButton_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// _CustomizedPropsFile is the same field the custom tab view reads. After this call it
        /// holds one group named "Standard" containing the exported properties, and
        /// EllaVioGV.PropertyList has been refilled as a side effect. StreamWriter(path) overwrites
        /// any existing file at sFullPath.
        /// </summary>
        private void SaveToXML()
        {
            this._CustomizedPropsFile = new CustomizedPropsFile();
            // TabNameEdit was filled from the loaded file's GroupName by ListExportedProps or
            // OpenButton_Click, so an unchanged box keeps the name.
            this._CustomizedPropsFile.GroupName = this.TabNameEdit.Text.Trim();
            List<CustomizedProps> _CustomizedPropList = new List<CustomizedProps>();
            EllaVioGV.PropertyList.Clear();
            foreach (var a in ExportedPropertiesList)
            {
                EllaVioGV.PropertyList.Add(a);
            }
            CustomizedProps  _CustomizedProps1 = new CustomizedProps();
            _CustomizedProps1.Name = "Standard";
            foreach (PropData p in EllaVioGV.PropertyList)
            {
                _CustomizedProps1._PropData.Add(p);
            }
            _CustomizedPropList.Add(_CustomizedProps1);
            this._CustomizedPropsFile._CustomizedProps = _CustomizedPropList;

            System.Xml.Serialization.XmlSerializer producerializer = new System.Xml.Serialization.XmlSerializer(_CustomizedPropsFile.GetType());
            StreamWriter samwriter = new StreamWriter(sFullPath);
            producerializer.Serialize(samwriter, _CustomizedPropsFile);
            samwriter.Close();
        }
        /// <summary>
        /// Returns false when the dialog is cancelled. On success it saves, records the path as
        /// "PropertyFileLocation" and shows it in FilePathLabel, from which DoPlant later stores
        /// StandardPropFilePath.
        /// </summary>
        private bool SaveByDialog()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Property File (*.ifsp)|*.ifsp";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog().Value)
            {
                sFullPath = dlg.FileName;
                SaveToXML();
                GeneralUtils.WriteToRegistry("Settings", "PropertyFileLocation", sFullPath);
                GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                this.FilePathLabel.Text = sFullPath;
                return true;
            }
            return false;
        }
        private bool SaveProps(bool bshow)
        {
            // With bshow false, an existing sFullPath is overwritten without a dialog. The dialog
            // opens only when no file exists there, for example on a first save while sFullPath is
            // still "".
            if (!bshow)
            {


                if (File.Exists(sFullPath))
                {
                    SaveToXML();
                    GeneralUtils.WriteToRegistry("Settings", "PropertyFileLocation", sFullPath);
                    return true;
                }
                else
                {
                    return SaveByDialog();
                }
            }
            return SaveByDialog();
        }
        private void OpenGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Custom Property File(*.ifcp) | *.ifcp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog().Value)
                {
                    // _filename is set before SetGroups, because SetGroups shows _filename rather
                    // than its argument. The path is written to the registry at once, before OK.
                    _filename = dlg.FileName;
                    SetGroups(dlg.FileName, true);
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", _filename);
                    FilePathLabel1.Text = _filename;
                }
            }
            catch { }
        }
        private void SaveGroupsToXML()
        {
            try
            {
                // Serializes the whole tab set to _filename, overwriting the file. On error it
                // shows the message and rethrows, so callers skip their "saved" message and leave
                // _bmodified set.
                System.Xml.Serialization.XmlSerializer producerializer = new System.Xml.Serialization.XmlSerializer(_CustomizedPropsFile.GetType());
                StreamWriter samwriter = new StreamWriter(_filename);
                producerializer.Serialize(samwriter, _CustomizedPropsFile);
                samwriter.Close();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : " + ex.Message);
                throw;
            }
        }

        private void ShowSaveAs(string sname = "")
        {
            // sname pre-fills the file name. Cancelling changes nothing; a successful save records
            // the path, clears _bmodified and updates the label.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Custom Property File (*.ifcp)|*.ifcp";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            dlg.FileName = sname;
            if (dlg.ShowDialog().Value)
            {
                _filename = dlg.FileName;
                SaveGroupsToXML();
                GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", dlg.FileName);
                _bmodified = false;
                FilePathLabel1.Text = _filename;
            }
        }
        private void SaveGroups(bool saveas)
        {
            // With tabs present, saveas always asks for a file. Otherwise an existing _filename is
            // overwritten and the flag cleared, and a missing file falls back to the dialog.
            // Deleting on zero tabs swallows errors and leaves _bmodified unchanged.
            if (_CustomizedPropsFile._CustomizedProps.Count > 0)
            {

                if (saveas)
                {
                    ShowSaveAs();
                    return;
                }
                if (File.Exists(_filename))
                {
                    SaveGroupsToXML();
                    GeneralUtils.DisplayMessage("File: " + _filename + " has been saved");
                    _bmodified = false;
                }
                else
                {
                    ShowSaveAs();
                }
            }
            else
            {
                if (File.Exists(_filename))
                {
                    try
                    {
                        File.Delete(_filename);
                    }
                    catch { }
                }
            }
        }
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is emptied before the dialog opens.
                this.ExportedPropertiesListBox.ItemsSource = null;
                ExportedPropertiesList.Clear();
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Property File(*.ifsp) | *.ifsp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog().Value)
                {
                    sFullPath = dlg.FileName;

                    ExportedPropertiesList.Clear();
                    // Loads through GeneralUtils.SetSTDProps into the shared _CustomizedPropsFile,
                    // then flattens every group and sorts by Property as ListExportedProps does.
                    GeneralUtils.SetSTDProps(sFullPath, ref _CustomizedPropsFile);
                    this.TabNameEdit.Text = _CustomizedPropsFile.GroupName;
                    foreach (var p in _CustomizedPropsFile._CustomizedProps)
                    {
                        foreach (var ip in p._PropData)
                        {
                            ExportedPropertiesList.Add(ip);
                        }
                    }
                    ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();

                    this.ExportedPropertiesListBox.ItemsSource = (IEnumerable)ExportedPropertiesList;
                    // EllaVioGV.PropertyList is refilled as soon as a file is opened, before OK is
                    // pressed.
                    EllaVioGV.PropertyList.Clear();
                    foreach (var a in ExportedPropertiesList)
                    {
                        EllaVioGV.PropertyList.Add(a);
                    }
                    FilePathLabel.Text = sFullPath;
                    SaveButton.IsEnabled = true;
                    SaveAs.IsEnabled = true;
                    // Button state follows whether the loaded file produced any properties,
                    // overriding the unconditional enable just above.
                    if (ExportedPropertiesList.Count > 0)
                    {
                        SaveButton.IsEnabled = true;
                        SaveAs.IsEnabled = true;
                        ModifyCustomPropButton.IsEnabled = true;
                    }
                    else
                    {
                        SaveButton.IsEnabled = false;
                        SaveAs.IsEnabled = false;
                        ModifyCustomPropButton.IsEnabled = false;
                    }
                }
            }
            catch { }
        }
        private void SetGroups(string FileName, bool shoemessage)
        {
            try
            {
                // Loads through GeneralUtils.SetGroups into _CustomizedPropsFile, passing
                // shoemessage through, then ListGroups selects the first tab. The Add button is
                // enabled here only for a non-empty GroupName, though ListGroups also enables it
                // whenever tabs exist.
                this.GroupListView.ItemsSource = null;
                GeneralUtils.SetGroups(FileName, shoemessage, ref _CustomizedPropsFile);
                ListGroups();
                FilePathLabel1.Text = _filename;
                if (this._CustomizedPropsFile.GroupName.Trim().Length > 0)
                {
                    AddGroupButton.IsEnabled = true;
                }
            }
            catch { }
        }
    }
}
