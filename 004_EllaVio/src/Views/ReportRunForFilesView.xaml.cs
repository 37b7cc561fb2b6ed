/*
 * Builds the batch IFC export dialog: the constructor localizes labels and restores the last
 * options and folders from the registry, then fills a tree of folders and .dwg files under a root
 * folder. Checking a folder node checks its direct children. The OK handler validates the output
 * location, walks the tree for checked drawings into two parallel lists, stores the chosen options
 * in EllaVioGV and the registry, and hands over to ProcessAllPlant. That method takes each drawing
 * from an open document or reads it from disk into a side database, runs StartupSplash and
 * GeneralUtils.ProcessExport for it, can run one combined pass over EllaVioGV.combinedbreps, then
 * closes the window and the side databases. Options and results pass between these steps through
 * static EllaVioGV fields rather than return values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices.Core;
using EllaVio.HelperClasses;
using EllaVio.Models;

using WinForms = System.Windows.Forms;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for ReportRunForFilesView.xaml
    /// </summary>
    public partial class ReportRunForFilesView : Window
    {
        /// <summary>
        /// Set true by the OK handler only when the combined option passed validation; it is passed
        /// to every ProcessExport call and gates the combined pass at the end of ProcessAllPlant.
        /// </summary>
        private bool bCombine = false;
        public bool SelectObject = false;
        /// <summary>
        /// Stays false when the dialog is cancelled; ProcessAllPlant sets it true once any listed
        /// drawing exists on disk, whether or not its export produced anything.
        /// </summary>
        public bool OK = false;
        /// <summary>
        /// Starts at IFC4 to match the combo's initial SelectedIndex of 1; the combo handler keeps
        /// it in step afterwards.
        /// </summary>
        ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        /// <summary>
        /// Filled together with _ProjectFilesPath1 in the same order, so index i in both lists
        /// refers to the same checked drawing.
        /// </summary>
        public List<string> _ProjectFiles1 = new List<string>();
        public List<string> _ProjectFilesPath1 = new List<string>();
        /// <summary>
        /// Holds the output folder in individual mode or the text of the combined file box in
        /// combined mode; ProcessAllPlant joins each drawing's name onto it.
        /// </summary>
        string FilePath = "";
        private bool _isquazi = false;

        /// <summary>
        /// Root folder shown in the tree; empty when neither the registry nor the active document
        /// supplied one, in which case ListFolders shows nothing.
        /// </summary>
        private string _sRoot = "";
        /// <summary>
        /// ListFolders replaces this with a new collection on each rebuild and binds that to the
        /// tree through ItemsSource; the DataContext set in the constructor still refers to the
        /// first instance.
        /// </summary>
        private ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();

        public ReportRunForFilesView(bool isquazi)
        {
            InitializeComponent();
            DataContext = TVItems;
            Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            Title = "[IFCout] " + EllaVioGV.Translate("Batch IFC Export");
            IncludeAcad.Content = EllaVioGV.Translate("Include AutoCAD Primitive Entities?");
            h1.Header = EllaVioGV.Translate("Check Project Files to Export");
            ck1.Content = EllaVioGV.Translate("Check All");
            h11.Header = EllaVioGV.Translate("Drawings Folder");
            h13.Header = EllaVioGV.Translate("IFC Export Combined File Name");

            OKButton.Content = EllaVioGV.Translate("Run for Selected Files");
            CancelButton.Content = EllaVioGV.Translate("Close");
            h10.Header = EllaVioGV.Translate("IFC Export Files Folder Location");
            browse.Content = EllaVioGV.Translate("Browse...");

            h6.Header = EllaVioGV.Translate("IFC Format");

            Combined.Content = EllaVioGV.Translate("Combine All Files into one IFC file?");

            ExportMesh.Content = EllaVioGV.Translate("Export as MESH SURFACES?");
            // The whole "Scale Factor= " text with the multiplier appended is passed to Translate,
            // so the lookup key includes the number.
            scalfactor.Text = EllaVioGV.Translate("Scale Factor= "+ EllaVioCurrentGlobalVars.UnitMultiplier().ToString());
            // This first value is overridden below: forced on outside Civil3D, then replaced by
            // the IncludeAcadBatch registry value when that key exists.
            IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;
            _isquazi =  isquazi;

            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.Civil3D)
            {
                IncludeAcad.IsChecked = true; 
            }

            // The insertion order fixes the index mapping in IFcFormatcombo_SelectionChanged: 0 is
            // IFC2x3, 1 is IFC4, 2 is IFC2x2.
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");
            IFcFormatcombo.SelectedIndex = 1; //IFC4

            string sData = "";
            // A missing ShowColor key means colors are shown; any stored value other than exactly
            // "YES" turns them off.
            if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref sData))
            {
               if (sData.Equals("YES"))
               {
                    EllaVioGV.m_bShowColor = true;
               }
               else
               {
                    EllaVioGV.m_bShowColor = false;
               }
            }
            else
            {
                EllaVioGV.m_bShowColor = true;
            }

            sData = "";
            // The combined target is restored as stored, without checking that its folder still
            // exists.
            if (GeneralUtils.ReadFromRegistry("Settings", "IFCFileLocation_All", ref sData))
            {
                PathComb.Text = sData;
            }

                sData = "";
                // A stored drawing folder that no longer exists leaves _sRoot empty and the tree
                // blank; only a missing key falls back to the active drawing's folder.
                if (GeneralUtils.ReadFromRegistry("Settings", "DWGFileLocation_All", ref sData))
                {
                    if (Directory.Exists(sData))
                    {
                        _sRoot = DWGPath.Text =  sData;
                        ListFolders();
                    }
                }
                else
                {
                    SetProjectFile();
                    ListFolders();
                }

            sData = "";
            // The individual output folder is restored only if it still exists; otherwise Path is
            // left unchanged.
            if (GeneralUtils.ReadFromRegistry("Settings", "IFCFileLocation_Folder", ref sData))
            {
                if (Directory.Exists(sData))
                {
                    Path.Text = sData;
                }
            }

            string sInsulation="";
            // Only an exact "YES" enables insulation and a missing key disables it;
            // SetInsulationOptions at the end of the constructor acts on the value read here.
            if (GeneralUtils.ReadFromRegistry("Settings", "AddInsulation", ref sInsulation))
            {
                if (sInsulation.Equals("YES"))
                {
                    EllaVioGV.AddInsulation = true;
                }
                else
                {
                    EllaVioGV.AddInsulation = false;
                }
            }
            else
            {
                EllaVioGV.AddInsulation = false;
            }

            string sCombined = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "CombineBatchFiles", ref sCombined))
            {
                if (sCombined.Equals("YES"))
                {
                    Combined.IsChecked = true;
                }
                else
                {
                    Combined.IsChecked =  false;
                }
            }
            else
            {
                Combined.IsChecked = false;
            }

            string sIncludeAcad ="";
            // When the key is missing, both the checkbox and the global are cleared, which also
            // undoes the non-Civil3D default set above.
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcadBatch", ref sIncludeAcad))
            {
                if (sIncludeAcad.Equals("YES"))
                {
                    IncludeAcad.IsChecked = true;
                }
                else
                {
                    IncludeAcad.IsChecked = false;
                }
            }
            else
            {
                EllaVioGV._bIncludeAcadEntities = false;
                IncludeAcad.IsChecked = false;
            }


            string sExportMesh = "";
            // A missing key defaults mesh export to on, both in the checkbox and in
            // EllaVioGV.m_bExportMesh; a stored value changes only the checkbox.
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportMeshBatchFiles", ref sExportMesh))
            {
                if (sExportMesh.Equals("YES"))
                {
                    ExportMesh.IsChecked = true;
                }
                else
                {
                    ExportMesh.IsChecked = false;
                }
            }
            else
            {
                EllaVioGV.m_bExportMesh = true;
                ExportMesh.IsChecked = true;
            }
            // Called after AddInsulation has been read from the registry so it sees the restored
            // value.
            GeneralUtils.SetInsulationOptions();
        }
        /// <summary>
        /// Falls back to the folder of the active drawing; if there is no active document or its
        /// name yields no path, the exception is swallowed and _sRoot keeps its previous value.
        /// </summary>
        private void SetProjectFile()
        {
            try
            {
                string sPath = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                _sRoot = System.IO.Path.GetDirectoryName(sPath);
            }
            catch
            {
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Leaves OK false and closes without exporting anything.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Recursive part of the tree walk used by OKButton_Click: checked drawing nodes are
        /// appended to both lists, while folder nodes are descended into whatever their own checked
        /// state, so a folder's checkbox matters only through the children it changed.
        /// </summary>
        void AddToDwgs(ObservableCollection<TVDWGNode> Nodes)
        {
            foreach (TVDWGNode tVNode in Nodes)
            {
                if (tVNode.bIsDWG)
                {
                    if (tVNode.IsSelected)
                    {
                        _ProjectFiles1.Add(tVNode.Name);
                        _ProjectFilesPath1.Add(tVNode.FullPath);
                    }
                }
                else
                {
                    if (tVNode.Nodes.Count > 0)
                    {
                        AddToDwgs(tVNode.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the output target for the chosen mode, collects checked drawings, saves the
        /// options and starts the export; any exception thrown here is swallowed.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both lists are cleared on each press so a second run after a validation message
                // does not repeat drawings.
                bCombine = false;
                _ProjectFiles1.Clear();
                _ProjectFilesPath1.Clear();

                if (Combined.IsChecked == true)
                {
                    // In combined mode the text is a file name, so only a non-blank check and
                    // isValidFolder are applied, not Directory.Exists.
                    FilePath = this.PathComb.Text;
                    if (FilePath.Trim().Length == 0)
                    {
                        GeneralUtils.DisplayMessage("IFC Export Combined File Name cannot be null");
                        return;
                    }
                    if (!GeneralUtils.isValidFolder(FilePath))
                        return;
                    bCombine = true;
                }
                else
                {
                    // In individual mode the target must be an existing folder; each drawing is
                    // written there as its own file.
                    FilePath = this.Path.Text;
                    if (!GeneralUtils.isValidFolder(FilePath))
                        return;

                    if (!Directory.Exists(FilePath))
                    {
                        GeneralUtils.DisplayMessage("IFC Export Individual Files Folder doesn't exist");
                        return;
                    }
                }

                // Top-level pass over the tree, using the same rule as AddToDwgs, which handles
                // every deeper level.
                foreach (TVDWGNode tVNode in TVItems)
                {
                    if (tVNode.bIsDWG)
                    {
                        if (tVNode.IsSelected)
                        {
                            _ProjectFiles1.Add(tVNode.Name);
                            _ProjectFilesPath1.Add(tVNode.FullPath);
                        }
                    }
                    else
                    {
                        if (tVNode.Nodes.Count > 0)
                        {
                            AddToDwgs(tVNode.Nodes);
                        }
                    }
                }

                // Nothing is exported and the dialog stays open when no drawing is checked, for
                // example when the root folder holds only empty subfolders.
                if (_ProjectFilesPath1.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No files have been checked");
                    return;
                }

                // Both globals are reset first so that unchecked boxes leave them false instead of
                // keeping the values from the constructor or an earlier run.
                EllaVioGV.m_bExportMesh = false;
                EllaVioGV._bIncludeAcadEntities = false;

                if (ExportMesh.IsChecked == true)
                {
                    EllaVioGV.m_bExportMesh = true;
                    // Registry values are written only after validation passed, so a rejected
                    // press does not change the stored defaults.
                    GeneralUtils.WriteToRegistry("Settings", "ExportMeshBatchFiles", "YES");
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings", "ExportMeshBatchFiles", "NO");
                }

                if (Combined.IsChecked == true)
                {
                    GeneralUtils.WriteToRegistry("Settings", "CombineBatchFiles", "YES");
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings", "CombineBatchFiles", "NO");
                }

                if (IncludeAcad.IsChecked == true)
                {
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadBatch", "YES");
                    EllaVioGV._bIncludeAcadEntities = true;
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcadBatch", "NO");
                }


                // Explode-blocks has no registry key here; its global is taken fresh from the
                // checkbox on every run.
                EllaVioGV._ExplodeBlocksCheck = false;
                if (ExplodeBlocksCheck.IsChecked == true)
                {
                    EllaVioGV._ExplodeBlocksCheck = true;
                }
                // Runs synchronously; the window is closed at the end of ProcessAllPlant.
                ProcessAllPlant(_isquazi);

            }
            catch
            {
            }
        }


        /// <summary>
        /// Fills item with the subfolders of directoryInfo, each filled recursively, followed by
        /// its .dwg files, and returns item; on any exception, such as an unreadable folder, it
        /// returns null and item keeps whatever was added before the failure.
        /// </summary>
        TVDWGNode CreateDirectoryNode(DirectoryInfo directoryInfo, ref TVDWGNode item)
        {
            try
            {
                foreach (DirectoryInfo childDirectory in directoryInfo.GetDirectories())
                {
                    TVDWGNode subItem = new TVDWGNode();
                    // Folder paths get a trailing backslash, while drawing nodes hold the plain
                    // file path; only drawing paths reach the export lists.
                    subItem.FullPath =  childDirectory.FullName+ "\\";
                    subItem.Name = childDirectory.Name;
                    // When the recursive call fails, the null is replaced by the partly filled
                    // subItem so the folder still appears in the tree.
                    item.Nodes.Add(CreateDirectoryNode(childDirectory, ref subItem) ?? subItem);
                }
                foreach (FileInfo fi in directoryInfo.GetFiles())
                {
                    // The extension match ignores case, so "Plan.DWG" is listed but "Plan.dwg.bak"
                    // is not, since GetExtension returns ".bak".
                    if (System.IO.Path.GetExtension(fi.Name).Equals(".dwg",StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode subItem = new TVDWGNode();
                        subItem.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                        subItem.bIsDWG = true;
                        subItem.Name = fi.Name;
                        subItem.FullPath = fi.FullName;
                        item.Nodes.Add(subItem);
                    }
                }
                return item;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the root's subfolders and then its .dwg files as top-level nodes; empty subfolders
        /// are kept as nodes with no children. If listing fails, the exception is swallowed and the
        /// nodes already added stay.
        /// </summary>
        private void ListDirectory(string path)
        {
            try
            {
                DirectoryInfo rootDir = new DirectoryInfo(path);

                foreach (DirectoryInfo di in rootDir.GetDirectories())
                {
                    TVDWGNode item = new TVDWGNode();
                    item.FullPath = di.FullName + "\\";
                    item.Name = di.Name;

                    // The return value is ignored; item is filled through the ref argument even
                    // when the call fails partway.
                    CreateDirectoryNode(di, ref item);
                    TVItems.Add(item);
                }
                foreach (FileInfo fi in rootDir.GetFiles())
                {
                    if (System.IO.Path.GetExtension(fi.Name).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode subItem = new TVDWGNode();
                        subItem.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                        subItem.bIsDWG = true;
                        subItem.Name = fi.Name;
                        subItem.FullPath = fi.FullName;
                        TVItems.Add(subItem);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the tree from _sRoot; every rebuild creates fresh nodes, so check marks from
        /// the previous tree are lost.
        /// </summary>
        void ListFolders()
        {
            try
            {
                TVItems = new ObservableCollection<TVDWGNode>();
                // The tree is unbound first, so a missing root leaves it empty instead of showing
                // the old folder.
                tvParameters.ItemsSource = null;
                if (!Directory.Exists(_sRoot))
                {
                    return;
                }
                ListDirectory(_sRoot);
                tvParameters.ItemsSource = TVItems;
                DWGPath.Text = _sRoot;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Picks the individual-mode output folder and stores it in the registry at once, even if
        /// the export is never run.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WinForms.FolderBrowserDialog fbd = new WinForms.FolderBrowserDialog();
                WinForms.DialogResult result = fbd.ShowDialog();
                if (result == WinForms.DialogResult.OK)
                {
                    Path.Text = fbd.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "IFCFileLocation_Folder", fbd.SelectedPath);
                }
            }
            catch
            {
            }
        }

        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the combo has no selection; the field then keeps its
            // previous version.
            int iSel = IFcFormatcombo.SelectedIndex;
            if (iSel < 0)
            {
                return;
            }
            switch (iSel)
            {
                case 0: _ReleaseVersion = ReleaseVersion.IFC2x3; break;
                case 1: _ReleaseVersion = ReleaseVersion.IFC4; break;
                // Index 2 is IFC2x2; any other index would also fall here.
                default: _ReleaseVersion = ReleaseVersion.IFC2x2; break;
            }
        }

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Picks the combined output file; the full file name is saved to the registry at once,
        /// even if the export is never run.
        /// </summary>
        private void browseComb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                saveFileDialog.FilterIndex = 2;
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == true)
                {
                    PathComb.Text = saveFileDialog.FileName;
                    GeneralUtils.WriteToRegistry("Settings", "IFCFileLocation_All", saveFileDialog.FileName);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the direct children of a folder node; the loop does not itself walk deeper
        /// levels.
        /// </summary>
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext is the tree node it is bound to; drawing nodes never get
            // children added, so for them nothing happens.
            TVDWGNode dirNode = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (dirNode != null && dirNode.Nodes.Count > 0)
            {
                foreach (TVDWGNode subDirNode in dirNode.Nodes)
                {
                    subDirNode.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Mirror of CheckBox_Checked_1: clears the direct children only.
        /// </summary>
        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            TVDWGNode dirNode = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (dirNode != null && dirNode.Nodes.Count > 0)
            {
                foreach (TVDWGNode subDirNode in dirNode.Nodes)
                {
                    subDirNode.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Changing the drawings root stores it, then rebuilds the tree, discarding all current
        /// check marks.
        /// </summary>
        private void DWGbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WinForms.FolderBrowserDialog fbd = new WinForms.FolderBrowserDialog();
                WinForms.DialogResult result = fbd.ShowDialog();
                if (result == WinForms.DialogResult.OK)
                {
                    _sRoot = DWGPath.Text = fbd.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "DWGFileLocation_All", fbd.SelectedPath);
                    ListFolders();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only one browse button is enabled at a time: combined mode uses the file picker,
        /// individual mode the folder picker.
        /// </summary>
        private void Combined_Checked(object sender, RoutedEventArgs e)
        {
            browse.IsEnabled = false;
            browseComb.IsEnabled = true;
        }

        private void Combined_Unchecked(object sender, RoutedEventArgs e)
        {
            browse.IsEnabled = true;
            browseComb.IsEnabled = false;
        }
        /// <summary>
        /// Runs the export for every checked drawing, then the combined pass. Drawings already open
        /// in the editor are used as they are. Any other drawing is read from disk into a side
        /// database, which stays in EllaVioGV._DWGDBs until the end so it can be closed afterwards.
        /// </summary>
        void ProcessAllPlant(bool isquazi)
        {
            // Reset at the start of every run, so the combined pass sees only geometry gathered in
            // this run.
            EllaVioGV.combinedbreps = new List<BrepSimpleClone>();
            try
            {
                EllaVioGV._bIncludeAcadEntities = false;
                if (IncludeAcad.IsChecked == true)
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                }

                // The global lists are cleared so nothing from an earlier run is exported or
                // closed again.
                EllaVioGV._DWGNames.Clear();
                EllaVioGV._DWGDBs.Clear();
                EllaVioGV._databaseIds.Clear();

                Autodesk.AutoCAD.ApplicationServices.DocumentCollection docMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

                foreach (string sFile in _ProjectFilesPath1)
                {
                    if (File.Exists(sFile))
                    {
                        try
                        {
                            bool bIsOpen = false;
                            // Names are compared after ToUpper, so an open drawing matches its
                            // path regardless of case.
                            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in docMgr)
                            {
                                string UpDoc = doc.Name.ToUpper();
                                string UpFile = sFile.ToUpper();
                                if (UpDoc.Equals(UpFile))
                                {
                                    try
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                                        // Cleared before StartupSplash so the count checked
                                        // afterwards reflects only this drawing.
                                        EllaVioGV._databaseIds.Clear();

                                        StartupSplash ssform = new StartupSplash(db, false);
                                        ssform.ShowDialog();
                                        if (EllaVioGV._databaseIds.Count > 0)
                                        {
                                            // Example: with FilePath "D:\ifc" and sFile
                                            // "C:\dwg\Level1.dwg" the output is
                                            // "D:\ifc\Level1.ifc"; two drawings with the same name
                                            // in different folders map to the same output path.
                                            string sPath = System.IO.Path.GetFileNameWithoutExtension(sFile);
                                            string sFileName = sPath + ".ifc";
                                            GeneralUtils.ProcessExport(System.IO.Path.Combine(FilePath, sFileName), _ReleaseVersion, false, new List<string>(), false, bCombine, isquazi);
                                            // bIsOpen is set only when an export ran; it decides
                                            // whether the disk branch below runs for this file.
                                            bIsOpen = true;
                                        }
                                        // Stops scanning the open documents after the first name
                                        // match.
                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            if (File.Exists(sFile) && !bIsOpen)
                            {
                                try
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Database db1 = null;
                                    // A database with no default contents and no document
                                    // attached, filled only by ReadDwgFile below.
                                    db1 = new Autodesk.AutoCAD.DatabaseServices.Database(false, false);

                                    // OpenForReadAndAllShare opens the file for reading and lets
                                    // other processes keep it open too.
                                    db1.ReadDwgFile(sFile, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, false, null);
                                    // Registered before StartupSplash runs, so the database is
                                    // still closed at the end if the splash or the export throws.
                                    EllaVioGV._DWGDBs.Add(db1);

                                    EllaVioGV._databaseIds.Clear();
                                    StartupSplash ssform = new StartupSplash(db1, false);
                                    ssform.ShowDialog();
                                    if (EllaVioGV._databaseIds.Count > 0)
                                    {
                                        string sPath = System.IO.Path.GetFileNameWithoutExtension(sFile);
                                        string sFileName = sPath + ".ifc";
                                        GeneralUtils.ProcessExport(System.IO.Path.Combine(FilePath, sFileName), _ReleaseVersion, false, new List<string>(), false, bCombine, isquazi);
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                        // Set for each listed file that exists, even when its export was skipped
                        // or failed.
                        OK = true;
                    }
                }
            }
            catch
            {
            }

            // The combined pass runs in combined mode when FilePath is not blank. It works on the
            // combinedbreps gathered by the exports above.
            if (bCombine && FilePath.Trim().Length > 0)
            {
                // Runs after every drawing has been processed, with the version, the gathered
                // combinedbreps and the combined target path.
                StartupSplash ssform = new StartupSplash(_ReleaseVersion,EllaVioGV.combinedbreps, FilePath,isquazi);
                ssform.ShowDialog();
                if (ssform.OK)
                {
                    // The message with the count of combinedbreps and the target path appears only
                    // when the splash reports success.
                    GeneralUtils.DisplayMessage(GeneralUtils.GetUnitsUsed(EllaVioGV.combinedbreps.Count.ToString()) + " \n" + FilePath);
                  
                }
            }
            // The window closes before the side databases are released.
            Close();

            foreach (Autodesk.AutoCAD.DatabaseServices.Database db1 in EllaVioGV._DWGDBs)
            {
                // Each side database gets CloseInput(false) and then Dispose; databases of
                // documents open in the editor were never added to this list and stay open.
                db1.CloseInput(false);
                db1.Dispose();
            }
        }

    }

}
