/*
 * A WPF dialog that edits IFC export options: whether exported properties use customized tabs or
 * standard properties, whether only properties with values are exported, and the customized tabs
 * held in EllaVioGV._customProps. The constructor restores these settings from the registry keys
 * UseCustomizedProp, ExportPropWithValues and CustomizedPropFilePath, and loads the saved tab
 * file. Window_Loaded builds the two-level property tree in Categories from
 * EllaVioGV._EntityProps, and AddButton_Click_1 copies leaf properties from that tree into the
 * selected tab. Tab edits change EllaVioGV._customProps in place and set _bModified, which
 * Window_Closing uses to save the tab file through SaveGroups. The OK button writes the check
 * state of every tree leaf as XML to EllaVioGV.sFullPath and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Microsoft.Win32;

namespace IFCout_AS.Views
{
    public partial class SettingsView
    {
        /// <summary>
        /// Set by the tab and property edits and cleared only by a successful SaveFile. SaveGroups
        /// and ShowSaveAs read it right after SaveFile to tell whether the write worked, and
        /// Window_Closing saves when it is true.
        /// </summary>
        bool _bModified;
        /// <summary>
        /// The tab selected in GroupListBox, set by SetSelectedGroup. It is the same object held in
        /// EllaVioGV._customProps, so edits through it change the stored tab.
        /// </summary>
        CustomizedProps _CustomizedProps;
        /// <summary>
        /// Roots of the property tree: a USER ATTRIBUTES node, then one node per entity class.
        /// Leaves are the properties. OKButton_Click walks exactly these two levels.
        /// </summary>
        ObservableCollection<TreeItemEx> Categories = new ObservableCollection<TreeItemEx>();

        TreeViewModel tvAttributes = null;
        public SettingsView()
        {
            InitializeComponent();
            Icon = (System.Windows.Media.ImageSource)(EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png"));
            Title = "[IFCout] " + EllaVioGV.Translate("Export Options");
            OKButton.Content = EllaVioGV.Translate("OK");
            CancelButton.Content = EllaVioGV.Translate("Cancel");
            AddButton.Content = EllaVioGV.Translate("Add") + ">>";
            RemoveButton.Content = "<<" + EllaVioGV.Translate("Remove");
            h1.Header = EllaVioGV.Translate("Standard Properties");
            h2.Header = EllaVioGV.Translate("Customized Tabs");
            UseCustomizedPropCheck.Content = EllaVioGV.Translate("Use Customized Tabs");
            AddButton.ToolTip = EllaVioGV.Translate("Add property from Standard Proprties list to the selected group");
            AddGroupButton.Content = EllaVioGV.Translate("Add");
            AddGroupButton.ToolTip = EllaVioGV.Translate("Add new Tab");
            ModifyGroupButton.Content = EllaVioGV.Translate("Modify");
            ModifyGroupButton.ToolTip = EllaVioGV.Translate("Modify selected Tab");
            RemoveGroupButton.Content = EllaVioGV.Translate("Remove");
            RemoveGroupButton.ToolTip = EllaVioGV.Translate("Remove selected Tab");
            OpenGroupButton.Content = EllaVioGV.Translate("Open");
            OpenGroupButton.ToolTip = EllaVioGV.Translate("Open previously saved Tabs file");
            SaveGroupButton.Content = EllaVioGV.Translate("Save");
            SaveGroupButton.ToolTip = EllaVioGV.Translate("Save current Tabs");
            SaveAsGroupButton.Content = EllaVioGV.Translate("SaveAs...");
            SaveAsGroupButton.ToolTip = EllaVioGV.Translate("Save current Tabs to a file file");
            ExportPropWithValues.Content = EllaVioGV.Translate("Export Property with Vaues Only");
            // These stay disabled until GroupListBox_SelectionChanged finds a valid tab, because
            // their handlers act on the selected tab.
            ModifyGroupButton.IsEnabled = false;
            RemoveGroupButton.IsEnabled = false;
            SaveGroupButton.IsEnabled = false;
            SaveAsGroupButton.IsEnabled = false;
            try
            {
                // The file OKButton_Click writes to:
                // <ApplicationData>\IFCoutADS\<EllaVioGV.sFile>. It is set before the registry
                // reads, so a later failure in this try block still leaves it set.
                EllaVioGV.sFullPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IFCoutADS"), EllaVioGV.sFile);

                string s1 = "";
                // Only the exact, case-sensitive value "YES" turns on Tabbed mode. A missing key
                // or any other value, "yes" included, checks the standard-properties option
                // instead.
                if (GeneralUtils.ReadFromRegistry("Settings", "UseCustomizedProp", ref s1))
                {
                    if (s1.Equals("YES"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                        UseCustomizedPropCheck.IsChecked = true;
                    }
                    else
                    {
                        StandardPropCheck.IsChecked = true;
                    }
                }
                else
                {
                    StandardPropCheck.IsChecked = true;
                }


                s1 = "";
                // When the value is "YES", both the global flag and the check box are set.
                // Otherwise only the check box is cleared and EllaVioGV.ExportPropWithValues keeps
                // its current value. OKButton_Click later writes the global from the check box.
                if (GeneralUtils.ReadFromRegistry("Settings", "ExportPropWithValues", ref s1))
                {
                    if (s1.Equals("YES"))
                    {
                        EllaVioGV.ExportPropWithValues = true;
                        ExportPropWithValues.IsChecked = true;
                    }
                    else
                    {
                        ExportPropWithValues.IsChecked = false;
                    }
                }
                else
                {
                    ExportPropWithValues.IsChecked = false;
                }
                s1 = "";

                // A remembered tab file is loaded with messages suppressed. Its path becomes
                // _filename, so Save writes back to the same file.
                if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref s1))
                {
                    SetGroups(s1, false);
                    _filename = s1;
                    FileLocation.Text = _filename;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// CancelButton_Click sets this to false before closing.
        /// </summary>
        public bool OK { get; set; }
        List<Topic> PropertyList = new List<Topic>();


        /// <summary>
        /// Clears GroupListBox first. It is refilled through ListGroups only when
        /// GeneralUtils.SetGroups reports success, so a failed load leaves the list empty.
        /// shoemessage is passed through unchanged.
        /// </summary>
        void SetGroups(string FileName, bool shoemessage)
        {
            GroupListBox.Items.Clear();
            if (GeneralUtils.SetGroups(FileName, shoemessage))
            {
                ListGroups();
            }
        }

        void PropertyTreeCtrl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        void PropertyTreeCtrl_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }
        /// <summary>
        /// Path of the current tab file. It starts empty and is set from the registry, the Open
        /// dialog or the Save As dialog. SaveGroups falls back to Save As when this path does not
        /// exist.
        /// </summary>
        string _filename = "";

        void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditOneFieldIFC dlg = new EditOneFieldIFC();
            dlg.DlgTitle = "Add New Tab";
            dlg.LabelName.Text = "Tab Name";
            // The proposed name counts the existing tabs: with three tabs it offers "Tab-4". That
            // can match an existing name, which the duplicate check below rejects.
            dlg.Value = "Tab-" + (EllaVioGV._customProps.Count + 1).ToString();
            dlg.ShowDialog();
            if (dlg.OK)
            {
                // Names are compared after ToUpper, so "tab-1" and "Tab-1" clash. A rejected name
                // returns without changing anything.
                foreach (CustomizedProps cp in EllaVioGV._customProps)
                {
                    if (cp.Name.ToUpper().Equals(dlg.Value.ToUpper()))
                    {
                        GeneralUtils.DisplayMessage("Tab name already exists!");
                        return;
                    }
                }
                _CustomizedProps = new CustomizedProps();
                _CustomizedProps.Name = dlg.Value;
                EllaVioGV._customProps.Add(_CustomizedProps);
                // ListGroups rebuilds the names and selects the first tab, not the new one.
                ListGroups();
                _bModified = true;
            }
        }

        /// <summary>
        /// Returns the list box index through ref and makes _CustomizedProps the live element at
        /// that index. It returns false when nothing is selected (-1) or the index is past the end
        /// of EllaVioGV._customProps. Example: with three tabs and the second row selected, index
        /// becomes 1 and _CustomizedProps is the second tab.
        /// </summary>
        bool SetSelectedGroup(ref int index)
        {
            index = GroupListBox.SelectedIndex;
            if (index == -1) return false;
            if (index >= EllaVioGV._customProps.Count) return false;
            _CustomizedProps = EllaVioGV._customProps[index];
            return true;
        }

        void ModifyGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                EditOneFieldIFC dlg = new EditOneFieldIFC();
                dlg.DlgTitle = "Modify Tab";
                dlg.LabelName.Text = "New Name";
                dlg.Value = _CustomizedProps.Name;
                dlg.ShowDialog();
                if (dlg.OK)
                {
                    // The rename takes effect at once through the shared reference. The assignment
                    // below stores the same object back into its slot.
                    _CustomizedProps.Name = dlg.Value;
                    EllaVioGV._customProps[index] = _CustomizedProps;
                    ListGroups();
                    _bModified = true;
                }
            }
            catch
            {
            }
        }

        void RemoveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected tab?")) return;
                
                // Copies every tab except the one at index into a new list, which then replaces
                // EllaVioGV._customProps. Any other holder of the old list object still sees the
                // old contents. _CustomizedProps still refers to the removed tab until ListGroups
                // reselects.
                List<CustomizedProps> lsp = new List<CustomizedProps>();
                for (int i = 0; i < EllaVioGV._customProps.Count; i++)
                {
                    if (i != index)
                    {
                        lsp.Add(EllaVioGV._customProps[i]);
                    }
                }
                EllaVioGV._customProps = lsp;
                ListGroups();
                _bModified = true;
            }
            catch
            {
            }
        }

        void OpenGroupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertyList.Clear();
                //open the file
                OpenFileDialog objOpenfile = new OpenFileDialog();
                objOpenfile.Filter = "Custom Property File(*.ifcp) | *.ifcp";
                objOpenfile.FilterIndex = 2;
                objOpenfile.RestoreDirectory = true;
                if (objOpenfile.ShowDialog() == true)
                {
                    // _filename is set before loading. The path is stored in the registry only
                    // after SetGroups, and the constructor reloads it on the next opening. Passing
                    // true lets load problems be shown.
                    _filename = objOpenfile.FileName;
                    SetGroups(objOpenfile.FileName, true);
                    FileLocation.Text = objOpenfile.FileName;
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", _filename);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overwrites _filename with the whole tab list as XML List&lt;CustomizedProps&gt;. If
        /// writing throws, _bModified is set and the error is shown.
        /// </summary>
        private void SaveFile()
        {
            try
            {
                string fileName = _filename;
                XmlSerializer serializer = new XmlSerializer(typeof(List<CustomizedProps>));
                // StreamWriter creates the file or overwrites it. The whole tab list is written,
                // not just the selected tab.
                StreamWriter reader = new StreamWriter(fileName);
                serializer.Serialize(reader, EllaVioGV._customProps);
                reader.Close();
                // This is cleared only after Close has succeeded, which is why callers test
                // _bModified right after SaveFile.
                _bModified = false;
            }
            catch (Exception ex)
            {
                _bModified = true;
                GeneralUtils.DisplayMessage("Error IFCout: " + ex.Message);
            }
        }

        /// <summary>
        /// The outcome depends on the case. With tabs and saveas true, the Save As dialog opens.
        /// With tabs and an existing _filename, that file is overwritten. With tabs and a missing
        /// or empty _filename, the dialog opens; for example, _filename "" makes File.Exists false.
        /// With no tabs, the existing file is deleted and any error is ignored.
        /// </summary>
        private void SaveGroups(bool saveas)
        {
            if (EllaVioGV._customProps.Count > 0)
            {
                if (saveas)
                {
                    ShowSaveAs();
                    return;
                }
                if (File.Exists(_filename))
                {
                    SaveFile();
                    if (!_bModified)
                        GeneralUtils.DisplayMessage("File: " + _filename + " has been saved");
                    return;
                }
                else
                {
                    ShowSaveAs();
                    return;
                }
            }
            else
            {
                // With no tabs the file is deleted rather than written as an empty list.
                // _bModified and the registry path are left unchanged.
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
        }

        void SaveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            SaveGroups(false);
        }

        private void ShowSaveAs()
        {
            try
            {
                // If the user cancels, nothing is written and _bModified keeps its value.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Custom Property File (*.ifcp)|*.ifcp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    // _filename switches to the chosen path before saving, so later plain Saves go
                    // to this file. The path is also stored in the registry so the constructor
                    // reloads it.
                    _filename = dlg.FileName;
                    SaveFile();
                    if (!_bModified)
                        GeneralUtils.DisplayMessage("File: " + dlg.FileName + " has been saved");
                    GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", dlg.FileName);
                }
            }
            catch
            {
            }
        }

        void SaveAsGroupButton_Click(object sender, RoutedEventArgs e)
        {
            SaveGroups(true);
        }

        void GroupListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                int index = 0;
                // Buttons are enabled only after a valid selection and are not disabled again
                // here. The tab's properties are then shown through ListGroupProp.
                if (!SetSelectedGroup(ref index)) return;
                
                ModifyGroupButton.IsEnabled = true;
                RemoveGroupButton.IsEnabled = true;
                SaveGroupButton.IsEnabled = true;
                SaveAsGroupButton.IsEnabled = true;
                ListGroupProp();
            }
            catch
            {
            }
        }

        void GroupPropertyListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        void RemovePropButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                // This uses the _CustomizedProps set by the last selection change instead of
                // calling SetSelectedGroup.
                index = GroupListBox.SelectedIndex;
                if (index == -1) return;
                int proIndex = GroupPropertyListBox.SelectedIndex;
                if (proIndex < 0) return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove selected property?")) return;
                // The selected item's ToString() text is compared with pd.Property, ignoring case.
                // Every entry with that Property is dropped, including entries from other classes,
                // not just the selected row.
                string propName = GroupPropertyListBox.Items[proIndex].ToString();
                List<PropData> lsd = new List<PropData>();
                foreach (PropData pd in _CustomizedProps._PropData)
                {
                    if (!propName.Equals(pd.Property, StringComparison.OrdinalIgnoreCase))
                    {
                        lsd.Add(pd);
                    }
                }
                _CustomizedProps._PropData = lsd;
                EllaVioGV._customProps[index] = _CustomizedProps;
                ListGroupProp();
            }
            catch
            {
            }
        }

        void ModifyPropButon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                int propindex = GroupPropertyListBox.SelectedIndex;
                if (propindex == -1) return;
                // propindex indexes _PropData directly because GroupPropertyListBox is bound to
                // that same list in the same order.
                string orgname = _CustomizedProps._PropData[propindex].ModifiedProperty;
                EditOneFieldIFC dlg = new EditOneFieldIFC();
                dlg.DlgTitle = "Modify Property Name";
                dlg.LabelName.Text = "New Name";
                dlg.Value = orgname;
                dlg.ShowDialog();
                if (dlg.OK)
                {
                    // Only the display name ModifiedProperty changes. Property keeps the original
                    // name, so the duplicate check in AddButton_Click_1 still matches it.
                    // ListGroups then moves the selection to the first tab.
                    EllaVioGV._customProps[index]._PropData[propindex].ModifiedProperty = dlg.Value;
                    ListGroups();
                    _bModified = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting ItemsSource to null first forces a rebind: List&lt;T&gt; raises no change
        /// notifications, so reassigning the same list would not refresh the view. This throws if
        /// _CustomizedProps is null, and the callers' catch blocks absorb the exception.
        /// </summary>
        void ListGroupProp()
        {
            GroupPropertyListBox.ItemsSource = null;
            GroupPropertyListBox.ItemsSource = _CustomizedProps._PropData;
        }

        /// <summary>
        /// Names are added in list order, so each row index equals the index in
        /// EllaVioGV._customProps, which SetSelectedGroup relies on. With no tabs, the last tab's
        /// property list is cleared in place so the panel shows nothing.
        /// </summary>
        void ListGroups()
        {
            try
            {
                GroupListBox.Items.Clear();
                foreach (CustomizedProps cp in EllaVioGV._customProps)
                {
                    GroupListBox.Items.Add(cp.Name);
                }
                if (GroupListBox.Items.Count > 0)
                {
                    GroupListBox.SelectedIndex = 0;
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

        void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                // SelectedItems is the list box's live selection. Only _PropData is changed inside
                // the loop, and the view is rebound after the loop, so the selection being
                // enumerated is not disturbed.
                IList ilist = GroupPropertyListBox.SelectedItems;
                if (ilist.Count == 0) return;
                if (!GeneralUtils.MessageAsk("Are you sure you want to remove " + ilist.Count.ToString() + " items?")) return;
                foreach (PropData pr in ilist)
                {
                    // List.Remove drops the first element that Equals pr, one per selected item.
                    EllaVioGV._customProps[index]._PropData.Remove(pr);
                }
                _CustomizedProps._PropData = EllaVioGV._customProps[index]._PropData;
                ListGroupProp();
                _bModified = true;
            }
            catch
            {
            }
        }

        void AddPropButon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                if (!SetSelectedGroup(ref index)) return;
                EditOneFieldIFC dlg = new EditOneFieldIFC();
                dlg.DlgTitle = "Add New Property";
                dlg.LabelName.Text = "New Name";
                dlg.Value = "";
                dlg.ShowDialog();
                if (dlg.OK)
                {
                    // A manually named property gets the same text for Property and
                    // ModifiedProperty and no ClassName. No duplicate check is done, and
                    // ListGroups then selects the first tab.
                    PropData pd = new PropData();
                    pd.Property = dlg.Value;
                    pd.ModifiedProperty = dlg.Value;
                    EllaVioGV._customProps[index]._PropData.Add(pd);
                    ListGroups();
                    _bModified = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Despite its name, this records "NO", switches to Component mode and hides the Customized
        /// Tabs panel. It takes effect at once, before OK or Cancel is pressed.
        /// </summary>
        void UseCustomizedPropCheck_Checked(object sender, RoutedEventArgs e)
        {
            GeneralUtils.WriteToRegistry("Settings", "UseCustomizedProp", "NO");
            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
            h2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The counterpart handler: it records "YES", switches to Tabbed mode and shows the
        /// Customized Tabs panel, also at once.
        /// </summary>
        void UseCustomizedPropCheck_Checked_1(object sender, RoutedEventArgs e)
        {
            GeneralUtils.WriteToRegistry("Settings", "UseCustomizedProp", "YES");
            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
            h2.Visibility = Visibility.Visible;
        }

        void StandardPropertyListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// This runs however the window closes, including Cancel, so modified tabs are still saved.
        /// A failed save does not stop the close.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_bModified)
            {
                SaveGroups(false);
            }
        }

        void AddButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Only a leaf can be added. Category nodes have children, so selecting one gives the
            // message.
            if (_selectedItem == null || _selectedItem.Children.Count > 0)
            {
                GeneralUtils.DisplayMessage("No item(s) have been checked");
                return;
            }
            try
            {
                int index = 0;
                // The tab index comes from the list box while the data comes from
                // _CustomizedProps, which is assumed to match the current selection.
                index = GroupListBox.SelectedIndex;
                if (index == -1) return;
                string tbln = _selectedItem.Name.ToString();

                foreach (PropData p in _CustomizedProps._PropData)
                {
                    // A duplicate needs both Property and ClassName to match, case-sensitively.
                    // The same property name under two classes, such as "Size" under "Pipe" and
                    // "Valve", is allowed.
                    if (p.Property.Equals(tbln) && p.ClassName.Equals(_selectedItem._parent.Name))
                    {
                        GeneralUtils.DisplayMessage("Property already exists!");
                        return;
                    }
                }
                // OrignalName is overwritten with the class of the most recently added property.
                _CustomizedProps.OrignalName = _selectedItem._parent.Name;
                PropData prd = new PropData();
                prd.ModifiedProperty = tbln;
                prd.Property = tbln;
                prd.ClassName = _selectedItem._parent.Name;

                _CustomizedProps._PropData.Add(prd);
                EllaVioGV._customProps[index] = _CustomizedProps;
                _bModified = true;
            }
            catch
            {
            }
            // This refresh sits outside the try, so it runs even when adding threw. The early
            // returns skip it.
            ListGroupProp();
        }

        private void AddTreeItem(ref TreeItemEx tvx, string s, TreeItemEx sp)
        {
            try
            {
                // Passing the parent lets _parent.Name supply the class name later in
                // AddButton_Click_1 and OKButton_Click. The initial check state comes from
                // GeneralUtils.IsChecked.
                TreeItemEx t0 = new TreeItemEx(s, sp);
                t0.IsSelected = t0.IsSelected = GeneralUtils.IsChecked(t0);
                tvx.Children.Add(t0);
            }
            catch
            {
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // EllaVioGV.SavedCategories is cleared, then the two GeneralUtils setup calls run
                // before _EntityProps is read.
                EllaVioGV.SavedCategories.Clear();
                GeneralUtils.SetInitialProp();
                GeneralUtils.SetStandardProps();
                // The tree is built only when there are entity classes. Otherwise Categories stays
                // empty and OK writes an empty list.
                if (EllaVioGV._EntityProps.Count > 0)
                {
                    // The user-attribute root takes its check state from GeneralUtils.IsChecked
                    // and always has ten fixed children, "User Attribute 01" to "10".
                    TreeItemEx tvx = new TreeItemEx("USER ATTRIBUTES", null);
                    tvx.IsSelected = GeneralUtils.IsChecked(tvx);
                    AddTreeItem(ref tvx, "User Attribute 01", tvx);
                    AddTreeItem(ref tvx, "User Attribute 02", tvx);
                    AddTreeItem(ref tvx, "User Attribute 03", tvx);
                    AddTreeItem(ref tvx, "User Attribute 04", tvx);
                    AddTreeItem(ref tvx, "User Attribute 05", tvx);
                    AddTreeItem(ref tvx, "User Attribute 06", tvx);
                    AddTreeItem(ref tvx, "User Attribute 07", tvx);
                    AddTreeItem(ref tvx, "User Attribute 08", tvx);
                    AddTreeItem(ref tvx, "User Attribute 09", tvx);
                    AddTreeItem(ref tvx, "User Attribute 10", tvx);
                    Categories.Add(tvx);

                    foreach (Plant3DPartData ty in EllaVioGV._EntityProps)
                    {
                        // Replace removes every "AST" in the name, not just a prefix, so "ASTPipe"
                        // becomes "Pipe". Class roots are always checked, unlike the
                        // user-attribute root.
                        TreeItemEx tv = new TreeItemEx(ty.PnPClassName.Replace("AST", ""), null);
                        tv.IsSelected = true;
                        // Sort reorders propDisplayKeys in place inside the shared entity data, so
                        // leaves appear alphabetically.
                        ty.propDisplayKeys.Sort();
                        foreach (string s in ty.propDisplayKeys)
                        {
                            AddTreeItem(ref tv, s, tv);
                        }
                        Categories.Add(tv);
                    }
                    // ItemsSource is reset to null first so the tree rebinds to the refilled
                    // collection.
                    PropertyTreeCtrl.ItemsSource = null;
                    PropertyTreeCtrl.ItemsSource = Categories;
                }
            }
            catch
            {
            }
        }

        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the leaves are exported, each with its parent name and check state; the
                // roots' own states are not saved. Example: ten user attributes plus one class
                // with five keys gives fifteen entries.
                List<TreeItemExport> List1 = new List<TreeItemExport>();

                foreach (TreeItemEx t in Categories)
                {
                    foreach (TreeItemEx t0 in t.Children)
                    {
                        TreeItemExport texp = new TreeItemExport();
                        texp.Name = t0.Name;
                        texp.ParentName = t0._parent.Name;
                        texp._isSelected = t0.IsSelected;
                        List1.Add(texp);
                    }
                }

                // An indeterminate (null) check state counts as unchecked.
                if (ExportPropWithValues.IsChecked.GetValueOrDefault())
                {
                    EllaVioGV.ExportPropWithValues = true;
                    GeneralUtils.WriteToRegistry("Settings", "ExportPropWithValues", "YES");
                }
                else
                {
                    EllaVioGV.ExportPropWithValues = false;
                    GeneralUtils.WriteToRegistry("Settings", "ExportPropWithValues", "NO");
                }
                XmlSerializer serializer = new XmlSerializer(List1.GetType());
                // This overwrites sFullPath. StreamWriter throws if the IFCoutADS folder does not
                // exist; the error is then shown and the window stays open.
                StreamWriter reader =
                    new StreamWriter(EllaVioGV.sFullPath);
                serializer.Serialize(reader, List1);
                reader.Close();
                // The window closes only after a successful write, and closing triggers
                // Window_Closing's tab save.
                Close();

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout: 223" + ex.Message);
            }
        }

        /// <summary>
        /// The last node selected in PropertyTreeCtrl, read by AddButton_Click_1.
        /// </summary>
        TreeItemEx _selectedItem;

        void PropertyTreeCtrl_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = sender as System.Windows.Controls.TreeView;
                // The sender is the TreeView itself. With no selection the method returns and
                // AddButton keeps its previous state.
                _selectedItem = (TreeItemEx)item.SelectedItem;
                if (_selectedItem == null)
                {
                    return;
                }
                // AddButton is enabled only for leaves, which have no children, matching the check
                // in AddButton_Click_1.
                AddButton.IsEnabled = false;
                if (_selectedItem.Children.Count <= 0)
                {
                    AddButton.IsEnabled = true;
                }
            }
            catch
            {
            }
        }

    }
}
