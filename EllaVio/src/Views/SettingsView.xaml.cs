/*
 * Runs the IFC export settings window. The constructor copies options saved in the registry under
 * Settings into its controls and into the EllaVioGV globals. OKButton_Click_1 writes the controls
 * back to both, then closes with OK set. Under AutoCAD Plant the window also chooses which
 * properties are exported: Component mode hides both editors, Standard mode keeps one sorted list
 * saved as an .ifsp file, and Tabbed mode keeps named tabs saved as an .ifcp file, both written
 * with XmlSerializer. Other hosts instead show AutoCAD properties whose check states are stored
 * under AcadProp. _CustomizedPropsFile holds whichever property file was loaded or built last,
 * _CustomizedProps points at the selected tab inside it, and _bmodified makes Window_Closing offer
 * a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Interop;
using EllaVio.HelperClasses;
using System.Collections;
using EllaVio.Models;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.Forms.MessageBox;
using Border = System.Windows.Controls.Border;
using ColorDialog = Autodesk.AutoCAD.Windows.ColorDialog;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;
using System.Windows.Controls.Primitives;
using Line = System.Windows.Shapes.Line;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        private bool _bIntialized;
        /// <summary>
        /// Set by tab and property edits and cleared by saves. While true, Window_Closing offers
        /// SaveProps(false) in Standard mode and SaveGroups(false) otherwise.
        /// </summary>
        private bool _bmodified;

        /// <summary>
        /// Candidate properties for the entry picked in CompTypeListBox: a component's own PropData
        /// objects, or the parsed common list for "ALL". The list is kept sorted by Property.
        /// </summary>
        private List<PropData> PropertyList = new List<PropData>();
        /// <summary>
        /// The part of PropertyList that passes the FilterBox1 text; it is the list bound to
        /// PropertiesListBox, so AddButton_Click picks from it.
        /// </summary>
        private List<PropData> PropertyListFiltered = new List<PropData>();
     
        /// <summary>
        /// Properties chosen in Standard mode, kept sorted by Property. AddButton_Click adds the
        /// same PropData objects that PropertyList holds, so renaming an entry here also renames it
        /// in the source list.
        /// </summary>
        private List<PropData> ExportedPropertiesList = new List<PropData>();

        /// <summary>
        /// AutoCAD topics with repeated names removed, bound to XDATAListView. OKButton_Click_1
        /// writes each one's check state under AcadProp and exports the checked ones.
        /// </summary>
        private List<Topic> PropertyListAcad = new List<Topic>();
        private HashSet<string> PLNTPropNames = new HashSet<string>();
        /// <summary>
        /// The tab selected in GroupListView. SetSelectedGroup makes it the element in
        /// _CustomizedPropsFile._CustomizedProps itself, so edits to its _PropData change the
        /// file's list directly. AddGroupButton_Click points it at a newly added tab.
        /// </summary>
        private CustomizedProps _CustomizedProps = new CustomizedProps();
        /// <summary>
        /// Path of the custom tab file. SetGroups copies it into FilePathLabel1, so it has to be
        /// assigned before SetGroups runs. SaveGroups writes to it, or deletes it when no tabs
        /// remain.
        /// </summary>
        private string _filename = "";
        /// <summary>
        /// The chosen row as a fraction (row 0 "10" is 0.1). DoPlant writes it under
        /// TransparencyValue, next to the row index under Transparency.
        /// </summary>
        private double transparency = 0.4;
        /// <summary>
        /// Path of the standard property file. SaveToXML writes here, but DoPlant stores
        /// FilePathLabel.Text, not this field, under StandardPropFilePath; that is why the save and
        /// open paths keep the label in step.
        /// </summary>
        private string sFullPath = "";
        /// <summary>
        /// Shared by both property modes. It holds the standard file after ListExportedProps,
        /// OpenButton_Click or SaveToXML, and the tab list after SetGroups or
        /// RemoveGroupButton_Click. Whichever of these ran last decides what SaveGroups saves and
        /// what DoPlant counts.
        /// </summary>
        private CustomizedPropsFile _CustomizedPropsFile = new CustomizedPropsFile();
        /// <summary>
        /// Cached strings from GeneralUtils.SetAllProps; SetCommonProps fills the cache only while
        /// it is null or empty, then splits each string on '='.
        /// </summary>
        private List<string> PropsCol = new List<string>();
        /// <summary>
        /// Raw list from GeneralUtils.ListAcadProps, which can repeat names; ListAcadProps copies
        /// only the first topic of each name into PropertyListAcad.
        /// </summary>
        private List<Topic> AcadProplist = new List<Topic>();
        /// <summary>
        /// Set to true only when OKButton_Click_1 runs to its end, and to false by Cancel_Click.
        /// Closing the window any other way leaves it as it was.
        /// </summary>
        public bool OK { get; set; }

        /// <summary>
        /// Builds the window in a fixed order: captions first, then host-specific controls, then
        /// the registry reads. The Plant branch must fill TransparencyBox before
        /// GetInsulationSettings selects a stored index in it.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();

            Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");

            Title = "[IFCout] " + EllaVioGV.Translate("Export Settings");
            downi.Source = (ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.addimage.png");
            upi.Source = (ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.noimage.png");

            IncludeAcad.Content = EllaVioGV.Translate("Include AutoCAD Primitive Entities?");
            OKButton.Content = EllaVioGV.Translate("Set");
            Cancel.Content = EllaVioGV.Translate("Close");

            maxnumlbl.Content = EllaVioGV.Translate("Use Max. No. Planes per Entity?");
            OpenButton.Content = EllaVioGV.Translate("Open...");
            SaveButton.Content = EllaVioGV.Translate("Save");
            SaveAs.Content = EllaVioGV.Translate("Save As...");

            ExportWithValueOnly.Content = EllaVioGV.Translate("Export Only Properties With Values?");
            g3.Text = EllaVioGV.Translate("Trancparency %");
            TabNameEdit.ToolTip = EllaVioGV.Translate("Type in here new Tab name. If left blank, component name will be displayed");
            g1.Header = EllaVioGV.Translate("All Standard Properties");
            UseCustom.Content = EllaVioGV.Translate("Export Custom Tabs Properties");
            hhj.Header = EllaVioGV.Translate("Hatch Pattern Details Options");

            AddButtontxt.Text = EllaVioGV.Translate("Add");
            RemoveButtontxt.Text = EllaVioGV.Translate("Remove");

            AddGroupButton.Content = EllaVioGV.Translate("Add");
            ModifyGroupButton.Content = EllaVioGV.Translate("Modify");
            OpenGroupButton.Content = EllaVioGV.Translate("Open");
            SaveGroupButton.Content = EllaVioGV.Translate("Save");
            SaveAsGroupButton.Content = EllaVioGV.Translate("Save...");

            ExportNestedEntities.Content = EllaVioGV.Translate("Export Nested Entities Separately?");
            ExportLayerCheck.Content = EllaVioGV.Translate("Export Layer?");

            InsulationGroup.Header = EllaVioGV.Translate("Insulation");
            IncludeInsulation.Content = EllaVioGV.Translate("Export Insulation Graphics?");
            UsePipeColor.Content = EllaVioGV.Translate("Use Pipe Color?");
            SetColorButton.Content = EllaVioGV.Translate("Select Color");
            ShowColorCheck.Content = EllaVioGV.Translate("Show Color?");

            h123.Header = EllaVioGV.Translate("Exported Properties");
            

            // The file and edit buttons start disabled; ListExportedProps, OpenButton_Click and
            // the selection handlers enable them once there is a list to act on.
            SaveButton.IsEnabled = false;
            SaveAs.IsEnabled = false;
            moveButton.IsEnabled = false;
            ModifyCustomPropButton.IsEnabled = false;
            // Every opening of the window resets this global to false.
            EllaVioGV.bUseActualProperties = false;
            // Non-Plant hosts hide the insulation group, the Plant grid and the three
            // property-mode radio buttons. They show the AutoCAD property grid instead and check
            // IncludeAcad by default; the IncludeAcadEntities read further down can still uncheck
            // it.
            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
            {
                PlantGrid.Visibility = Visibility.Collapsed;
                InsulationGroup.Visibility = Visibility.Collapsed;
                AcadGrid.Visibility = Visibility.Visible;
                UseDefualt.Visibility = Visibility.Collapsed;
                UseStandard.Visibility = Visibility.Collapsed;
                UseCustom.Visibility = Visibility.Collapsed;
                IncludeAcad.Visibility = Visibility.Visible;
                IncludeAcad.IsChecked = true;
                ListAcadProps();
            }
            else
            {
                AcadGrid.Visibility = Visibility.Collapsed;
                // Adds nine items, "10" through "90". Index 4 ("50") is the default.
                // TransparencyBox_SelectionChanged turns it into 0.5, and the stored Transparency
                // index read by GetInsulationSettings replaces it.
                for(int i = 10; i < 100; i += 10)
                {
                    TransparencyBox.Items.Add(i.ToString());
                }
                TransparencyBox.SelectedIndex = 4;
                GetInsulationSettings();
                if (File.Exists(sFullPath))
                {
                    FilePathLabel.Text = sFullPath;
                }
                // SetPlantOptions runs after the insulation settings and before ListStandardProps.
                // Depending on PropertiesMode it may already load the standard file through
                // ListExportedProps, or the tab file through SetGroups.
                SetPlantOptions();
                ListStandardProps();
            }

            // Item positions carry the stored value: index 0 "All" is saved as -1, index 1 "None"
            // as 0, and any index k of 2 or more as k. The seven percentage entries therefore sit
            // at indexes 2 to 8.
            HatchPatternCombo.Items.Add("All");
            HatchPatternCombo.Items.Add("None");
            

            HatchPatternCombo.Items.Add("10%");
            HatchPatternCombo.Items.Add("20%");
            HatchPatternCombo.Items.Add("30%");
            HatchPatternCombo.Items.Add("40%");
            HatchPatternCombo.Items.Add("50%");
            HatchPatternCombo.Items.Add("60%");
            HatchPatternCombo.Items.Add("70%");

            string sValue = "";
            // When the key is missing the box shows "10000". SetOptions reads the same key again
            // afterwards and overwrites the text only if the key exists.
            if(GeneralUtils.ReadFromRegistry("Settings", "MaxNumFaces", ref sValue))
            {
                MaxNumFaces.Text = sValue;
            }
            else
            {
                MaxNumFaces.Text = "10000";
            }

            _bIntialized = true;

            SetOptions();
            
            sValue = "";  
            // Repeats the read in SetOptions. When the key is missing the box is left unchecked
            // and EllaVioGV.ExportNestedEntities keeps its value.
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref sValue))
            {
                if (sValue.Equals("YES"))
                {
                    EllaVioGV.ExportNestedEntities = true;
                    ExportNestedEntities.IsChecked = true;
                }
                else
                {
                    EllaVioGV.ExportNestedEntities = false;
                    ExportNestedEntities.IsChecked = false;
                }
            }
            else
            {
                ExportNestedEntities.IsChecked = false;
            }


            sValue = "";
            // Maps the stored value back to a combo index. "-1" gives index 0 with option -1, and
            // "0" gives index 1 with option 0. Any other integer k gives index k and option
            // (k-1)*10: for example "4" selects "30%" and sets 30. A non-integer value leaves both
            // the combo and the option unchanged.
            if (GeneralUtils.ReadFromRegistry("Settings", "HatchPatternOptions", ref sValue))
            {
                if (sValue.Equals("-1"))
                {
                    EllaVioGV._HatchPatternOptions = -1;
                    HatchPatternCombo.SelectedIndex = 0;
                }
                else if (sValue.Equals("0"))
                {
                    EllaVioGV._HatchPatternOptions = 0;
                    HatchPatternCombo.SelectedIndex = 1;
                }
                else
                {
                    if (Int32.TryParse(sValue, out int nn))
                    {
                        EllaVioGV._HatchPatternOptions = ((nn - 1) * 10);
                        HatchPatternCombo.SelectedIndex = nn;
                    }
                }
            }
            else
            {
                EllaVioGV._HatchPatternOptions = -1;
                HatchPatternCombo.SelectedIndex = 0;
            }

            sValue = "";
            // Overrides the default set in the host branch above. "YES" checks the box and sets
            // the global, and any other stored value clears both.
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcadEntities", ref sValue))
            {
                if (sValue.Equals("YES"))
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                    IncludeAcad.IsChecked = true;
                }
                else
                {
                    EllaVioGV._bIncludeAcadEntities = false;
                    IncludeAcad.IsChecked = false;
                }
            }
            else
            {
                // With no stored key, non-Plant hosts keep the box checked, while Plant mirrors
                // whatever the global already holds.
                if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
                {
                    IncludeAcad.IsChecked = true;
                }
                else
                {
                    IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
                }
            }
        }
        /// <summary>
        /// Fills ImportingProCombo, then copies the general options from the registry into their
        /// check boxes and, for most of them, into EllaVioGV. A missing key keeps the XAML state
        /// except where a default is set below. An exception shows a coded message and skips the
        /// reads that follow it.
        /// </summary>
        private void SetOptions()
        {
            try
            {
           
                // ImportingProgram, which OKButton_Click_1 stores as the selected index, is not
                // read back here. The combo therefore opens with no selection, and an untouched
                // combo is stored as -1.
                ImportingProCombo.Items.Add("Revit");
                ImportingProCombo.Items.Add("Navisworks");
                ImportingProCombo.Items.Add("BIMvision");
                ImportingProCombo.Items.Add("Solibri");
                ImportingProCombo.Items.Add("Trimble Connect");
                ImportingProCombo.Items.Add("Others");

                string sValue = "";
                // This option only drives the check box; no global is set from it here.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportToRevit", ref sValue))
                    ExportForRevit.IsChecked = sValue.Equals("YES");

                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        ShowColorCheck.IsChecked = true;
                        EllaVioGV.m_bShowColor = true;
                    }
                    else
                    {
                        EllaVioGV.m_bShowColor = false;
                        ShowColorCheck.IsChecked = false;
                    }
                }
                else
                {
                    // A missing key shows the box checked but leaves EllaVioGV.m_bShowColor as it
                    // is until OK writes it.
                    ShowColorCheck.IsChecked = true;
                }


                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        EllaVioGV.ExportNestedEntities = true;
                        ExportNestedEntities.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV.ExportNestedEntities = false;
                        ExportNestedEntities.IsChecked = false;
                    }
                }

                sValue = "";
                // "YES" sets both the box and EllaVioGV.ExportLayer. Any other value only unchecks
                // the box and leaves the global as it was. A missing key leaves both untouched.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportLayer", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        EllaVioGV.ExportLayer = true;
                        ExportLayerCheck.IsChecked = true;
                    }
                    else
                    {
                        ExportLayerCheck.IsChecked = false;
                    }
                }

                sValue = "";
                // A missing key turns this option on in both the box and the global.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportWithValueOnly", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        EllaVioGV._bExportWithValueOnly = true;
                        ExportWithValueOnly.IsChecked = true;
                    }
                    else
                    {
                        EllaVioGV._bExportWithValueOnly = false;
                        ExportWithValueOnly.IsChecked = false;
                    }
                }
                else
                {
                    EllaVioGV._bExportWithValueOnly = true;
                    ExportWithValueOnly.IsChecked = true;
                }
                            
                sValue = "";
                // A checked box disables the number field. A missing key counts as checked, so the
                // typed limit is ignored until the user unchecks it.
                if (GeneralUtils.ReadFromRegistry("Settings", "UseMaxNumFaces", ref sValue))
                {
                    if (sValue.Equals("YES"))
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

                sValue = "";
                // Third read of MaxNumFaces after the constructor's; the text changes only when
                // the key exists.
                if (GeneralUtils.ReadFromRegistry("Settings", "MaxNumFaces", ref sValue))
                {
                    MaxNumFaces.Text = sValue;
                }
            }
            catch(Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 91 " + e.Message);
            }

        }
     
        /// <summary>
        /// Restores the Plant-only choices: the insulation flag and the property-export mode,
        /// together with the file that mode uses. An exception is reported with a coded message and
        /// the remaining steps are skipped.
        /// </summary>
        private void SetPlantOptions()
        {
            try
            {
                string sValue = "";

                // A missing AddInsulation key leaves both the box and the global as they were.
                if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        IncludeInsulation.IsChecked = true;
                        EllaVioGV.AddInsulation = true;
                    }
                    else
                    {
                        IncludeInsulation.IsChecked = false;
                        EllaVioGV.AddInsulation = false;
                    }
                }

                sValue = "";
                // Stored mode "0" is Component, "1" is Standard, and any other value, such as "2",
                // is Tabbed. With no key at all the mode falls back to Component. Checking a radio
                // button here also runs its Checked handler, which sets the tab visibilities.
                if (GeneralUtils.ReadFromRegistry("Settings", "PropertiesMode", ref sValue))
                {
                    if (sValue.Equals("0"))
                    {
                      
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                        UseDefualt.IsChecked = true;
                        PropertyTab.Visibility = Visibility.Collapsed;
                    }
                    else if (sValue.Equals("1"))
                    {
                       
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                        UseStandard.IsChecked = true;
                        PropertyTab.Visibility = Visibility.Visible;

                        // sFullPath is cleared before the read, and ListExportedProps runs only
                        // when the StandardPropFilePath key exists.
                        sFullPath = "";
                        if (GeneralUtils.ReadFromRegistry("Settings", "StandardPropFilePath", ref sFullPath))
                        {
                            ListExportedProps();

                        }
                    }
                    else
                    {
                        PropertyTab.Visibility = Visibility.Visible;
                       
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                        UseCustom.IsChecked = true;
                        sValue = "";
                        // The stored path goes straight into _filename and the label even if the
                        // file is gone. The file is loaded only when it exists, with the message
                        // flag of SetGroups set to false.
                        if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref _filename))
                        {
                            FilePathLabel1.Text = _filename;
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
                    UseDefualt.IsChecked = true;
                }
            
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 142 " + e.Message);
            }
        }
        /// <summary>
        /// Closing through this button still raises Window_Closing, so unsaved edits are offered
        /// for saving.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
         
        }

        /// <summary>
        /// Index i becomes (i+1)/10: index 0 ("10") gives 0.1 and index 8 ("90") gives 0.9. A
        /// cleared selection (-1) gives 0.0.
        /// </summary>
        private void TransparencyBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            transparency = (TransparencyBox.SelectedIndex + 1) / 10.0;
        }

        /// <summary>
        /// Opens the AutoCAD colour picker and uses only ACI colours. The chosen RGB goes into
        /// EllaVioGV.R/G/B and the ColorImage swatch, and DoPlant stores it on OK. The return value
        /// is always 0.
        /// </summary>
        private int AcadColorDialog()
        {
           
            ColorDialog sd = new ColorDialog();

            if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Autodesk.AutoCAD.Colors.Color  c = sd.Color;

               
                // True-colour and other non-ACI picks leave the globals and the swatch unchanged.
                if (c.IsByAci)
                {
                    EllaVioGV.R = c.ColorValue.R;
                    EllaVioGV.G = c.ColorValue.G;
                    EllaVioGV.B = c.ColorValue.B;
                    ColorImage.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)EllaVioGV.R, (byte)EllaVioGV.G, (byte)EllaVioGV.B));

                }
                
            }
            return 0;
        }

        private void SetColorButton_Click(object sender, RoutedEventArgs e)
        {
            AcadColorDialog();
        }

        /// <summary>
        /// The null checks matter because Checked and Unchecked handlers can fire while
        /// InitializeComponent is still applying XAML values, before later controls have been
        /// assigned. Using the pipe colour disables the manual colour button.
        /// </summary>
        private void UsePipeColor_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SetColorButton != null)
                {
                    SetColorButton.IsEnabled = false ;
                }
            }
            catch
            {

            }
        }

        private void UsePipeColor_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SetColorButton != null)
                {
                    SetColorButton.IsEnabled = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Turns the insulation controls back on. SetColorButton is enabled here even when
        /// UsePipeColor is still checked.
        /// </summary>
        private void IncludeInsulation_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TransparencyBox != null && SetColorButton != null && UsePipeColor != null)
                {
                    TransparencyBox.IsEnabled = true;
                    SetColorButton.IsEnabled = true;
                    UsePipeColor.IsEnabled = true;
                }
            }
            catch
            {

            }
        }

        private void IncludeInsulation_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TransparencyBox != null && SetColorButton != null && UsePipeColor != null)
                {
                    TransparencyBox.IsEnabled = false;
                    SetColorButton.IsEnabled = false;
                    UsePipeColor.IsEnabled = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the insulation colour and transparency from the registry. TransparencyBox must
        /// already hold its items, because the stored index is accepted only when it is below
        /// Items.Count. An exception shows a coded message and skips the steps that follow.
        /// </summary>
        private void GetInsulationSettings()
        {
            try
            {
                string sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "UsePipeColor", ref sValue))
                {
                    if (sValue.Equals("YES"))
                    {
                        UsePipeColor.IsChecked = true;
                        EllaVioGV.UsePipeColor = true;
                    }
                    else
                    {
                        UsePipeColor.IsChecked = false;
                        EllaVioGV.UsePipeColor = false;
                    }
                }

                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "Transparency", ref sValue))
                {

                    // If parsing fails, n stays 0 and "10" is selected. A stored index of 9 or
                    // more is ignored. A negative one such as -1 passes the test and clears the
                    // selection, which the change handler turns into a transparency of 0.0.
                    Int32.TryParse(sValue, out int n);
                    if (TransparencyBox.Items.Count > n)
                    {
                        TransparencyBox.SelectedIndex = n;
                      
                    }
                }

                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "R", ref sValue))
                {

                    // An unparsable R, G or B value sets that channel to 0.
                    Int32.TryParse(sValue, out int n);
                    EllaVioGV.R = n;
                    
                }

                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "G", ref sValue))
                {

                    Int32.TryParse(sValue, out int n);
                    EllaVioGV.G = n;

                }

                sValue = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "B", ref sValue))
                {

                    Int32.TryParse(sValue, out int n);
                    EllaVioGV.B = n;

                }

                // The swatch is built from the globals even when the keys are missing, so it shows
                // whatever EllaVioGV already held.
                ColorImage.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)EllaVioGV.R, (byte)EllaVioGV.G, (byte)EllaVioGV.B));

            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 90 " + e.Message);
            }

           
        }

        /// <summary>
        /// Enables or disables the five tab-file buttons together. Only ListGroups calls this in
        /// the code here, and only with true.
        /// </summary>
        private void EnableButtons(bool b)
        {
            try
            {
                ModifyGroupButton.IsEnabled = b;
                RemoveGroupButton.IsEnabled = b;
                SaveGroupButton.IsEnabled = b;
                SaveAsGroupButton.IsEnabled = b;
                AddGroupButton.IsEnabled = b;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the GroupListView selection into index. It returns false when nothing is selected
        /// or the index is past the tab list. Otherwise _CustomizedProps becomes that tab, and
        /// CompSpecificCheck shows whether the tab is tied to a component (its OrignalName is not
        /// "ALL").
        /// </summary>
        private bool SetSelectedGroup(ref int index)
        {
            try
            { 
                index = GroupListView.SelectedIndex;
                if (index == -1)
                {
                    return false;
                }

                if (index >= _CustomizedPropsFile._CustomizedProps.Count)
                {
                    return false;
                }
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
        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
     
        }
   
        /// <summary>
        /// Removes the selected tab after confirmation by copying every other tab, in order, into a
        /// new file object. Only the tab list is copied into that object.
        /// </summary>
        private void RemoveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (SetSelectedGroup(ref index) == false)
                {
                    return;
                }
                if(GeneralUtils.MessageAsk("Are you sure you want to remove selected group?")== false){
                    return;
                }

                CustomizedPropsFile cc = new CustomizedPropsFile();
                for (int i = 0; i < _CustomizedPropsFile._CustomizedProps.Count; i++)
                { 
                    if (i != index)
                    {
                        cc._CustomizedProps.Add(_CustomizedPropsFile._CustomizedProps[i]);
                    }
                }

                _CustomizedPropsFile = cc;
                // Rebinds the tab list; when tabs remain, the first one is selected again.
                ListGroups();
                _bmodified = true;
            }
            catch
            {

            }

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
            catch
            {

            }
        }

        /// <summary>
        /// The flag is cleared after SaveGroups(true) returns, even when the dialog was cancelled
        /// or there were no tabs to save. A write error is rethrown by SaveGroupsToXML and caught
        /// here, which skips the clear.
        /// </summary>
        private void SaveAsGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveGroups(true);
                _bmodified = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Renames the selected tab through EditOneFieldIFC. Only Name changes, so OrignalName
        /// keeps the component link that AddGroupButton_Click checks for duplicates.
        /// </summary>
        private void ModifyGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i = 0;
                if (SetSelectedGroup(ref i) == false)
                {
                    return;
                }

                EditOneFieldIFC eOne = new EditOneFieldIFC();
                eOne.bShowApplyToAll = false;
                eOne.DlgTitle = "Modify Tab";
                eOne.DlgLabel = "New Name";
                eOne.Value = _CustomizedProps.Name;
                eOne.ShowDialog();

                if (eOne.OK)
                {
                    _CustomizedProps.Name = eOne.Value;
                    // Writes back the same object SetSelectedGroup took from the list, then
                    // rebinds the list so the new name shows.
                    _CustomizedPropsFile._CustomizedProps[i] = _CustomizedProps;
                    ListGroups();
                    _bmodified = true;
                }

            }
            catch
            {

            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
         
            // In Standard mode the save offered here is SaveProps(false), which writes the standard
            // property file; otherwise it is SaveGroups(false), which writes the tab file, or deletes
            // it when no tabs remain. Closing goes ahead either way, including the close that
            // follows OK.
            if (_bmodified)
            {
                if (GeneralUtils.MessageAsk("You have made changes to the current settings, do you want to save these changes?"))
                {
                    try
                    {
                        if (UseStandard.IsChecked == true)
                        {
                            SaveProps(false);
                        }
                        else
                        {
                            SaveGroups(false);
                        }
                    }
                    catch
                    {

                    }
                }
            }
          
        }

        private void ExportedPropertiesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Rebuilds PropertyListFiltered from PropertyList, keeping its sorted order. A blank
        /// filter keeps every entry. Otherwise an entry is kept when its ModifiedProperty contains
        /// the text, ignoring case: "dia" keeps "Diameter" and "Inner DIA". The list box is unbound
        /// and rebound because a plain List raises no change notifications.
        /// </summary>
        private void ApplyFilter1(string s)
        {
            try
            {
                PropertiesListBox.ItemsSource = null;
                PropertyListFiltered.Clear();
                foreach (EllaVio.Models.PropData p in PropertyList)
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
                PropertiesListBox.ItemsSource = PropertyListFiltered;
                NumProps.Text = PropertyListFiltered.Count.ToString();
            }
            catch
            {

            }
        }
        private void FilterBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The text is trimmed, so leading or trailing spaces do not narrow the match;
                // ApplyFilter1 upper-cases it again before comparing.
                string s = FilterBox1.Text.ToUpper().Trim();
             
                ApplyFilter1(s);
                
            }
            catch
            {

            }
        }

        /// <summary>
        /// _bmodified is cleared once SaveProps returns, whether it wrote the file or the dialog
        /// was cancelled. An exception skips the clear and shows a coded message.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                SaveProps(false);
                _bmodified = false;
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 190 " + ex.Message);
            }
        }

        /// <summary>
        /// Always asks for a path, and only when there is something to save. It leaves _bmodified
        /// as it is.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if(ExportedPropertiesList.Count > 0)
            {
                SaveProps(true);
            }
            else
            {
                GeneralUtils.DisplayMessage("No data to save!");
            }
           
        }

        /// <summary>
        /// Loads the standard property file at sFullPath into _CustomizedPropsFile and flattens the
        /// properties of every group in it into ExportedPropertiesList. If nothing loads, it
        /// returns after clearing the list, without rebinding the box or changing the buttons.
        /// </summary>
        private void ListExportedProps()
        {
            try
            {
                ExportedPropertiesList.Clear();

                GeneralUtils.SetSavedStandardProperties(sFullPath, ref _CustomizedPropsFile);

                if (_CustomizedPropsFile == null || 
                    _CustomizedPropsFile._CustomizedProps == null || 
                    _CustomizedPropsFile._CustomizedProps.Count == 0)
                {
                    return ;
                }

                foreach (CustomizedProps c in _CustomizedPropsFile._CustomizedProps)
                {
                    foreach (PropData p in c._PropData)
                    {
                        ExportedPropertiesList.Add(p);
                    }
                }

                // Sorting by Property, the source name, keeps an entry in the same place after its
                // display name is edited.
                ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                ExportedPropertiesListBox.ItemsSource = null;
                ExportedPropertiesListBox.ItemsSource = ExportedPropertiesList;

                // The file's GroupName goes into TabNameEdit, and SaveToXML writes it back from
                // there.
                TabNameEdit.Text = _CustomizedPropsFile.GroupName;

                if (File.Exists(sFullPath))
                {
                    FilePathLabel.Text = sFullPath;
                }

                // The file buttons follow whether the loaded list has any entries.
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
            catch(Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 191 " + e.Message);
            }
        }

        /// <summary>
        /// Renames one property of the selected tab. The position in GroupPropertyListBox is used
        /// as the index into _CustomizedProps._PropData, and ListGroupProp rebuilds the list
        /// afterwards.
        /// </summary>
        private void ModifyCustomPropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int n = GroupPropertyListBox.SelectedIndex;
                if (n < 0)
                {
                    return;
                }

                if (_CustomizedProps._PropData.Count <= n)
                {
                   return;
                }

                string sModSelPro = _CustomizedProps._PropData[n].ModifiedProperty;
                EditOneFieldIFC eOne = new EditOneFieldIFC();
                eOne.bShowApplyToAll = false;
                eOne.DlgTitle = "Modify Property";
                eOne.DlgLabel = "New Name";
                eOne.Value = sModSelPro;
                eOne.ShowDialog();

                if (eOne.OK)
                {
                    _CustomizedProps._PropData[n].ModifiedProperty = eOne.Value;
                    _bmodified = true;
                    ListGroupProp();
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Renames one Standard-mode property. The new name lands on the shared PropData object,
        /// and re-sorting by Property leaves its row where it was.
        /// </summary>
        private void ModifyPropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                int n = ExportedPropertiesListBox.SelectedIndex;
                if (n < 0)
                {
                    return;
                }

                if (ExportedPropertiesList.Count <= n)
                {
                    return;
                }

                string sModSelPro = ExportedPropertiesList[n].ModifiedProperty;
                EditOneFieldIFC eOne = new EditOneFieldIFC();
                eOne.bShowApplyToAll = false;
                eOne.DlgTitle = "Modify Property";
                eOne.DlgLabel = "New Name";
                eOne.Value = sModSelPro;
                eOne.ShowDialog();

                if (eOne.OK)
                {
                    ExportedPropertiesList[n].ModifiedProperty = eOne.Value;
                    ExportedPropertiesList = ExportedPropertiesList.OrderBy(p => p.Property).ToList();
                    ExportedPropertiesListBox.ItemsSource = null;

                    ExportedPropertiesListBox.ItemsSource = ExportedPropertiesList;
                    _bmodified = true;
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Fetches the AutoCAD property topics and restores each topic's check state from the
        /// AcadProp registry section. Errors show a coded message.
        /// </summary>
        private void ListAcadProps()
        {
            try
            {
                PropertyListAcad.Clear();
                AcadProplist.Clear();
                GeneralUtils.ListAcadProps(ref AcadProplist);

                HashSet<string> names = new HashSet<string>();
                foreach (Topic t in AcadProplist)
                {
                    // HashSet.Add returns false for a name already seen, so only the first topic
                    // with a given name is shown and saved.
                    if (names.Add(t.Name))
                    {
                        string sValue = "";
                        // "1" means checked and any other stored value unchecked. A topic with no
                        // stored value starts checked, so newly seen properties are exported by
                        // default.
                        if (GeneralUtils.ReadFromRegistry("AcadProp", t.Name, ref sValue))
                        {
                            if (sValue.Equals("1"))
                            {
                                t.IsChecked = true;
                            }
                            else
                            {
                                t.IsChecked = false;
                            }
                        }
                        else
                        {
                            t.IsChecked = true;
                        }
                        PropertyListAcad.Add(t);
                    }
                }

                XDATAListView.ItemsSource = null;
                XDATAListView.ItemsSource = PropertyListAcad;
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 192" + e.Message);
            }
        }

        private void PropertiesListBoxModified_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Adds the PropertiesListBox selection to the list for the current mode. With nothing
        /// selected it only shows a message.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IList selected = PropertiesListBox.SelectedItems;
                if (selected.Count > 0)
                {
                    if (UseStandard.IsChecked == true)
                    {
                        // Standard mode skips a property whose ModifiedProperty is already
                        // exported, adds the rest as the same objects, then re-sorts and rebinds
                        // the list.
                        foreach (PropData p in selected)
                        {
                            bool bFound = false;
                            foreach (PropData ep in ExportedPropertiesList)
                            {
                                if (p.ModifiedProperty.Equals(ep.ModifiedProperty))
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                ExportedPropertiesList.Add(p);
                            }
                        }

                        ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                        ExportedPropertiesListBox.ItemsSource = null;
                        ExportedPropertiesListBox.ItemsSource = ExportedPropertiesList;

                        if (ExportedPropertiesList.Count > 0)
                        {
                            SaveButton.IsEnabled = true;
                            SaveAs.IsEnabled = true;
                            ModifyCustomPropButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Tabbed mode needs a tab selected in GroupListView. It skips a property
                        // whose Property is already in the tab and adds a new PropData copying
                        // only Property and ModifiedProperty. The display name is appended to
                        // GroupPropertyListBox directly rather than through ListGroupProp.
                        int index = GroupListView.SelectedIndex;
                        if (index == -1)
                        {
                            GeneralUtils.DisplayMessage("No Tab name has been specified to add these properties to.");
                            return;
                        }

                        if (_CustomizedProps != null && _CustomizedProps._PropData != null)
                        {
                            foreach (PropData p in selected)
                            {
                                bool bFound = false;
                                foreach (PropData cp in _CustomizedProps._PropData)
                                {
                                    if (p.Property.Equals(cp.Property))
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound)
                                {
                                    PropData pNew = new PropData();
                                    pNew.Property = p.Property;
                                    pNew.ModifiedProperty = p.ModifiedProperty;
                                    _CustomizedProps._PropData.Add(pNew);
                                    GroupPropertyListBox.Items.Add(pNew.ModifiedProperty);
                                    _CustomizedPropsFile._CustomizedProps[index] = _CustomizedProps;
                                }
                            }
                        }
                    }
                }
                else
                {
                    GeneralUtils.DisplayMessage("No Properties have been selected to add");
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes the selected properties from the list for the current mode.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UseStandard.IsChecked == true)
                {
                    IList selected = ExportedPropertiesListBox.SelectedItems;
                    if (selected.Count > 0)
                    {
                        foreach (PropData p in selected)
                        {
                            // Removal is by reference, which works because the list box items are
                            // the list's own PropData objects.
                            ExportedPropertiesList.Remove(p);
                        }
                        ExportedPropertiesListBox.ItemsSource = null;
                        ExportedPropertiesListBox.ItemsSource = ExportedPropertiesList;

                        if (ExportedPropertiesList.Count > 0)
                        {
                            SaveButton.IsEnabled = true;
                            SaveAs.IsEnabled = true;
                            ModifyCustomPropButton.IsEnabled = true;
                        }
                        else
                        {
                            // An emptied list turns the file buttons off.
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
                    int index = GroupListView.SelectedIndex;
                    if (index == -1)
                    {
                        GeneralUtils.DisplayMessage("No Tab name has been specified to remove these properties from.");
                        return;
                    }

                    IList selected = GroupPropertyListBox.SelectedItems;
                    if (selected.Count <= 0 || GeneralUtils.MessageAsk("Are you sure you want to remove selected properties?") == false)
                    {
                        return;
                    }

                    // Tab entries are matched to the selection by display text, ignoring case.
                    // Selecting "Size" therefore also drops an entry shown as "SIZE". The
                    // survivors replace _PropData, and the list box is rebuilt from them.
                    List<PropData> remaining = new List<PropData>();
                    foreach (PropData p in _CustomizedProps._PropData)
                    {
                        bool bFound = false;
                        foreach (object o in selected)
                        {
                            if (o.ToString().Equals(p.ModifiedProperty, StringComparison.OrdinalIgnoreCase))
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            remaining.Add(p);
                        }
                    }

                    _CustomizedProps._PropData = remaining;
                    _CustomizedPropsFile._CustomizedProps[index] = _CustomizedProps;
                    ListGroupProp();
                    _bmodified = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Enables Remove and Modify whenever a row is selected; nothing in this handler disables
        /// them again.
        /// </summary>
        private void GroupPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (GroupPropertyListBox.SelectedIndex == -1)
                {
                    return;
                }
                RemoveButton.IsEnabled = true;
                ModifyCustomPropButton.IsEnabled = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes the standard property file after confirmation and clears the exported list and
        /// the path label; sFullPath itself keeps its value. If File.Delete throws, the clearing
        /// steps are skipped and the list stays as it was.
        /// </summary>
        private void moveButton_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(sFullPath))
            {
                if (GeneralUtils.MessageAsk("Are you sure you want to remove file " + sFullPath) == false)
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
                catch
                {

                }
            }
        }

        /// <summary>
        /// Standard mode shows the standard list editor, hides the tab editor and switches
        /// TabControlMain to page 1.
        /// </summary>
        private void UseStandard_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = Visibility.Visible;
                CustomTap.Visibility = Visibility.Collapsed;
                AddButton.Visibility = Visibility.Visible;
                RemoveButton.Visibility = Visibility.Visible;
                PropertyTab.Visibility = Visibility.Visible;
                TabControlMain.SelectedIndex = 1;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tabbed mode shows the tab editor instead of the standard list, and also switches to page
        /// 1.
        /// </summary>
        private void AlwaysUseCustom_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = Visibility.Collapsed;
                CustomTap.Visibility = Visibility.Visible;
                AddButton.Visibility = Visibility.Visible;
                RemoveButton.Visibility = Visibility.Visible;
                PropertyTab.Visibility = Visibility.Visible;
                TabControlMain.SelectedIndex = 1;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Component mode hides both editors and the add and remove buttons, and returns to page 0.
        /// </summary>
        private void UseDefualt_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                StandardTab.Visibility = Visibility.Collapsed;
                CustomTap.Visibility = Visibility.Collapsed;
                AddButton.Visibility = Visibility.Collapsed;
                RemoveButton.Visibility = Visibility.Collapsed;
                PropertyTab.Visibility = Visibility.Collapsed;
                TabControlMain.SelectedIndex = 0;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the Plant settings: insulation, colour and transparency, then the property mode.
        /// The stored mode follows the radio buttons, but the in-memory mode is worked out again at
        /// the end. An exception shows a coded message.
        /// </summary>
        private void DoPlant()
        {
            try
            {
                if (IncludeInsulation.IsChecked == true)
                {
                    EllaVioGV.AddInsulation = true;
                    GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "YES");
                }
                else
                {
                    EllaVioGV.AddInsulation = false;
                    GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "NO");
                }

                // Transparency is stored twice: as the fraction other code can use, and as the row
                // index that GetInsulationSettings reads back.
                GeneralUtils.WriteToRegistry("Settings", "TransparencyValue", transparency.ToString());
                GeneralUtils.WriteToRegistry("Settings", "Transparency", TransparencyBox.SelectedIndex.ToString());
                GeneralUtils.WriteToRegistry("Settings", "UsePipeColor", UsePipeColor.IsChecked == true ? "YES" : "NO");
                GeneralUtils.WriteToRegistry("Settings", "R", EllaVioGV.R.ToString());
                GeneralUtils.WriteToRegistry("Settings", "G", EllaVioGV.G.ToString());
                GeneralUtils.WriteToRegistry("Settings", "B", EllaVioGV.B.ToString());

                // Standard mode stores the path from FilePathLabel and Tabbed mode the path from
                // FilePathLabel1, so the stored path is whatever those labels show.
                if (UseDefualt.IsChecked == true)
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "0");
                }
                else if (UseStandard.IsChecked == true)
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                    GeneralUtils.WriteToRegistry("Settings", "StandardPropFilePath", FilePathLabel.Text);
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "1");
                }
                else
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", FilePathLabel1.Text);
                    GeneralUtils.WriteToRegistry("Settings", "PropertiesMode", "2");
                }

                // The in-memory mode is recomputed here. With UseCustom checked it becomes Tabbed,
                // provided tabs exist. Otherwise it becomes Standard whenever
                // ExportedPropertiesList has entries, even with the Default button checked. For
                // example, Default with three exported properties stores "0" but sets the mode to
                // Standard.
                if (UseCustom.IsChecked == true)
                {
                    if (_CustomizedPropsFile._CustomizedProps.Count == 0)
                    {
                        GeneralUtils.DisplayMessage("You have selected 'Use Customized Tabs Properties' but no properties have been specified.");
                        // This returns after the registry writes above. DoPlant has no result, so
                        // OKButton_Click_1 still sets OK and closes the window.
                        return;
                    }
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                }
                else
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    EllaVioGV.PropertyList.Clear();
                    foreach (PropData p in ExportedPropertiesList)
                    {
                        EllaVioGV.PropertyList.Add(p);
                    }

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
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 194 " + e.Message);
            }
        }

        /// <summary>
        /// Checks the face limit first, then writes each general option to the registry and to
        /// EllaVioGV, then runs the host-specific step. Only after all of that does it set OK and
        /// close.
        /// </summary>
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (maxnumlbl.IsChecked == true)
                {
                    GeneralUtils.WriteToRegistry("Settings", "UseMaxNumFaces", "YES");
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings", "UseMaxNumFaces", "NO");
                    try
                    {
                        // A text that does not parse gives 0. "abc", "0" and "1" are rejected and
                        // "2" is accepted. On rejection the window stays open with the box reset,
                        // and UseMaxNumFaces has already been stored as "NO".
                        Int32.TryParse(MaxNumFaces.Text, out int n);
                        if (n <= 1)
                        {
                            GeneralUtils.DisplayMessage("Max. number must be greater than 1");
                            MaxNumFaces.Text = GeneralUtils.GetMaxNumber().ToString();
                            return;
                        }
                        GeneralUtils.WriteToRegistry("Settings", "MaxNumFaces", MaxNumFaces.Text);
                    }
                    catch
                    {
                        GeneralUtils.DisplayMessage("Invalid number");
                        return;
                    }
                }

                if (ShowColorCheck.IsChecked == true)
                {
                    EllaVioGV.m_bShowColor = true;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "YES");
                }
                else
                {
                    EllaVioGV.m_bShowColor = false;
                    GeneralUtils.WriteToRegistry("Settings", "ShowColor", "NO");
                }

                // The reverse of the constructor's mapping: index 0 or no selection stores "-1",
                // index 1 stores "0", and index k of 2 or more stores k.
                int nHatch = HatchPatternCombo.SelectedIndex;
                string sHatch = "-1";
                if (nHatch == 1)
                {
                    sHatch = "0";
                }
                else if (nHatch > 1)
                {
                    sHatch = nHatch.ToString();
                }
                GeneralUtils.WriteToRegistry("Settings", "HatchPatternOptions", sHatch);

                if (ExportNestedEntities.IsChecked == true)
                {
                    EllaVioGV.ExportNestedEntities = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportNestedEntities", "YES");
                }
                else
                {
                    EllaVioGV.ExportNestedEntities = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportNestedEntities", "NO");
                }

                if (ExportWithValueOnly.IsChecked == true)
                {
                    EllaVioGV._bExportWithValueOnly = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWithValueOnly", "YES");
                }
                else
                {
                    EllaVioGV._bExportWithValueOnly = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportWithValueOnly", "NO");
                }

                GeneralUtils.WriteToRegistry("Settings", "ImportingProgram", ImportingProCombo.SelectedIndex.ToString());
                GeneralUtils.WriteToRegistry("Settings", "ExportToRevit", ExportForRevit.IsChecked == true ? "YES" : "NO");

                if (IncludeAcad.IsChecked == true)
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadEntities", "YES");
                }
                else
                {
                    EllaVioGV._bIncludeAcadEntities = false;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadEntities", "NO");
                }

                GeneralUtils.WriteToRegistry("Settings", "ExportLayer", ExportLayerCheck.IsChecked == true ? "YES" : "NO");
                if (ExportLayerCheck.IsChecked == true)
                {
                    EllaVioGV.ExportLayer = true;
                }
                else
                {
                    EllaVioGV.ExportLayer = false;
                }

                // Plant hosts save through DoPlant. Other hosts rebuild EllaVioGV.PropertyList
                // from the checked AutoCAD topics, using the topic name as both Property and
                // ModifiedProperty and sharing the topic's XdataList.
                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    DoPlant();
                }
                else
                {
                    EllaVioGV.PropertyList.Clear();
                    foreach (Topic t in PropertyListAcad)
                    {
                        GeneralUtils.WriteToRegistry("AcadProp", t.Name, t.IsChecked ? "1" : "0");
                        if (t.IsChecked)
                        {
                            PropData p = new PropData();
                            p.Property = t.Name;
                            p.ModifiedProperty = t.Name;
                            p.XdataList = t.XdataList;
                            EllaVioGV.PropertyList.Add(p);
                        }
                    }
                }

                // Close raises Window_Closing, which can still offer to save edits made to
                // property lists.
                OK = true;
                Close();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 193" + ex.Message);
            }
        }

        /// <summary>
        /// A checked box disables the limit field and an unchecked one enables it. This matches
        /// SetOptions, and OKButton_Click_1 validates the number only when the box is unchecked.
        /// </summary>
        private void maxnumlbl_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MaxNumFaces != null)
                {
                    MaxNumFaces.IsEnabled = false;
                }
            }
            catch
            {

            }
        }

        private void maxnumlbl_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MaxNumFaces != null)
                {
                    MaxNumFaces.IsEnabled = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shows the common property list used for "ALL". Each cached string splits on '=' into
        /// Property and ModifiedProperty: "A=B" becomes Property "A" shown as "B". Strings such as
        /// "A" or "A=B=C", which do not split into exactly two parts, are skipped.
        /// </summary>
        private void SetCommonProps()
        {
            try
            {
                if (PropsCol == null || PropsCol.Count == 0)
                {
                    PropsCol = new List<string>();
                    GeneralUtils.SetAllProps(ref PropsCol);
                }

                PropertyList.Clear();
                PropertyListFiltered.Clear();
                foreach (string s in PropsCol)
                {
                    string[] parts = s.Split('=');
                    if (parts.Length == 2)
                    {
                        PropData p = new PropData();
                        p.ClassName = "ALL";
                        p.Property = parts[0];
                        p.ModifiedProperty = parts[1];
                        PropertyList.Add(p);
                        PropertyListFiltered.Add(p);
                    }
                }

                // The count is taken before sorting, which does not change it; the header repeats
                // the same count.
                NumProps.Text = PropertyListFiltered.Count.ToString();
                PropertyList = PropertyList.OrderBy(n => n.Property).ToList();
                PropertyListFiltered = PropertyListFiltered.OrderBy(n => n.Property).ToList();
                PropertiesListBox.ItemsSource = null;
                PropertiesListBox.ItemsSource = PropertyListFiltered;
                g1.Header = EllaVioGV.Translate("All Standard Properties [" + PropertyListFiltered.Count.ToString() + "]");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Binds the tab list. With tabs present it selects the first one, so the selection handler
        /// loads that tab's properties, and enables the tab buttons. With none it empties the
        /// current tab's properties and the list box.
        /// </summary>
        private void ListGroups()
        {
            try
            {
                GroupListView.ItemsSource = null;
                GroupListView.ItemsSource = _CustomizedPropsFile._CustomizedProps;
                if (_CustomizedPropsFile._CustomizedProps.Count > 0)
                {
                    GroupListView.SelectedIndex = 0;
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
            catch
            {

            }
        }

        /// <summary>
        /// Adds a tab, either general (OrignalName "ALL") or tied to the component picked in
        /// CompTypeListBox. CompTypeListBox index 0 is "ALL", so a component sits one position
        /// lower in EllaVioGV._PropListData.
        /// </summary>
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
                if (CompSpecificCheck.IsChecked == true)
                {
                    if (index == -1 || index == 0)
                    {
                        GeneralUtils.DisplayMessage("You have selected 'Component Specific Tab' option. You must select a component from the above list first. The 'ALL' option does not apply.");
                        return;
                    }
                }

                // Any picked component, even for a general tab, is checked against existing tabs:
                // a component whose name already matches a tab's OrignalName is refused.
                if (index > 0)
                {
                    index--;
                    if (EllaVioGV._PropListData.Count <= index)
                    {
                        return;
                    }
                    string sName = EllaVioGV._PropListData[index].Name;
                    foreach (CustomizedProps c in _CustomizedPropsFile._CustomizedProps)
                    {
                        if (c.OrignalName.Equals(sName))
                        {
                            GeneralUtils.DisplayMessage("Component name: '" + sName + "' already has a tab");
                            return;
                        }
                    }
                }

                EditOneFieldIFC eOne = new EditOneFieldIFC();
                eOne.bShowApplyToAll = false;
                eOne.DlgTitle = "Add New Tab";
                eOne.DlgLabel = "Tab Name";
                // The new tab becomes _CustomizedProps only once the dialog is confirmed and the
                // tab is added.
                CustomizedProps newTab = new CustomizedProps();

                if (CompSpecificCheck.IsChecked == false)
                {
                    // General tabs get a default name from the next count: with two tabs the
                    // dialog offers "Tab-3".
                    eOne.Value = "Tab-" + (_CustomizedPropsFile._CustomizedProps.Count + 1).ToString();
                    newTab.OrignalName = "ALL";
                }
                else
                {
                    if (EllaVioGV._PropListData.Count <= index)
                    {
                        return;
                    }
                    CustomizedProps comp = EllaVioGV._PropListData[index];
                    eOne.Value = comp.Name;
                    newTab.OrignalName = comp.Name;
                }

                eOne.ShowDialog();
                if (eOne.OK)
                {
                    // Confirming makes the new tab current, appends it, and rebinds the list,
                    // which selects the first tab again.
                    _CustomizedProps = newTab;
                    _CustomizedProps.Name = eOne.Value;
                    _CustomizedPropsFile._CustomizedProps.Add(_CustomizedProps);
                    ListGroups();
                    _bmodified = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Loads the properties of the picked entry: index 0 shows the common list, and index i
        /// shows component i-1 of EllaVioGV._PropListData. Those PropData objects are shared, and
        /// their ClassName is set to the component name on every selection.
        /// </summary>
        private void CompTypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = CompTypeListBox.SelectedIndex;
                if (index == -1)
                {
                    return;
                }
                // The test allows index up to Count because of the "ALL" offset. With three
                // components, index 3 passes and reads _PropListData[2].
                if (EllaVioGV._PropListData.Count < index)
                {
                    return;
                }
                if (index == 0)
                {
                    SetCommonProps();
                    return;
                }

                index--;
                CustomizedProps comp = EllaVioGV._PropListData[index];
                PropertyList.Clear();
                PropertyListFiltered.Clear();
                foreach (PropData p in comp._PropData)
                {
                    p.ClassName = comp.Name;
                    PropertyList.Add(p);
                    PropertyListFiltered.Add(p);
                }

                NumProps.Text = PropertyListFiltered.Count.ToString();
                PropertyList = PropertyList.OrderBy(n => n.Property).ToList();
                PropertyListFiltered = PropertyListFiltered.OrderBy(n => n.Property).ToList();
                PropertiesListBox.ItemsSource = null;
                PropertiesListBox.ItemsSource = PropertyListFiltered;
                g1.Header = EllaVioGV.Translate("All Standard Properties [" + PropertyListFiltered.Count.ToString() + "]");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lists the selected tab's display names, skipping entries with an empty Property, and
        /// disables Modify when the list is empty.
        /// </summary>
        private void ListGroupProp()
        {
            try
            {
                GroupPropertyListBox.Items.Clear();
                foreach (PropData p in _CustomizedProps._PropData)
                {
                    if (p.Property.Length > 0)
                    {
                        GroupPropertyListBox.Items.Add(p.ModifiedProperty);
                    }
                }
                if (GroupPropertyListBox.Items.Count == 0)
                {
                    ModifyCustomPropButton.IsEnabled = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A new tab selection makes that tab current and shows its properties.
        /// </summary>
        private void GroupListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = 0;
                if (SetSelectedGroup(ref index) == false)
                {
                    return;
                }
                ListGroupProp();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Plant only. It fills the component list with "ALL" first and then every component name,
        /// and selects "ALL" so the common list appears. When no component data exists, the common
        /// list is built directly.
        /// </summary>
        private void ListStandardProps()
        {
            try
            {
                PropertyList.Clear();
                PropertyListFiltered.Clear();
                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    if (EllaVioGV._PropListData.Count == 0)
                    {
                        SetCommonProps();
                    }

                    CompTypeListBox.Items.Clear();
                    CompTypeListBox.Items.Add("ALL");
                    foreach (CustomizedProps c in EllaVioGV._PropListData)
                    {
                        CompTypeListBox.Items.Add(c.Name);
                    }
                    if (CompTypeListBox.Items.Count > 0)
                    {
                        CompTypeListBox.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 194 " + e.Message);
            }
        }

        private void AddTabGroupButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SaveToXML()
        {
            _CustomizedPropsFile = new CustomizedPropsFile();
            // Rebuilds the file object as one group named "Standard" holding the exported list,
            // dropping whatever _CustomizedPropsFile held before. EllaVioGV.PropertyList is
            // refreshed from the same list.
            _CustomizedPropsFile.GroupName = TabNameEdit.Text.Trim();
            List<CustomizedProps> groups = new List<CustomizedProps>();

            EllaVioGV.PropertyList.Clear();
            foreach (PropData p in ExportedPropertiesList)
            {
                EllaVioGV.PropertyList.Add(p);
            }

            CustomizedProps c = new CustomizedProps();
            c.Name = "Standard";
            foreach (PropData p in EllaVioGV.PropertyList)
            {
                c._PropData.Add(p);
            }
            groups.Add(c);
            _CustomizedPropsFile._CustomizedProps = groups;

            // The serializer is built for the object's runtime type. StreamWriter replaces any
            // existing file at sFullPath. Errors reach the caller, since this method has no catch.
            XmlSerializer serializer = new XmlSerializer(_CustomizedPropsFile.GetType());
            StreamWriter writer = new StreamWriter(sFullPath);
            serializer.Serialize(writer, _CustomizedPropsFile);
            writer.Close();
        }

        /// <summary>
        /// Asks for an .ifsp path and writes the standard list there, recording it under
        /// PropertyFileLocation and in FilePathLabel. Cancelling writes nothing and returns false.
        /// </summary>
        private bool SaveByDialog()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Property File (*.ifsp)|*.ifsp";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                sFullPath = dlg.FileName;
                SaveToXML();
                GeneralUtils.WriteToRegistry("Settings", "PropertyFileLocation", sFullPath);
                GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                FilePathLabel.Text = sFullPath;
                return true;
            }
            return false;
        }

        /// <summary>
        /// bshow forces the dialog. Without it, an existing file at sFullPath is overwritten in
        /// place, and a missing one falls back to the dialog. The result is true when a file was
        /// written.
        /// </summary>
        private bool SaveProps(bool bshow)
        {
            if (bshow)
            {
                return SaveByDialog();
            }

            if (File.Exists(sFullPath))
            {
                SaveToXML();
                GeneralUtils.WriteToRegistry("Settings", "PropertyFileLocation", sFullPath);
                return true;
            }
            return SaveByDialog();
        }

        /// <summary>
        /// Opens an .ifcp tab file. _filename is set before SetGroups because SetGroups copies it
        /// into FilePathLabel1. The path is stored under CustomizedPropFilePath right away, before
        /// OK.
        /// </summary>
        private void OpenGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Custom Property File(*.ifcp) | *.ifcp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    _filename = dlg.FileName;
                    SetGroups(dlg.FileName, true);
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", _filename);
                    FilePathLabel1.Text = _filename;
                }
            }
            catch
            {

            }
        }

        private void SaveGroupsToXML()
        {
            try
            {
                // Writes the whole tab list to _filename; an error is shown and passed on, so the
                // caller neither reports the file saved nor clears the modified flag.
                XmlSerializer serializer = new XmlSerializer(_CustomizedPropsFile.GetType());
                StreamWriter writer = new StreamWriter(_filename);
                serializer.Serialize(writer, _CustomizedPropsFile);
                writer.Close();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Asks for an .ifcp path and saves the tabs there. Because SaveGroupsToXML rethrows, a
        /// failed write skips the saved message, the registry update and the flag reset.
        /// </summary>
        private void ShowSaveAs(string sname = "")
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Custom Property File (*.ifcp)|*.ifcp";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            dlg.FileName = sname;
            if (dlg.ShowDialog() == true)
            {
                _filename = dlg.FileName;
                SaveGroupsToXML();
                GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", dlg.FileName);
                _bmodified = false;
                FilePathLabel1.Text = _filename;
            }
        }

        /// <summary>
        /// With tabs present, saveas or a missing file opens the dialog, and an existing file is
        /// overwritten and reported. A cancelled dialog leaves _bmodified set.
        /// </summary>
        private void SaveGroups(bool saveas)
        {
            if (_CustomizedPropsFile._CustomizedProps.Count > 0)
            {
                if (saveas)
                {
                    ShowSaveAs("");
                    return;
                }

                if (File.Exists(_filename))
                {
                    SaveGroupsToXML();
                    GeneralUtils.DisplayMessage("File: " + _filename + " has been saved");
                    _bmodified = false;
                    return;
                }
                ShowSaveAs("");
                return;
            }

            // With no tabs left, the existing tab file is deleted. Delete errors are ignored, and
            // _bmodified is not changed on this path.
            if (File.Exists(_filename))
            {
                try
                {
                    File.Delete(_filename);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Loads an .ifsp file chosen by the user. The list is cleared before the dialog opens, so
        /// cancelling leaves it empty. The loaded properties go into EllaVioGV.PropertyList at
        /// once, before OK is pressed.
        /// </summary>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExportedPropertiesListBox.ItemsSource = null;
                ExportedPropertiesList.Clear();

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Property File(*.ifsp) | *.ifsp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    sFullPath = dlg.FileName;
                    ExportedPropertiesList.Clear();
                    GeneralUtils.SetSTDProps(sFullPath, ref _CustomizedPropsFile);
                    TabNameEdit.Text = _CustomizedPropsFile.GroupName;

                    foreach (CustomizedProps c in _CustomizedPropsFile._CustomizedProps)
                    {
                        foreach (PropData p in c._PropData)
                        {
                            ExportedPropertiesList.Add(p);
                        }
                    }

                    ExportedPropertiesList = ExportedPropertiesList.OrderBy(n => n.Property).ToList();
                    ExportedPropertiesListBox.ItemsSource = ExportedPropertiesList;

                    EllaVioGV.PropertyList.Clear();
                    foreach (PropData p in ExportedPropertiesList)
                    {
                        EllaVioGV.PropertyList.Add(p);
                    }

                    FilePathLabel.Text = sFullPath;
                    // These two settings are overwritten just below by the count check, which
                    // decides the final button state.
                    SaveButton.IsEnabled = true;
                    SaveAs.IsEnabled = true;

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
            catch
            {

            }
        }

        /// <summary>
        /// Loads the tab file into _CustomizedPropsFile through GeneralUtils, rebinds the tab list
        /// and shows _filename. Add is enabled when the file's GroupName is not blank. If GroupName
        /// is null, Trim throws after the list is already shown, and the exception is swallowed.
        /// </summary>
        private void SetGroups(string FileName, bool shoemessage)
        {
            try
            {
                GroupListView.ItemsSource = null;
                GeneralUtils.SetGroups(FileName, shoemessage, ref _CustomizedPropsFile);
                ListGroups();
                FilePathLabel1.Text = _filename;
                if (_CustomizedPropsFile.GroupName.Trim().Length > 0)
                {
                    AddGroupButton.IsEnabled = true;
                }
            }
            catch
            {

            }
        }
    }
}
