/*
 * A WPF window that collects IFC export settings and then runs the export. The constructor
 * translates the labels, fills a checklist of entity types (all checked) and sets the check boxes
 * from global state and the registry. Window_Loaded proposes an output path beside the active
 * drawing and defaults the format combo to IFC4. The export click validates the path, fills
 * EllaVioGV._databaseIds through a selection routine chosen by AcadVersionType, and copies the
 * check box states into global flags. It then passes the checked type names, the chosen release
 * and the constructor's flag to ProcessExport, closing the window only if that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using EllaVio.HelperClasses;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for ManualExportView.xaml
    /// </summary>
    public partial class ManualExportView : Window
    {
        /// <summary>
        /// Stored from the constructor and passed unchanged as the last argument to ProcessExport.
        /// </summary>
        bool _isquazi = false;
        public ManualExportView(bool isquazi)
        {
            // Must run first, because the named controls used below are null until the XAML is
            // loaded.
            this.InitializeComponent();

            this.Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            this.Title = "[IFCout] "+EllaVioGV.Translate("Manual Export Options");
            h1.Header = EllaVioGV.Translate("Export File Location");
            h2.Header = EllaVioGV.Translate("Check Entity Types to Export");
            IncludeAcad.Content = EllaVioGV.Translate("Include AutoCAD Primitive Entities?");
            browse.Content = EllaVioGV.Translate("Browse...");
            hh1.Header = EllaVioGV.Translate("Entity Name");
            CheckAll.Content = EllaVioGV.Translate("Check All");
            UnCheckAll.Content = EllaVioGV.Translate("UnCheck All");
            h8.Header = EllaVioGV.Translate("IFC Format");

            CancelButton.Content = EllaVioGV.Translate("Close");
            _isquazi = isquazi;
            // An exception in any step below skips the remaining setup without a message, leaving
            // the controls at their XAML defaults.
            try
            {
                //defaults
                if (!EllaVioGV.m_bExportMesh)
                {
                    // Only unchecks; when the global flag is true, the XAML default state is kept.
                    ExportMesh.IsChecked = false;
                }

                List<string> types = new List<string>();
                // SetAllTypes fills the list through the ref parameter.
                GeneralUtils.SetAllTypes(ref types);


                foreach (string type in types)
                {
                   
                    // Each type starts checked, so every type is exported unless the user unchecks
                    // it.
                    Topic item = new Topic
                    {
                        IsChecked = true,
                        Name = type,
                        Value = ""
                    };

                    PlantFilterList.Add(item);
                }

                if (PlantFilterList.Count > 0)
                {
                    // The list view is bound only when at least one type exists.
                    TypesListView.ItemsSource = PlantFilterList;
                }
                scalfactor.Text = EllaVioGV.Translate("Scale Factor= "+EllaVioCurrentGlobalVars.UnitMultiplier().ToString());
                // The saved global value is restored first, then may be overridden just below.
                IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;

                // The saved IncludeAcad setting only survives for PLANT. Every other version
                // forces it on.
                if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
                {
                    IncludeAcad.IsChecked = true;
                }

                string theresult = "";
                // AddInsulation changes only when the registry value exists; any value other than
                // exactly "YES" (a case-sensitive compare, so "yes" counts as no) sets it false.
                if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref theresult))
                {
                    if (theresult.Equals("YES"))
                    {
                        EllaVioGV.AddInsulation = true;
                    }
                    else
                    {
                        EllaVioGV.AddInsulation = false;
                    }

                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Latest chosen path; the export handler re-reads it from the text box, so manual edits
        /// there take precedence.
        /// </summary>
        string FilePath = "";
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // With no active document the exception is swallowed and the path stays empty, but the
            // combo below is still filled because it is outside the try.
            try
            {
                //defaults
                string fileName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                string flowName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                // Example: a drawing Work\Plant1.dwg gives Work\Plant1.ifc in the same folder.
                FilePath = Path.Text = System.IO.Path.GetDirectoryName(fileName) + "\\" + flowName + ".ifc";

                GeneralUtils.SetInsulationOptions();
            }
            catch
            {

            }
            //fill combo box
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");

            // The index order must match IFcFormatcombo_SelectionChanged (0 = IFC2x3, 1 = IFC4, 2
            // = IFC2x2); setting it raises that handler, which sets IFC4.
            IFcFormatcombo.SelectedIndex = 1;//IFC4;

        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Defaults to the same release as combo index 1, so it is correct even before the
        /// selection handler runs.
        /// </summary>
        ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            try
            {
                Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();


                sf.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                sf.FilterIndex = 2;
                sf.RestoreDirectory = true;

                // ShowDialog returns a nullable bool, so only an explicit OK passes; cancel gives
                // false.
                if (sf.ShowDialog() == true)
                {
                    // Opening the stream creates or truncates the chosen file; it is closed at
                    // once and only the name is kept.
                    if (sf.OpenFile() is Stream myStream)
                    {
                        myStream.Close();

                        FilePath = Path.Text = sf.FileName;
                        // The chosen location is also stored under Settings/IFCFileLocation.
                        GeneralUtils.WriteToRegistry("Settings", "IFCFileLocation", sf.FileName);
                    }
                }
            }
            catch
            {

            }
        }

        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = IFcFormatcombo.SelectedIndex;

                // An index of -1 means no selection, and the current release is kept.
                if (index < 0)
                {
                    return;
                }

                // Index 0 maps to IFC2x3 and 1 to IFC4; any higher index falls through to IFC2x2.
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
            }
            catch
            {

            }
        }

        /// <summary>
        /// A field initializer runs before the constructor body, so the constructor can add items
        /// to this collection.
        /// </summary>
        ObservableCollection<Topic> PlantFilterList = new ObservableCollection<Topic>();

        private void CheckNameLevel_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckNameLevel_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void UnCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PlantFilterList.Count > 0)
                {
                    // Clears every row's check; an empty list leaves the loop with nothing to do.
                    foreach (Topic item in PlantFilterList)
                    {
                        item.IsChecked = false;
                    }
                }
                else
                {
                    foreach (Topic item in PlantFilterList)
                    {
                        item.IsChecked = false;
                    }
                }
            }
            catch
            {

            }
        }

        private void CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PlantFilterList.Count > 0)
                {
                    foreach (Topic item in PlantFilterList)
                    {
                        // Sets every row's check; nothing happens when the list is empty.
                        item.IsChecked = true;
                    }
                }
                else
                {
                    foreach (Topic item in PlantFilterList)
                    {
                        item.IsChecked = true;
                    }
                }
            }
            catch
            {

            }
        }

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
            // Writes straight to the global flag, so the choice outlives this window and is read
            // by the constructor the next time it opens.
            EllaVioGV.m_bExportMesh = true;
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
            EllaVioGV.m_bExportMesh = false;
        }

        private void CheckNameLevelMesh_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckNameLevelMesh_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void ExportCheckedButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FilePath = Path.Text;

                // An empty path is rejected with a message before any selection work.
                if (FilePath.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Export File Location cannot be null");
                    return;
                }

                // An invalid folder returns here with no further message from this handler.
                if (!GeneralUtils.isValidFolder(FilePath))
                {
                    return;
                }

                // Cleared so ids from an earlier export do not carry over; the count check below
                // relies on the selection call refilling this list.
                EllaVioGV._databaseIds.Clear();
                // PLANT versions select with SelectAll, and all other versions use SelectAllAcad.
                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    GeneralUtils.SelectAll(false);
                }
                else
                {
                    GeneralUtils.SelectAllAcad(false);

                }

                if (EllaVioGV._databaseIds.Count == 0)
                {
                    //there are no elements for export
                    GeneralUtils.DisplayMessage("No entities matching filter were found");
                    return;
                }

                // Reset first, so an unchecked or indeterminate (null) box leaves the flag false.
                EllaVioGV._bIncludeAcadEntities = false;
               
                if (IncludeAcad.IsChecked==true)
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                }



                // Only the names of checked rows are passed; if every row is unchecked, an empty
                // list goes to the export.
                List<string> types = new List<string>();
                foreach (Topic item in PlantFilterList)
                {
                    if (item.IsChecked == true)
                    {
                        types.Add(item.Name);
                    }
                }


                // Same reset-then-set pattern as the flag above, so null counts as unchecked.
                EllaVioGV._ExplodeBlocksCheck = false;
                if (ExplodeBlocksCheck.IsChecked == true)
                {
                    EllaVioGV._ExplodeBlocksCheck = true;
                }


                try
                {

                    // The window closes only when ProcessExport returns normally; on an exception
                    // the message is shown and the window stays open for another try.
                    GeneralUtils.ProcessExport(FilePath, _ReleaseVersion,true,types,true,false,_isquazi);

                    this.Close();
                }
                catch (System.Exception ex)
                {
                    GeneralUtils.DisplayMessage("Error IFCout : 191"+ex.Message);
                }

            }
            catch
            {

            }
        }
    }
}
