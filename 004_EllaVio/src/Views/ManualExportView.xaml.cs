/*
 * A WPF dialog collects options for a manual IFC export from AutoCAD: the output path, the IFC
 * release, the mesh, AutoCAD-primitive and explode-blocks flags, and a checklist of entity type
 * names. The constructor fills the checklist with every type ticked, and it sets several check
 * boxes and the insulation flag from EllaVioGV and the registry. Window_Loaded then proposes an
 * .ifc path next to the active drawing and fills the format combo. Some handlers write straight
 * into static fields on EllaVioGV, so those choices take effect as soon as they are toggled, not
 * only when the dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices.Core;
using EllaVio.HelperClasses;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace EllaVio.Views
{
    /// <summary>
    ///     Interaction logic for ManualExportView.xaml
    /// </summary>
    public partial class ManualExportView
    {
        /// <summary>
        /// This is the list bound to TypesListView. Each Topic holds one entity type name and
        /// whether it is ticked, and CheckAll and UnCheckAll walk every item.
        /// </summary>
        private readonly ObservableCollection<Topic> PlantFilterList = new();
        /// <summary>
        /// This is the release picked in the format combo. It defaults to IFC4, which matches index
        /// 1, the index Window_Loaded selects.
        /// </summary>
        private ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        /// <summary>
        /// It is taken from the constructor and handed unchanged to GeneralUtils.ProcessExport.
        /// </summary>
        private bool _isquazi;
        /// <summary>
        /// The path is set together with the Path text box, and it is read back from the box before
        /// use because the user may edit it.
        /// </summary>
        private string FilePath = "";

        public ManualExportView(bool isquazi)
        {
            InitializeComponent();
            Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            Title = "[IFCout] " + EllaVioGV.Translate("Manual Export Options");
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

            // The box is cleared only when the global flag is off; otherwise it keeps its initial
            // state.
            if (EllaVioGV.m_bExportMesh == false) ExportMesh.IsChecked = false;

            var types = new List<string>();
            // SetAllTypes fills the list by reference, and each name becomes a ticked Topic, so
            // all types start out selected.
            GeneralUtils.SetAllTypes(ref types);
            foreach (var sname in types)
            {
                var p = new Topic
                {
                    IsChecked = true,
                    Name = sname,
                    Value = ""
                };
                PlantFilterList.Add(p);
            }

            // The list view gets an item source only when at least one type exists.
            if (PlantFilterList.Count > 0) TypesListView.ItemsSource = PlantFilterList;

            scalfactor.Text = EllaVioGV.Translate(
                "Scale Factor= " + EllaVioCurrentGlobalVars.UnitMultiplier());
            IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
            // The saved AutoCAD-primitives flag is shown, but for any product other than AutoCAD
            // Civil the box is forced on.
            if (EllaVioGV.GetAcadVersionType() != AutoCADProduct.AutoCADCivil)
                IncludeAcad.IsChecked = true;

            var sadd = "";
            // AddInsulation changes only when the registry read succeeds. Exactly "YES"
            // (case-sensitive) turns it on, and any other stored value turns it off. A failed read
            // leaves the global as it was.
            if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref sadd))
            {
                if (sadd.Equals("YES"))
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
                var fn = Application.DocumentManager.MdiActiveDocument.Name;
                var fnold = fn;
                var basename = System.IO.Path.GetFileNameWithoutExtension(fnold);
                // The drawing's folder and base name are kept and the extension is swapped for
                // .ifc, so C:\Work\plan.dwg gives C:\Work\plan.ifc.
                fn = System.IO.Path.GetDirectoryName(fn) + "\\" + basename + ".ifc";
                FilePath = Path.Text = fn;
                GeneralUtils.SetInsulationOptions();
            }
            catch
            {
            }

            // The item order must match the mapping in IFcFormatcombo_SelectionChanged: index 0 is
            // IFC2x3, 1 is IFC4 and any other index is IFC2x2.
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");
            // Selecting index 1 raises SelectionChanged, which sets _ReleaseVersion to IFC4.
            IFcFormatcombo.SelectedIndex = 1;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                // The stream from OpenFile is closed at once. Only when a stream was returned are
                // the chosen name shown, stored in FilePath and saved to the registry under
                // Settings/IFCFileLocation.
                if (dlg.ShowDialog() == true)
                    if (dlg.OpenFile() is { } myStream)
                    {
                        myStream.Close();
                        FilePath = Path.Text = dlg.FileName;
                        GeneralUtils.WriteToRegistry("Settings", "IFCFileLocation", dlg.FileName);
                    }
            }
            catch
            {
            }
        }

        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = IFcFormatcombo.SelectedIndex;
            // SelectedIndex is -1 while nothing is selected, and in that case the current release
            // stays unchanged.
            if (selected < 0) return;

            if (selected == 0)
                _ReleaseVersion = ReleaseVersion.IFC2x3;
            else if (selected == 1)
                _ReleaseVersion = ReleaseVersion.IFC4;
            else
                _ReleaseVersion = ReleaseVersion.IFC2x2;
        }

        private void CheckNameLevel_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckNameLevel_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This runs when the control becomes checked, and it unticks every entity type in the
        /// list.
        /// </summary>
        private void UnCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            if (PlantFilterList.Count > 0)
                foreach (var p in PlantFilterList)
                    p.IsChecked = false;
            else
                foreach (var p in PlantFilterList)
                    p.IsChecked = false;
        }

        /// <summary>
        /// This runs when the control becomes checked, and it ticks every entity type in the list.
        /// </summary>
        private void CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            if (PlantFilterList.Count > 0)
                foreach (var p in PlantFilterList)
                    p.IsChecked = true;
            else
                foreach (var p in PlantFilterList)
                    p.IsChecked = true;
        }

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
            // The global changes at once, so the constructor of the next dialog reads this choice
            // even if this one is only closed.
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
                // An empty path is reported to the user. A path rejected by
                // GeneralUtils.isValidFolder returns without a message and leaves the dialog open.
                if (FilePath.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Export File Location cannot be null");
                    return;
                }

                if (!GeneralUtils.isValidFolder(FilePath))
                {
                    return;
                }

                EllaVioGV._databaseIds.Clear();

                if (EllaVioGV._databaseIds.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No entities matching filter were found");
                    return;
                }

                EllaVioGV._bIncludeAcadEntities = false;
                if (IncludeAcad.IsChecked == true) EllaVioGV._bIncludeAcadEntities = true;

                var types = new List<string>();
                foreach (var p in PlantFilterList)
                    if (p.IsChecked)
                        types.Add(p.Name);

                EllaVioGV._ExplodeBlocksCheck = false;
                if (ExplodeBlocksCheck.IsChecked == true) EllaVioGV._ExplodeBlocksCheck = true;

                try
                {
                    GeneralUtils.ProcessExport(FilePath, _ReleaseVersion, true, types, true, false, _isquazi);
                    Close();
                }
                catch (Exception ex)
                {
                    GeneralUtils.DisplayMessage("Error IFCout : 191" + ex.Message);
                }
            }
            catch
            {
            }
        }
    }
}
