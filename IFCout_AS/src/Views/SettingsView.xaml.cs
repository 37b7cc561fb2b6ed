/*
 * Runs the export-options window, where the user chooses which standard properties go into the
 * export, switches between standard and tab-grouped property modes, and edits named tabs of
 * renamed properties. The constructor restores the mode flags and the last tab file path from
 * registry settings, and Window_Loaded builds the property tree from EllaVioGV._EntityProps. Tab
 * edits go straight into the shared EllaVioGV._customProps list. _CustomizedProps points at the
 * tab being edited, and _bModified marks unsaved changes, which Window_Closing saves.
 * OKButton_Click writes the tree's selection state as XML to EllaVioGV.sFullPath and then closes
 * the window.
 */
using Autodesk.Windows;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        /// <summary>
        /// Tab currently being edited. SetSelectedGroup and AddGroupButton_Click set it, and the
        /// property handlers and ListGroupProp read it. It stays null until a tab has been selected
        /// or added.
        /// </summary>
        CustomizedProps _CustomizedProps;   
        TreeViewModel tvAttributes;
        public bool OK { get; set; }
        /// <summary>
        /// True while tab edits are not yet written. Window_Closing saves when it is set, and
        /// SaveFile clears it only after a successful write.
        /// </summary>
        bool _bModified = false;
        List<Topic> PropertyList = new List<Topic>();
        /// <summary>
        /// Path of the current tab file. It stays empty until it is restored from the registry,
        /// opened, or chosen in the Save As dialog.
        /// </summary>
        string _filename = "";
        /// <summary>
        /// Tree node last selected in PropertyTreeCtrl. AddButton_Click_1 accepts it only when it
        /// has no children.
        /// </summary>
        TreeItemEx _selectedItem;

        /// <summary>
        /// Root nodes of the property tree: a USER ATTRIBUTES node followed by one node per entity
        /// class. OKButton_Click walks exactly these two levels to write the selection.
        /// </summary>
        private ObservableCollection<TreeItemEx> Categories = new ObservableCollection<TreeItemEx>();
        public SettingsView()
        {
            InitializeComponent();
            Icon = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            this.Title = "[IFCout] " + EllaVioGV.Translate("Export Options");
            OKButton.Content = EllaVioGV.Translate("OK");
            CancelButton.Content = EllaVioGV.Translate("Cancel");
            AddButton.Content = EllaVioGV.Translate("Add") + ">>";
            RemoveButton.Content = "<<" + EllaVioGV.Translate("Remove");


            this.h1.Header = EllaVioGV.Translate("Standard Properties");
            this.h2.Header = EllaVioGV.Translate("Customized Tabs");
            UseCustomizedPropCheck.Content = EllaVioGV.Translate("Use Customized Tabs");

            this.AddButton.ToolTip = EllaVioGV.Translate("Add property from Standard Proprties list to the selected group");
            this.AddGroupButton.Content = EllaVioGV.Translate("Add");
            this.AddGroupButton.ToolTip = EllaVioGV.Translate("Add new Tab");
            this.ModifyGroupButton.Content = EllaVioGV.Translate("Modify");
            this.ModifyGroupButton.ToolTip = EllaVioGV.Translate("Modify selected Tab");

            this.RemoveGroupButton.Content = EllaVioGV.Translate("Remove");
            this.RemoveGroupButton.ToolTip = EllaVioGV.Translate("Remove selected Tab");

            this.OpenGroupButton.Content = EllaVioGV.Translate("Open");
            this.OpenGroupButton.ToolTip = EllaVioGV.Translate("Open previously saved Tabs file");

            this.SaveGroupButton.Content = EllaVioGV.Translate("Save");
            this.SaveGroupButton.ToolTip = EllaVioGV.Translate("Save current Tabs");

            this.SaveAsGroupButton.Content = EllaVioGV.Translate("SaveAs...");
            this.SaveAsGroupButton.ToolTip = EllaVioGV.Translate("Save current Tabs to a file file");
            ExportPropWithValues.Content = EllaVioGV.Translate("Export Property with Vaues Only");
    
            // These tab buttons stay disabled until GroupListBox_SelectionChanged finds a valid
            // selected tab.
            ModifyGroupButton.IsEnabled = false;
            RemoveGroupButton.IsEnabled = false;
            SaveGroupButton.IsEnabled = false;
            SaveAsGroupButton.IsEnabled = false;
            try
            {
                // The settings path is kept globally so that OKButton_Click can write to it. It is
                // EllaVioGV.sFile inside an IFCoutADS folder under the roaming application-data
                // folder.
                EllaVioGV.sFullPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IFCoutADS"), EllaVioGV.sFile);

                string sIns = "";
                // Only the exact text YES selects tabbed mode. A missing value or any other text
                // checks the standard option instead, and in that case the export mode is not
                // assigned here.
                if (GeneralUtils.ReadFromRegistry("Settings", "UseCustomizedProp", ref sIns))
                {
                    if (sIns.Equals("YES"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                        UseCustomizedPropCheck.IsChecked = true;
                    }
                    else
                        StandardPropCheck.IsChecked = true;
                }
                else
                    StandardPropCheck.IsChecked = true;

                sIns = "";
                // Same rule as above: only YES turns on exporting properties with values.
                // Otherwise the check box is cleared, and the global flag is left as it was.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportPropWithValues", ref sIns))
                {
                    if (sIns.Equals("YES"))
                    {
                        EllaVioGV.ExportPropWithValues = true;
                        ExportPropWithValues.IsChecked = true;
                    }
                    else
                        ExportPropWithValues.IsChecked = false;
                }
                else
                    ExportPropWithValues.IsChecked = false;

                sIns = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref sIns))
                {
                    // Passes false for the message flag when the last used tab file is reloaded at
                    // startup. The path is shown only if the registry value exists.
                    SetGroups(sIns, false);
                    _filename = sIns;
                    FileLocation.Text = _filename;
                }
            }
            catch { }

        }
       
        /// <summary>
        /// Empties the tab list box first, then repopulates it through ListGroups only when
        /// GeneralUtils.SetGroups reports success. On failure the list box stays empty.
        /// </summary>
        private void SetGroups(string FileName, bool shoemessage)
        {
            GroupListBox.Items.Clear();
            if (GeneralUtils.SetGroups(FileName, shoemessage))
                ListGroups();
        }
        private void PropertyTreeCtrl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
          

        }
        private void PropertyTreeCtrl_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            
        }

        /// <summary>
        /// Close still raises Window_Closing, so pending tab edits are saved even on Cancel.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        /// <summary>
        /// Suggests a default name from the current count; with 2 tabs it offers Tab-3. The
        /// duplicate check compares names with ToUpper, so tab and TAB clash, and a clash aborts
        /// without adding anything.
        /// </summary>
        private void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditOneFieldIFC Dlg = new EditOneFieldIFC();
            Dlg.DlgTitle = "Add New Tab";
            Dlg.LabelName.Text = "Tab Name";
            Dlg.Value = "Tab-" + (EllaVioGV._customProps.Count + 1).ToString();

            Dlg.ShowDialog();
            if (Dlg.OK == true)
            {
                foreach(CustomizedProps x in EllaVioGV._customProps)
                {
                    if( x.Name.ToUpper().Equals(Dlg.Value.ToUpper()))
                    {
                        GeneralUtils.DisplayMessage("Tab name already exists!");
                        return;
                    }
                }
                // The new tab becomes _CustomizedProps before ListGroups rebuilds the names and
                // moves the selection to the first tab.
                _CustomizedProps = new CustomizedProps();
                _CustomizedProps.Name = Dlg.Value;
                EllaVioGV._customProps.Add(_CustomizedProps);
                ListGroups();
                _bModified = true;
            }


        }
        /// <summary>
        /// Maps the list box selection to EllaVioGV._customProps by position. This works because
        /// ListGroups adds the names in list order. It returns false for no selection (-1) or for
        /// an index past the end, and in those cases _CustomizedProps is left unchanged.
        /// </summary>
        bool SetSelectedGroup(ref int index)
        {
            
            index = GroupListBox.SelectedIndex;
            if (index == -1)
                return false;
            if (index >= EllaVioGV._customProps.Count)
                return false;

            _CustomizedProps = EllaVioGV._customProps[index];
            return true;


        }
        private void ModifyGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index))
                    return;


                EditOneFieldIFC Dlg = new EditOneFieldIFC();
                Dlg.DlgTitle = "Modify Tab";
                Dlg.LabelName.Text = "New Name";
                // Pre-fills the dialog with the tab's current name, so confirming without edits
                // keeps the name.
                Dlg.Value = _CustomizedProps.Name;

                Dlg.ShowDialog();
                if (Dlg.OK == true)
                {
                    _CustomizedProps.Name = Dlg.Value;
                    EllaVioGV._customProps[index] = _CustomizedProps;
                    // Rebuilds the list so the new name appears. ListGroups also moves the
                    // selection back to the first tab.
                    ListGroups();
                    _bModified = true;
                }

            }
            catch { }
        }

        private void RemoveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index))
                    return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected tab?"))
                    return;

                // Builds a new list that skips the selected position. The global list reference is
                // then replaced rather than edited in place.
                List<CustomizedProps> _res = new List<CustomizedProps>();
                for(int i = 0;i<EllaVioGV._customProps.Count; i++)
                {
                    if(i!= index)
                        _res.Add(EllaVioGV._customProps[i]);
                }
                EllaVioGV._customProps = _res;
                ListGroups();
                _bModified = true;

            }
            catch { }

        }

        private void OpenGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertyList.Clear();
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                // Set filter for file extension
                dlg.Filter = "Custom Property File(*.ifcp) | *.ifcp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    _filename = dlg.FileName;
                    // Passes true so that load problems are reported. The path is then stored
                    // under CustomizedPropFilePath, so the constructor reloads this file next
                    // time.
                    SetGroups(dlg.FileName, true);
                    FileLocation.Text = dlg.FileName;
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", _filename);
                   
                }
            }
            catch { }

        }
        /// <summary>
        /// Serialises the whole tab list as XML, overwriting _filename. Errors are reported and
        /// _bModified is set, so closing tries again.
        /// </summary>
        void SaveFile()
        {
            try
            {
                string fname = _filename;
                int count = EllaVioGV._customProps.Count;
                var xmlSerializer = new XmlSerializer(typeof(List<CustomizedProps>));

                // StreamWriter creates the file or truncates an existing one, so the serialized
                // list replaces the old contents entirely.
                StreamWriter myWriter = new StreamWriter(fname);
                xmlSerializer.Serialize(myWriter, EllaVioGV._customProps);
                myWriter.Close();
                _bModified = false;
            }

            catch (Exception ex)
            {
                _bModified = true;
                GeneralUtils.DisplayMessage("Error IFCout: " + ex.Message);
            }
        }
        /// <summary>
        /// Chooses between the Save As dialog, a direct overwrite and a deletion. With tabs
        /// present, saveas forces the dialog; otherwise an existing _filename is overwritten, and a
        /// missing or empty path falls back to the dialog. With no tabs, an existing file at
        /// _filename is deleted rather than saved as an empty list, and _bModified is left
        /// unchanged.
        /// </summary>
        void SaveGroups(bool saveas)
        {
            if(EllaVioGV._customProps.Count>0)
            {
                if (saveas)
                {
                    ShowSaveAs();
                    return;
                }
                if (System.IO.File.Exists(_filename))
                {
                    SaveFile();
                    // SaveFile resets _bModified only on success, so this confirmation appears
                    // only when the write worked.
                    if (!_bModified)
                        GeneralUtils.DisplayMessage("File: " + _filename + " has been saved");
                    return;
                }
                ShowSaveAs();
            }
            else
            {
                if (System.IO.File.Exists(_filename))
                {
                    try
                    {
                        System.IO.File.Delete( _filename);
                    }
                    catch { }

                }

            }



        }
        private void SaveGroupButton_Click(object sender, RoutedEventArgs e)
        {

            SaveGroups(false);
        }

        /// <summary>
        /// Cancelling the dialog leaves _filename and the registry untouched. After a confirmed
        /// dialog, the chosen path becomes _filename and is written to the registry, so later plain
        /// saves and the next startup use it.
        /// </summary>
        private void ShowSaveAs()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                // Set filter for file extension
                dlg.Filter = "Custom Property File (*.ifcp)|*.ifcp";


                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    _filename = dlg.FileName;
                    SaveFile();
                    if (!_bModified)
                        GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", dlg.FileName);
                }

            }
            catch { }
        }
        private void SaveAsGroupButton_Click(object sender, RoutedEventArgs e)
        {
            SaveGroups(true);
        }

        /// <summary>
        /// Enables the tab buttons once a valid tab is selected and shows that tab's properties. In
        /// this window, only the constructor disables these buttons.
        /// </summary>
        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = 0;
             
                if (!SetSelectedGroup(ref index))
                    return ;

                ModifyGroupButton.IsEnabled = true;   
                RemoveGroupButton.IsEnabled = true;
                SaveGroupButton.IsEnabled = true;
                SaveAsGroupButton.IsEnabled = true;
                ListGroupProp();
              
            }
            catch { }

        }
        private void GroupPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

            }
            catch { }

        }

        /// <summary>
        /// Removes rows by the selected item's ToString text, compared case-insensitively with
        /// Property. Every PropData in the tab with a matching Property is dropped, not only the
        /// selected row.
        /// </summary>
        private void RemovePropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
               
                  index = GroupListBox.SelectedIndex;
                if (index == -1)
                    return;

                
                int index1 = GroupPropertyListBox.SelectedIndex;
              
                if (index1 < 0)
                    return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected property?"))
                    return;
                string ss = GroupPropertyListBox.Items[index1].ToString();

               

                List<PropData> _HDList_temp = new List<PropData>();
                foreach(PropData px in _CustomizedProps._PropData)
                {
                    if(!ss.Equals(px.Property,System.StringComparison.OrdinalIgnoreCase))
                        _HDList_temp.Add(px);
                }
    
                _CustomizedProps._PropData = _HDList_temp;
                EllaVioGV._customProps[index] = _CustomizedProps;
                ListGroupProp();
                

            }
            catch { }

        }

        /// <summary>
        /// Renames only ModifiedProperty and keeps Property as the original name that matching and
        /// duplicate checks use. index1 is a row in GroupPropertyListBox, which matches _PropData
        /// because ListGroupProp binds that list directly.
        /// </summary>
        private void ModifyPropButon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
           
                if (!SetSelectedGroup(ref index))
                    return;
              
                int index1 = GroupPropertyListBox.SelectedIndex;
                if (index1 == -1)
                    return;
                string ss = _CustomizedProps._PropData[index1].ModifiedProperty;
                EditOneFieldIFC Dlg = new EditOneFieldIFC();
                Dlg.DlgTitle = "Modify Property Name";
                Dlg.LabelName.Text = "New Name";
                Dlg.Value = ss;

                Dlg.ShowDialog();
                if (Dlg.OK == true)
                {
                    EllaVioGV._customProps[index]._PropData[index1].ModifiedProperty = Dlg.Value;
                    // ListGroups rebuilds the tab names and selects the first tab, which refreshes
                    // the properties shown.
                    ListGroups();
                    _bModified = true;
                }
                // rename item

            }
            catch { }

        }
    
        /// <summary>
        /// Setting ItemsSource to null first forces the list box to re-read _PropData. The same
        /// List instance is assigned again, and a plain List raises no change notifications.
        /// </summary>
        void ListGroupProp()
        {
            GroupPropertyListBox.ItemsSource = null;
            GroupPropertyListBox.ItemsSource = _CustomizedProps._PropData;
            int index = 0;
 
            index = GroupListBox.SelectedIndex;
            if (index == -1)
                return;
        }
        /// <summary>
        /// Rebuilds the tab names in _customProps order, which SetSelectedGroup relies on.
        /// Selecting index 0 then shows the first tab's properties.
        /// </summary>
        void ListGroups()
        {
            try
            {


                GroupListBox.Items.Clear();

                foreach (CustomizedProps px in EllaVioGV._customProps)
                {
                    GroupListBox.Items.Add(px.Name);
                }
                if (GroupListBox.Items.Count > 0)
                   GroupListBox.SelectedIndex = 0;
                else
                {
                    // With no tabs left, clears the PropData of the last edited tab object and
                    // rebinds, so no stale property rows remain on screen.
                    if (_CustomizedProps != null)
                      _CustomizedProps._PropData.Clear();
                    ListGroupProp();

                }



            }
            catch { }

        }
        /// <summary>
        /// Removes each selected PropData from the tab's list by reference. The removal count in
        /// the confirmation is the number of selected rows.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
            
                if (!SetSelectedGroup(ref index))
                  return;
              
                System.Collections.IList selItems1 = GroupPropertyListBox.SelectedItems;

             
                if (selItems1.Count == 0)
                    return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove " + selItems1.Count.ToString() + " items?"))
                    return;

                foreach (PropData x in selItems1)
                {
                    EllaVioGV._customProps[index]._PropData.Remove(x);

                }

                // _CustomizedProps is already this tab, because SetSelectedGroup set it above.
                // Rebinding through it refreshes the list box.
                _CustomizedProps._PropData = EllaVioGV._customProps[index]._PropData;
              
                ListGroupProp();
                _bModified = true;

            }
            catch { }

        }

        /// <summary>
        /// Adds a typed name as both Property and ModifiedProperty, with no ClassName set.
        /// ListGroups then reselects the first tab.
        /// </summary>
        private void AddPropButon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
               
                if(!SetSelectedGroup(ref index))
                    return;

               
                EditOneFieldIFC Dlg = new EditOneFieldIFC();
                Dlg.DlgTitle = "Add New Property";
                Dlg.LabelName.Text = "New Name";
                Dlg.Value = "";

                Dlg.ShowDialog();
                if (Dlg.OK == true)
                {
                    PropData x = new PropData();
                    x.Property = Dlg.Value;
                    x.ModifiedProperty = Dlg.Value;
                    EllaVioGV._customProps[index]._PropData.Add(x);

                    ListGroups();
                    _bModified = true;
                }

            }
            catch { }

        }

        /// <summary>
        /// Records NO under UseCustomizedProp and switches the export mode to Component. The
        /// constructor reads this value back the next time the window opens.
        /// </summary>
        private void UseCustomizedPropCheck_Checked(object sender, RoutedEventArgs e)
        {
            GeneralUtils.WriteToRegistry("Settings", "UseCustomizedProp", "NO");
            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
            h2.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Records YES under UseCustomizedProp and switches to tabbed export. This matches the
        /// value the constructor tests for.
        /// </summary>
        private void UseCustomizedPropCheck_Checked_1(object sender, RoutedEventArgs e)
        {
            GeneralUtils.WriteToRegistry("Settings", "UseCustomizedProp", "YES");
            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
            h2.Visibility = System.Windows.Visibility.Visible;
        }

        private void StandardPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Saves unsaved tab edits on every close, including after Cancel and OK. If no file exists
        /// yet, the Save As dialog appears.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if(_bModified)
              SaveGroups(false);
        }

        /// <summary>
        /// Only a leaf node, one without children, can be added; no selection or a category node is
        /// rejected. A duplicate means the same property name under the same parent class, compared
        /// case-sensitively, so one name under two classes is allowed.
        /// </summary>
        private void AddButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (_selectedItem == null || _selectedItem.Children.Count > 0)
            {
                GeneralUtils.DisplayMessage("No item(s) have been checked");
                return;
            }
            try
            {
                int index = 0;
                index = GroupListBox.SelectedIndex;
                if (index == -1)
                    return;

                string _selected = _selectedItem.Name.ToString();

                foreach(PropData x in _CustomizedProps._PropData)
                {
                    if (x.Property.Equals(_selected) && x.ClassName.Equals(_selectedItem._parent.Name))
                    {
                        GeneralUtils.DisplayMessage("Property already exists!");
                        return;
                    }
                }

                // The tab's OrignalName is overwritten with the class of the most recently added
                // property.
                _CustomizedProps.OrignalName = _selectedItem._parent.Name;

                PropData _PropertyModel = new PropData();
                _PropertyModel.ModifiedProperty = _selected;
                _PropertyModel.Property = _selected;
               _PropertyModel.ClassName  = _selectedItem._parent.Name;
                _CustomizedProps._PropData.Add(_PropertyModel);
                EllaVioGV._customProps[index] = _CustomizedProps;
                _bModified = true;

            }
            catch { }
            // Placed after the try, so it also runs when an exception was swallowed. The early
            // returns inside the try skip it.
            ListGroupProp();

        }
        /// <summary>
        /// Creates a child node of tvx with sp as its parent. Its initial IsSelected state comes
        /// from GeneralUtils.IsChecked.
        /// </summary>
        void AddTreeItem(ref TreeItemEx tvx, string s, TreeItemEx sp)
        {
            try
            {
                TreeItemEx item = new TreeItemEx(s, sp);
                item.IsSelected = item.IsSelected = GeneralUtils.IsChecked(item);
                tvx.Children.Add(item);
            }
            catch { }

        }
        /// <summary>
        /// Builds the tree only when entity data exists. It first adds a USER ATTRIBUTES node with
        /// ten fixed children, then one node per entity class with its display keys. Class nodes
        /// start selected, while the user node and every leaf take their state from
        /// GeneralUtils.IsChecked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                EllaVioGV.SavedCategories.Clear();

                GeneralUtils.SetInitialProp();
              
                GeneralUtils.SetStandardProps();


                if(EllaVioGV._EntityProps.Count>0)
                {
                    TreeItemEx tvxUser = new TreeItemEx("USER ATTRIBUTES", null);
                    tvxUser.IsSelected = GeneralUtils.IsChecked(tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 01", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 02", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 03", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 04", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 05", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 06", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 07", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 08", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 09", tvxUser);
                    AddTreeItem(ref tvxUser, "User Attribute 10", tvxUser);
                    Categories.Add(tvxUser);

                    foreach (Plant3DPartData y in EllaVioGV._EntityProps)
                    {
                        // Replace removes every AST occurrence in the class name, not only a
                        // prefix; ASTPipe becomes Pipe.
                        TreeItemEx tvx = new TreeItemEx(y.PnPClassName.Replace("AST", ""), null);
                        tvx.IsSelected = true;

                        // Sorts the keys in place, so the shared entity data stays sorted after
                        // this window.
                        y.propDisplayKeys.Sort();
                        foreach (string s in y.propDisplayKeys)
                        {
                            AddTreeItem(ref tvx, s, tvx);
                        }
                        Categories.Add(tvx);

                    }
                    PropertyTreeCtrl.ItemsSource = null;
                    PropertyTreeCtrl.ItemsSource = Categories;
                }
            }
            catch { }
        }

        /// <summary>
        /// Flattens the two-level tree into TreeItemExport records holding each leaf's name, parent
        /// name and selected state. Root nodes are not written themselves. The window closes only
        /// after a successful write; any error shows a message and leaves it open.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<TreeItemExport> _lstTemp = new List<TreeItemExport>();
                foreach (TreeItemEx tvx in Categories)
                {
                    foreach (TreeItemEx s in tvx.Children)
                    {
                        TreeItemExport _Tempspi = new TreeItemExport();
                        _Tempspi.Name = s.Name;
                        _Tempspi.ParentName = s._parent.Name;
                        _Tempspi._isSelected = s.IsSelected;
                        _lstTemp.Add(_Tempspi);

                    }

                }
                // Sets and persists the export-with-values flag before serializing, so it is
                // stored even if the file write then fails.
                if( ExportPropWithValues.IsChecked == true)
                {
                    EllaVioGV.ExportPropWithValues = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportPropWithValues", "YES");
                }
                else
                {
                    EllaVioGV.ExportPropWithValues = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportPropWithValues", "NO");
                }

                var xmlSerializer = new XmlSerializer(_lstTemp.GetType());

                StreamWriter myWriter = new StreamWriter(EllaVioGV.sFullPath);
                xmlSerializer.Serialize(myWriter, _lstTemp);
                myWriter.Close();
                this.Close();

            }
            catch( Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout: 223" + ex.Message);
            }

        }
        /// <summary>
        /// Tracks the tree selection and enables AddButton only for leaf nodes, matching the check
        /// in AddButton_Click_1. A null selection returns early and leaves the button state as it
        /// was.
        /// </summary>
        private void PropertyTreeCtrl_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                TreeView tree = sender as TreeView;
                _selectedItem = (TreeItemEx)tree.SelectedItem;
                if (_selectedItem == null)
                    return;

                AddButton.IsEnabled = false;

                if (_selectedItem.Children.Count <= 0)
                    AddButton.IsEnabled = true;
            }
            catch { }
        }
    }
}
