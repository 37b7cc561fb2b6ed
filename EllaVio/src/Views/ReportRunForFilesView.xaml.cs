/*
 * Lets the user tick drawings in a folder tree and batch-export them to IFC, either one file per
 * drawing or all into one combined file. The constructor restores options and paths from registry
 * "Settings" values and builds the tree through ListFolders, ListDirectory and
 * CreateDirectoryNode. OKButton_Click checks the output path, collects the ticked drawing nodes
 * into two parallel lists, saves the chosen options back to the registry and copies them into
 * EllaVioGV flags. It then calls ProcessAllPlant, which runs StartupSplash and
 * GeneralUtils.ProcessExport on each drawing, writes the combined file last when combining, and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.ExceptionServices;

using Autodesk.AutoCAD.Brep;
using System.IO;
using EllaVio.HelperClasses;
using EllaVio.Models;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using System.Windows.Media;

namespace EllaVio.Views
{
	/// <summary>
	/// Interaction logic for ReportRunForFilesView.xaml
	/// </summary>
	public partial class ReportRunForFilesView : Window
	{
        /// <summary>
        /// Chosen IFC schema, kept in step with IFcFormatcombo by its SelectionChanged handler; it
        /// starts at IFC4, the same schema as the combo's initial index 1.
        /// </summary>
        private ReleaseVersion _ReleaseVersion= ReleaseVersion.IFC4;
        /// <summary>
        /// Set by OKButton_Click: true when "Combine" is ticked and the combined file path passes
        /// its checks. It is passed to every ProcessExport call and decides whether
        /// ProcessAllPlant's final combined pass runs.
        /// </summary>
        private bool bCombine;
        public bool SelectObject;
        private bool _isquazi;
       
        /// <summary>
        /// Names of the ticked drawings, filled in tree order next to _ProjectFilesPath1, so index
        /// i in both lists refers to the same drawing.
        /// </summary>
        public List<string> _ProjectFiles1 = new List<string>();
        public List<string> _ProjectFilesPath1 = new List<string>();
        /// <summary>
        /// Output target for the current run: the combined .ifc file path in combined mode,
        /// otherwise the folder that gets one .ifc per drawing.
        /// </summary>
        private string FilePath = "";

        /// <summary>
        /// Root folder whose contents fill the tree; it comes from the registry, the Browse button
        /// or SetProjectFile.
        /// </summary>
        private string _sRoot = "";
        /// <summary>
        /// Top-level tree nodes. ListFolders swaps in a new collection on every rebuild, and
        /// OKButton_Click reads whichever collection is current.
        /// </summary>
        ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();

		/// <summary>
		/// isquazi is stored and passed unchanged to every export call. Every registry read sits in
		/// one try, so if an earlier read throws, the later defaults are skipped.
		/// </summary>
		public ReportRunForFilesView(bool isquazi)
		{
			this.InitializeComponent();

            DataContext = TVItems;

            this.Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            this.Title = "[IFCout] " + EllaVioGV.Translate("Batch IFC Export");

            IncludeAcad.Content = EllaVioGV.Translate("Include AutoCAD Primitive Entities?");

            h1.Header = EllaVioGV.Translate("Check Project Files to Export");
            ck1.Content= EllaVioGV.Translate("Check All");

            h11.Header = EllaVioGV.Translate("Drawings Folder");
            
            h13.Header = EllaVioGV.Translate("IFC Export Combined File Name");
            OKButton.Content = EllaVioGV.Translate("Run for Selected Files");

            CancelButton.Content = EllaVioGV.Translate("Close");

            h10.Header = EllaVioGV.Translate("IFC Export Files Folder Location");
            browse.Content = EllaVioGV.Translate("Browse...");

            h6.Header = EllaVioGV.Translate("IFC Format");
            DWGbrowse.Content = EllaVioGV.Translate("Browse...");
        
            browseComb.Content = EllaVioGV.Translate("Browse...");
 

            Combined.Content = EllaVioGV.Translate("Combine All Files into one IFC file?");
            ExportMesh.Content = EllaVioGV.Translate("Export as MESH SURFACES?");

            scalfactor.Text = EllaVioGV.Translate("Scale Factor= " + EllaVioCurrentGlobalVars.UnitMultiplier());

            // IncludeAcad starts from the global flag and is forced on outside PLANT. The
            // IncludeAcadBatch registry value below overrides both.
            IncludeAcad.IsChecked = EllaVioGV._bIncludeAcadEntities;

            _isquazi= isquazi;
            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
            {
                IncludeAcad.IsChecked=true;
            }
            // Item order fixes the index mapping used in IFcFormatcombo_SelectionChanged: 0 is
            // IFC2x3, 1 is IFC4, 2 is IFC2x2.
            IFcFormatcombo.Items.Add("IFC2x3");
            IFcFormatcombo.Items.Add("IFC4");
            IFcFormatcombo.Items.Add("IFC2x2");
       

            IFcFormatcombo.SelectedIndex = 1;
            try
            {
                string sVal = "";
                // A missing ShowColor value means colours are shown. Any stored value other than
                // "YES" turns them off.
                if (GeneralUtils.ReadFromRegistry("Settings","ShowColor", ref sVal))
                {
                    if (sVal.Equals("YES"))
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

                string slocation_all = "";
                // The combined file path is restored as text only; it is not checked until OK is
                // pressed.
                if (GeneralUtils.ReadFromRegistry("Settings","IFCFileLocation_All", ref slocation_all))
                {
                    PathComb.Text = slocation_all;
                }


                slocation_all = "";
                // If the stored drawings folder no longer exists, the tree stays empty and
                // SetProjectFile is not tried. The project or drawing folder is used only when no
                // value is stored at all.
                if (GeneralUtils.ReadFromRegistry("Settings", "DWGFileLocation_All", ref slocation_all))
                {
                    if (System.IO.Directory.Exists(slocation_all))
                    {
                        _sRoot = DWGPath.Text = slocation_all;
                        ListFolders();
                    }
                }
                else
                {
                    SetProjectFile();
                    ListFolders();
                }

                slocation_all = "";
                // The individual-files folder is restored only if it still exists, so
                // OKButton_Click's existence check usually passes for restored values.
                if (GeneralUtils.ReadFromRegistry("Settings","IFCFileLocation_Folder", ref slocation_all))
                {
                    if (System.IO.Directory.Exists(slocation_all))
                    {
                        Path.Text= slocation_all;
                    }
                }
                string sadd = "";
                // A missing AddInsulation value counts as "NO".
                if (GeneralUtils.ReadFromRegistry("Settings","AddInsulation", ref sadd))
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
                else
                {
                    EllaVioGV.AddInsulation = false;
                }
                sadd = "";
                // Restores the Combine tick. A missing value leaves combining off.
                if (GeneralUtils.ReadFromRegistry("Settings","CombineBatchFiles", ref sadd))
                {
                    if (sadd.Equals("YES"))
                    {
                        Combined.IsChecked = true;
                    }
                    else
                    {
                        Combined.IsChecked = false;
                    }
                }
                else
                {
                    Combined.IsChecked = false;
                }
                sadd = "";
                // Both branches set IncludeAcad, so the stored value overrides the PLANT-based
                // default set above.
                if (GeneralUtils.ReadFromRegistry("Settings","IncludeAcadBatch", ref sadd))
                {
                    if (sadd.Equals("YES"))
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
                    // Without a stored value the global flag is cleared too, not only the
                    // checkbox. For example, a first run outside PLANT ends with IncludeAcad
                    // unticked, even though it was forced on above.
                    EllaVioGV._bIncludeAcadEntities = false;
                    IncludeAcad.IsChecked = false;
                }
                sadd = "";
                if (GeneralUtils.ReadFromRegistry("Settings","ExportMeshBatchFiles", ref sadd))
                {
                    if (sadd.Equals("YES"))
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
                    // A missing value turns mesh export on, both in the global flag and in the
                    // checkbox.
                    EllaVioGV.m_bExportMesh = true;
                    ExportMesh.IsChecked = true;
                }

                // Runs after AddInsulation has been set from the registry, so it sees the restored
                // value.
                GeneralUtils.SetInsulationOptions();
            }
            catch
            {

            }

		}

        /// <summary>
        /// Sets _sRoot to the Plant project folder under PLANT, otherwise to the folder of the
        /// active drawing. On any failure _sRoot is left unchanged, and ListFolders then shows
        /// nothing if it is not an existing folder.
        /// </summary>
        private void SetProjectFile()
        {
            try
            {
                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    // Grab current Project
                    Autodesk.ProcessPower.ProjectManager.Project currproj = Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.GetProjectPartForCurrentDocument();
                    if (currproj != null)
                    {
                        try
                        {
                            // The cast sits in its own try: if it throws, _sRoot keeps its earlier
                            // value and the outer code continues.
                            Autodesk.ProcessPower.ProjectManager.PlantProject pp = (Autodesk.ProcessPower.ProjectManager.PlantProject)currproj.OwnerPlantProject;
                            _sRoot = pp.ProjectFolderPath;

                        }
                        catch
                        {
 

                        }
                    }
                }
                else
                {
                    try
                    {
                        
                        String acDocName;
                        // Outside PLANT the root is the folder of the active drawing. If there is
                        // no active document, the access throws and is swallowed, leaving _sRoot
                        // unchanged.
                        acDocName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;

                        _sRoot = System.IO.Path.GetDirectoryName(acDocName);
                    }
                    catch
                    {
   
                    }
                }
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

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // OK tells the caller whether anything was processed; Close always reports false.
            OK = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Walks the tree depth first and appends each ticked drawing to both lists together. A
        /// folder node's own tick is ignored here; only drawing leaves count, and folders with no
        /// children are skipped.
        /// </summary>
        private void AddToDwgs(ObservableCollection<TVDWGNode> Nodes)
        {
            try
            {
                foreach (TVDWGNode item in Nodes)
                {
                    if (item.bIsDWG)
                    {
                        if (item.IsSelected)
                        {
                            _ProjectFiles1.Add(item.Name);
                            _ProjectFilesPath1.Add(item.FullPath);
                        }
                    }
                    else if (item.Nodes.Count > 0)
                    {
                        // Recurses to any depth. For example, Root\A\B\x.dwg is reached through A,
                        // then B.
                        AddToDwgs(item.Nodes);
                    }

                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Validates first, then collects files, then saves options, then exports. Any early return
        /// leaves the registry and global flags as they were.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bCombine = false;
                // Clearing both lists keeps them parallel and stops a second click from adding the
                // same drawings twice.
                _ProjectFiles1.Clear();
                _ProjectFilesPath1.Clear();

                // In combined mode the text must be a non-blank file path. isValidFolder shows no
                // message of its own here, so a failed check returns silently.
                if (Combined.IsChecked == true)
                {
                    FilePath = PathComb.Text;
                    if (FilePath.Trim().Length == 0)
                    {
                        GeneralUtils.DisplayMessage("IFC Export Combined File Name cannot be null");
                        return;
                    }
                    if (!GeneralUtils.isValidFolder(FilePath))
                    {
                        return;
                    }
                    bCombine = true;

                }
                else
                {
                    // In individual mode the folder must already exist; it is never created here.
                    FilePath = Path.Text;
                    if (!GeneralUtils.isValidFolder(FilePath))
                    {
                        return;
                    }
                    if (!System.IO.Directory.Exists(FilePath))
                    {
                        GeneralUtils.DisplayMessage("IFC Export Individual Files Folder doesn't exist");

                        return;
                    }
                }
                // Same rule as AddToDwgs, applied to the top level: ticked drawing nodes are
                // taken, and folders are descended into.
                foreach (TVDWGNode item in TVItems)
                {
                    if (item.bIsDWG)
                    {
                        if (item.IsSelected)
                        {
                            _ProjectFiles1.Add(item.Name);
                            _ProjectFilesPath1.Add(item.FullPath);
                        }
                    }
                    else if (item.Nodes.Count > 0)
                    {
                        AddToDwgs(item.Nodes);
                    }

                }

                // Nothing is exported and no option is saved when no drawing is ticked.
                if (_ProjectFilesPath1.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No files have been checked");
                    return;
                }

                // Both flags are reset before the checkboxes are read, so an unticked box always
                // ends false rather than keeping an older value.
                EllaVioGV.m_bExportMesh = false;
                EllaVioGV._bIncludeAcadEntities = false;
                if (ExportMesh.IsChecked == true)
                {
                    EllaVioGV.m_bExportMesh = true;

                    GeneralUtils.WriteToRegistry("Settings","ExportMeshBatchFiles", "YES");
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings","ExportMeshBatchFiles", "NO");
                }

                if (Combined.IsChecked == true)
                {
                    GeneralUtils.WriteToRegistry("Settings","CombineBatchFiles", "YES");
                }
                else
                {
                    GeneralUtils.WriteToRegistry("Settings","CombineBatchFiles", "NO");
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

                // ExplodeBlocksCheck is copied to the global flag only; it is not saved to the
                // registry, so it is not restored next time.
                EllaVioGV._ExplodeBlocksCheck = false;
                if (ExplodeBlocksCheck.IsChecked == true)
                {
                    EllaVioGV._ExplodeBlocksCheck = true;
                }

                // Exports the collected files and then closes this window.
                ProcessAllPlant(_isquazi);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Fills item with subfolders first, each filled recursively, then with .dwg files, so
        /// folders are listed before drawings at every level. Folders with no drawings are still
        /// added as nodes.
        /// </summary>
        private TVDWGNode CreateDirectoryNode(DirectoryInfo directoryInfo,ref TVDWGNode item)
        {
            try
            {
                foreach (var directory in directoryInfo.GetDirectories())
                {
                    TVDWGNode subItem = new TVDWGNode();
                    // Folder paths get a trailing backslash; file paths do not.
                    subItem.FullPath = directory.FullName + @"\";
                    subItem.Name = directory.Name;
                    CreateDirectoryNode(directory,ref subItem);
                    item.Nodes.Add(subItem);
                    
                }

                foreach (var file in directoryInfo.GetFiles())
                {
                        // Only the final extension is compared, ignoring case: "P1.DWG" is listed,
                        // "P1.dwg.bak" (extension ".bak") is not.
                        if(System.IO.Path.GetExtension(file.Name).Equals(".dwg",StringComparison.CurrentCultureIgnoreCase) )
                        {
                            TVDWGNode fileItem = new TVDWGNode();
                            fileItem.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                            fileItem.bIsDWG = true;
                            fileItem.Name = file.Name;
                            fileItem.FullPath = file.FullName;
                            item.Nodes.Add(fileItem);
                        }
                }

                // Callers ignore the return value and rely on the nodes added to item. If the
                // folder can't be read, the nodes added before the error stay, null is returned,
                // and the parent still adds the node.
                return item;
            }
            catch
            {
                return null;
            }
           
            
        }

        /// <summary>
        /// Builds the top level of the tree from the root folder. It uses the same
        /// folder-then-drawing order as CreateDirectoryNode, but adds nodes straight to TVItems.
        /// </summary>
        private void ListDirectory(string path)
        {
            try
            {
                DirectoryInfo rootDirectoryInfo = new DirectoryInfo(path);
                // A failure inside a subfolder is caught by CreateDirectoryNode, so the other
                // top-level folders are still listed. A failure reading the root itself ends the
                // listing.
                foreach (var directory in rootDirectoryInfo.GetDirectories())
                {
                    TVDWGNode item = new TVDWGNode();
                    item.FullPath = directory.FullName + @"\";
                    item.Name = directory.Name;
                    CreateDirectoryNode(directory, ref item);
                    
                    TVItems.Add(item);
                }

                foreach (var file in rootDirectoryInfo.GetFiles())
                {
                        if (System.IO.Path.GetExtension(file.Name).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                        {
                            TVDWGNode item = new TVDWGNode();
                            item.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                            item.bIsDWG = true;
                            item.Name = file.Name;
                            item.FullPath = file.FullName;
                            TVItems.Add(item);
                        }
                }
            }
            catch
            {
              
            }
            
        }

        /// <summary>
        /// Rebuilds the tree from _sRoot. Every node is new, so all earlier ticks are lost.
        /// </summary>
        private void ListFolders()
        {
            try
            {
                TVItems = new ObservableCollection<TVDWGNode>();
                // Clearing ItemsSource first makes a missing root show an empty tree rather than
                // the previous folder.
                tvParameters.ItemsSource = null;

                if (!System.IO.Directory.Exists(_sRoot))
                {
                    return;
                }
                ListDirectory(_sRoot);
                tvParameters.ItemsSource = TVItems;
                // DWGPath is set only on success, so it shows the folder actually listed.
                DWGPath.Text = _sRoot;
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// Picks the folder for individual .ifc files and saves it to the registry at once, even if
        /// no export follows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();

                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Path.Text = folderBrowserDialog1.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings","IFCFileLocation_Folder", folderBrowserDialog1.SelectedPath);

                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// An index of -1 (no selection) keeps the previous schema. Index 2, or any higher one,
        /// selects IFC2x2.
        /// </summary>
        private void IFcFormatcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iSel = IFcFormatcombo.SelectedIndex;
                if (iSel < 0)
                {
                    return;
                }
                if (iSel == 0)
                {
                    _ReleaseVersion = ReleaseVersion.IFC2x3;
                }
                else if (iSel == 1)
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

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Set true by ProcessAllPlant once it reaches an existing drawing, whether or not that
        /// drawing's export succeeded.
        /// </summary>
        public bool OK=false;

        /// <summary>
        /// The chosen file name is saved to the registry right away and becomes the combined target
        /// on the next OK click.
        /// </summary>
        private void browseComb_Click(object sender, RoutedEventArgs e)
        {
             try
            {
                Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
                fileDialog.Filter = "IFC Industry Foundation Classes Format (*.ifc)|*.ifc";
                fileDialog.FilterIndex = 2;
                fileDialog.RestoreDirectory = true;
               
                if (fileDialog.ShowDialog().GetValueOrDefault() == true)
                {
                    PathComb.Text = fileDialog.FileName;
                    GeneralUtils.WriteToRegistry("Settings", "IFCFileLocation_All", fileDialog.FileName);

                }
            }
            catch
            {
            }
            
        }

        /// <summary>
        /// Ticking a folder ticks its direct children only; this loop does not reach grandchildren.
        /// A ticked drawing has no children, so nothing happens for it.
        /// </summary>
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            
            try
            {
                TVDWGNode item = (e.Source as CheckBox).DataContext as TVDWGNode;
                if (item != null)
                {
                    // Select all children
                    if (item.Nodes.Count > 0)
                    {
                        foreach (TVDWGNode child in item.Nodes)
                        {
                            child.IsSelected = true;
                        }

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Mirror of CheckBox_Checked_1: unticks the direct children of the unticked folder.
        /// </summary>
        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            
            try
            {
                TVDWGNode item = (e.Source as CheckBox).DataContext as TVDWGNode;
                if (item != null)
                {
                    // Deselect all children
                    if (item.Nodes.Count > 0)
                    {
                        foreach (TVDWGNode child in item.Nodes)
                        {
                            child.IsSelected = false;
                        }

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the new drawings root to the registry and rebuilds the tree. Ticks made under the
        /// old root are discarded.
        /// </summary>
        private void DWGbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();

                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _sRoot = DWGPath.Text = folderBrowserDialog1.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings","DWGFileLocation_All", folderBrowserDialog1.SelectedPath);

                    ListFolders();

                }

                }
            catch
            {
            }
        }

        /// <summary>
        /// Combined mode enables the combined-file Browse button and disables the folder Browse
        /// button; Combined_Unchecked reverses both.
        /// </summary>
        private void Combined_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                browse.IsEnabled = false;
                browseComb.IsEnabled = true;
            }
            catch
            {

            }  
        }

        private void Combined_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                browse.IsEnabled = true;
                browseComb.IsEnabled = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Exports the drawings one by one in list order. A drawing that is already open uses its
        /// document's Database; any other is read from disk into a side Database. Each drawing's
        /// StartupSplash fills EllaVioGV._databaseIds, and an export runs only when that list is
        /// non-empty.
        /// </summary>
        private void ProcessAllPlant(bool isquazi)
        {
            // A fresh list for each run, so combined geometry from an earlier run does not reach
            // this combined file.
            EllaVioGV.combinedbreps = new List<BrepSimpleClone>();
            try
            {
                int num = 0;
                EllaVioGV._bIncludeAcadEntities = false;
                if (IncludeAcad.IsChecked == true)
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                }
                // Shared global state is cleared before each run; _DWGDBs is later used to close
                // the side databases.
                EllaVioGV._DWGNames.Clear();
                EllaVioGV._DWGDBs.Clear();
                EllaVioGV._databaseIds.Clear();
                DocumentCollection docs =Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

                ObjectIdCollection ids = new ObjectIdCollection();
                List<List<BrepSimpleClone>> totalbreps = new List<List<BrepSimpleClone>>();
                // Paths that no longer exist on disk are skipped without a message.
                foreach (string drawingName in _ProjectFilesPath1)
                {
                    if (File.Exists(drawingName))
                    {
                        try
                        {
                            bool foundDoc = false;
                            foreach (Autodesk.AutoCAD.ApplicationServices.Document myDoc in docs)
                            {
                                // Open documents are matched by full path, ignoring case. For
                                // example, "C:\P\A.dwg" matches a document named "c:\p\a.DWG".
                                string sname = myDoc.Name.ToUpper();
                                string sdrawing = drawingName.ToUpper();
                                if (sname.Equals(sdrawing))
                                {
                                    try
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Database DBMatch = myDoc.Database;
                                        
                                        // Cleared before each splash, so the count check below
                                        // sees only the ids gathered for this drawing.
                                        EllaVioGV._databaseIds.Clear();
                                        StartupSplash startSplash = new StartupSplash(DBMatch,false);
                                        startSplash.ShowDialog();
                                        if (EllaVioGV._databaseIds.Count > 0)
                                        { 
                                            string filename = System.IO.Path.GetFileNameWithoutExtension(drawingName) + ".ifc";
                                            GeneralUtils.ProcessExport(System.IO.Path.Combine(FilePath, filename), _ReleaseVersion, false, new List<string>(), false, bCombine, isquazi);
                                            foundDoc = true;
                                        }
                                        // The search stops at the first matching document. If it
                                        // gave no ids, foundDoc stays false and the same drawing
                                        // is read again from disk below.
                                        break;
                                    }
                                    catch
                                    {
 

                                    }
                                    
                                }
                            }

                           
                            if (File.Exists(drawingName) && !foundDoc)
                            
                            {
                                    try
                                    {
                                        string sP = System.IO.Path.GetFullPath(drawingName);
                                        int icount = 0;
                                        foreach(string sn in EllaVioGV._DWGNames)
                                        {
                                            if(  drawingName.ToUpper().Equals(sn.ToUpper()))
                                            {
                                                icount++;
                                            }
                                        }
                                        Autodesk.AutoCAD.DatabaseServices.Database aDB= null;
                                            // Creates an empty database without a document and
                                            // loads the drawing into it for shared reading. It is
                                            // added to _DWGDBs so the cleanup at the end closes
                                            // it.
                                            aDB = new Autodesk.AutoCAD.DatabaseServices.Database(false, false);
                                            aDB.ReadDwgFile(drawingName, FileOpenMode.OpenForReadAndAllShare, false, null);
                                            EllaVioGV._DWGDBs.Add(aDB);
                                        EllaVioGV._databaseIds.Clear();
                                        StartupSplash startSplash = new StartupSplash(aDB, false);
                                        startSplash.ShowDialog();
                                        if (EllaVioGV._databaseIds.Count > 0)
                                        {
                                            string filename = System.IO.Path.GetFileNameWithoutExtension(drawingName) + ".ifc";
                                            // Output name is the drawing's name with ".ifc", for
                                            // example "Pump1.dwg" becomes "Pump1.ifc", combined
                                            // with FilePath.
                                            GeneralUtils.ProcessExport(System.IO.Path.Combine(FilePath, filename),_ReleaseVersion, false, new List<string>(), false, bCombine, isquazi);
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


                        // Set for any existing path once it has been attempted; a failed export
                        // does not clear it.
                        OK = true;
                    }
                    num++;
                }
            }
            catch
            {

            }

            // The final pass writes combinedbreps to the combined file (combined mode only).
            if (bCombine && FilePath.Trim().Length > 0)
            {
                try
                {
                    // This constructor is given the accumulated breps and the combined file path.
                    // The message about units and the path is shown only when the splash reports
                    // OK.
                    StartupSplash startSplash = new StartupSplash(_ReleaseVersion, EllaVioGV.combinedbreps, FilePath,isquazi);
                    startSplash.ShowDialog();
                    if(startSplash.OK)
                    {
                        GeneralUtils.DisplayMessage(GeneralUtils.GetUnitsUsed(EllaVioGV.combinedbreps.Count.ToString()) + " \n" + FilePath);
                    }
                }
                catch
                {
                    
 

                }
            }
            try
            {
                // The window closes before the side databases are released. Each one is closed and
                // disposed in its own try, so one failure does not stop the rest, and the list is
                // cleared at the start of the next run.
                this.Close();
                foreach(Database aB in EllaVioGV._DWGDBs)
                {
                    try
                    {
                        aB.CloseInput(false);
                        aB.Dispose();
                    }
                    catch
                    { }
                }
            }
            catch
            {

            }
            
        }


    }
}
