/*
 * Drives a WPF page that lists drawing entities and lets the user show, hide or isolate them in
 * the active AutoCAD document. On load or refresh, ListAllEntities gathers entity ids through
 * GeneralUtils, sorts their data by name and fills the type and line-number combo boxes with
 * distinct values plus "ALL". Choosing a type or line number, or typing in the filter box,
 * rebuilds EntityList together with the parallel _listIds collection from the cached _AllEntities.
 * The Isolate, Hide and Show buttons then pass _listIds to GeneralUtils under a document lock, so
 * they act on the entities the list currently shows.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using EllaVio.Models;
using EllaVio.HelperClasses;

#nullable enable

namespace EllaVio.Views
{
    public partial class LevelGridView : Page
    {
        #region " Variable "

        public Boolean OK = false;

        ObjectIdCollection LevelIds = new();
        StringCollection? LevelNames = new();

        ObjectIdCollection GridIds = new();
        StringCollection? GridNames = new();

        /// <summary>
        /// Receives the ids gathered by GeneralUtils.SetAllEntities; it is cleared at the start of
        /// each refresh.
        /// </summary>
        ObjectIdCollection? allids = new();
        /// <summary>
        /// Distinct category names bound to TypeComboBox; a HashSet drops duplicates, so ten
        /// entities of one category give one entry.
        /// </summary>
        HashSet<string> _types = new();
        /// <summary>
        /// Distinct non-blank line numbers bound to LineNumberComboBox, deduplicated the same way
        /// as _types.
        /// </summary>
        HashSet<string> _lineNumbers = new();
        /// <summary>
        /// Ids of the entities shown in EntityList, added in the same order as the names; every
        /// show/hide button acts on this collection.
        /// </summary>
        ObjectIdCollection? _listIds = new();
        /// <summary>
        /// Entity data sorted by name; it stays null until a refresh finds at least one id, and
        /// both filter methods return early while it is null.
        /// </summary>
        List<EntityData> _AllEntities;
        #endregion

        #region " Constructor "
        public LevelGridView( )
        {
            InitializeComponent();

            Refresh.Content = HelperClasses.EllaVioGV.Translate("Refresh");
            h1.Header = HelperClasses.EllaVioGV.Translate("Type");
            h2.Header = HelperClasses.EllaVioGV.Translate("Line Number");
            h3.Header = HelperClasses.EllaVioGV.Translate("Filter");
            Isolate.Content = HelperClasses.EllaVioGV.Translate("Isolate");
            Hide1.Content = HelperClasses.EllaVioGV.Translate("Hide");
            Show1.Content = HelperClasses.EllaVioGV.Translate("Show");
            ShowAll.Content = HelperClasses.EllaVioGV.Translate("Show All");
            IncludeMembers.Content = HelperClasses.EllaVioGV.Translate("Include Steel Members");
            ToggleSteelMembers.Content = HelperClasses.EllaVioGV.Translate("Show Steel Members");
            HideSteelMembers.Content = HelperClasses.EllaVioGV.Translate("Hide Steel Members");

            // Outside Civil 3D the line-number and steel-member controls are collapsed, but
            // LineNumberComboBox is still filled and set to index 0 on refresh, which the filter
            // methods rely on because they return when its SelectedIndex is below zero.
            if ( HelperClasses.EllaVioGV.GetAcadVersionType() != eAutocadVersion.Civil3D )
            {
                h2.Visibility = Visibility.Collapsed;
                LineNumberComboBox.Visibility = Visibility.Collapsed;
                IncludeMembers.Visibility = Visibility.Collapsed;
                ToggleSteelMembers.Visibility = Visibility.Collapsed;
                HideSteelMembers.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region " Window level "
        private void Window_Loaded(object sender , RoutedEventArgs e)
        {
            RefreshAll();
        }
        #endregion

        #region " Functions "
        private void RefreshAll()
        {
            // Any exception from the load is caught and not reported, so the combo boxes and list
            // keep whatever state the load had reached.
            try
            {
                ListAllEntities();
            }
            catch
            {
            }
        }

        private void TypeComboBox_SelectionChanged(object sender , SelectionChangedEventArgs e)
        {
            try
            {
                var idx = TypeComboBox.SelectedIndex;

                if ( idx < 0 )
                    return;

                // Both filter paths read the type from the combo box items by index rather than
                // from the event arguments.
                var CatName = TypeComboBox.Items[idx].ToString();

                ListFilteredEntities(CatName);
            }
            catch
            {
            }
        }

        private void FilterBox_SelectionChanged(object sender , System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The filter text is uppercased here and ListFilteredEntitiesAuto uppercases
                // entity names too, so "rail" matches a name such as "Rail_01".
                var CatName = FilterBox.Text.ToUpper();

                ListFilteredEntitiesAuto(CatName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the list by type and line number only, applying no name filter. When the line
        /// number is "ALL" the sCat argument is compared with each category; otherwise the type
        /// read from TypeComboBox is used. Both callers pass the selected type, so both paths
        /// compare against the same value.
        /// </summary>
        private void ListFilteredEntities(string sCat)
        {
            if ( _AllEntities is null )
                return;

            EntityList.Items.Clear();
            _listIds.Clear();

            var idx = TypeComboBox.SelectedIndex;

            // Selection events can fire while a combo box has just been rebound and has no
            // selection; the list has already been cleared, so it stays empty until both boxes
            // have a selection.
            if ( idx < 0 )
                return;

            var typ = TypeComboBox.Items[idx].ToString();

            idx = LineNumberComboBox.SelectedIndex;
            if ( idx < 0 )
                return;

            var lineNumber = LineNumberComboBox.Items[idx].ToString();
            foreach ( var singleEntity in _AllEntities )
            {
                // Example: with entities A (category "Rail", line "L1") and B (category "Stru",
                // line "L2"), type "Rail" with line "ALL" lists A, and type "ALL" with line "L2"
                // lists B; each gives a count of 1.
                if ( lineNumber!.Equals("ALL") )
                {
                    if ( sCat.Equals("ALL") )
                    {
                        _listIds.Add(singleEntity.EID);
                        EntityList.Items.Add(singleEntity.Name);
                    }
                    else
                    {
                        if ( sCat.Equals(singleEntity.Category) )
                        {
                            EntityList.Items.Add(singleEntity.Name);
                            _listIds.Add(singleEntity.EID);
                        }
                    }
                }
                else
                {
                    if ( typ!.Equals("ALL") && singleEntity.LineNumber.Equals(lineNumber) )
                    {
                        _listIds.Add(singleEntity.EID);
                        EntityList.Items.Add(singleEntity.Name);
                    }
                    else if ( typ!.Equals(singleEntity.Category) && singleEntity.LineNumber!.Equals(lineNumber) )
                    {
                        EntityList.Items.Add(singleEntity.Name);
                        _listIds.Add(singleEntity.EID);
                    }
                }
            }
            // The count shown is the number of collected ids, which equals the number of names
            // added above.
            NumEntities.Text = _listIds.Count.ToString();
        }
        /// <summary>
        /// Rebuilds the list from the text filter combined with the selected type and line number;
        /// an empty filter string means no name filter, and a non-empty one keeps only names that
        /// contain it, ignoring case.
        /// </summary>
        private void ListFilteredEntitiesAuto(string sCat)
        {
            _listIds.Clear();
            if ( _AllEntities is null )
                return;

            EntityList.Items.Clear();
            _listIds.Clear();

            var idx = TypeComboBox.SelectedIndex;

            if ( idx < 0 )
                return;

            var typ = TypeComboBox.Items[idx].ToString();

            idx = LineNumberComboBox.SelectedIndex;
            if ( idx < 0 )
                return;

            var lineNumber = LineNumberComboBox.Items[idx].ToString();
            foreach ( var singleEntity in _AllEntities )
            {
                if ( lineNumber.Equals("ALL") )
                {
                    // An empty filter with line "ALL" reduces to a pure type filter, with "ALL" as
                    // the type keeping every entity.
                    if ( sCat.Equals("") )
                    {
                        if ( typ.Equals("ALL") )
                        {
                            EntityList.Items.Add(singleEntity.Name);
                            _listIds.Add(singleEntity.EID);
                        }
                        else
                        {
                            if ( singleEntity.Category.Equals(typ) )
                            {
                                EntityList.Items.Add(singleEntity.Name);
                                _listIds.Add(singleEntity.EID);
                            }
                        }
                    }
                    else
                    {
                        if ( singleEntity.Name.ToUpper().Contains(sCat.ToUpper()) )
                        {
                            if ( typ.Equals("ALL") )
                            {
                                EntityList.Items.Add(singleEntity.Name);
                                _listIds.Add(singleEntity.EID);
                            }
                            else
                            {
                                if ( singleEntity.Category.Equals(typ) )
                                {
                                    EntityList.Items.Add(singleEntity.Name);
                                    _listIds.Add(singleEntity.EID);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With a specific line number, an entity must match that line number before
                    // any type or name test can include it.
                    if ( sCat.Equals("") )
                    {
                        if ( singleEntity.LineNumber!.Equals(lineNumber) )
                        {
                            if ( typ.Equals("ALL") )
                            {
                                EntityList.Items.Add(singleEntity.Name);
                                _listIds.Add(singleEntity.EID);
                            }
                            else
                            {
                                if ( singleEntity.Category.Equals(typ) )
                                {
                                    EntityList.Items.Add(singleEntity.Name);
                                    _listIds.Add(singleEntity.EID);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Both the name test and the line-number test must pass here; the type
                        // test is then applied as in the other branches.
                        if ( singleEntity.Name.ToUpper().Contains(sCat.ToUpper()) &&
                            singleEntity.LineNumber.Equals(lineNumber) )
                        {
                            if ( typ.Equals("ALL") )
                            {
                                EntityList.Items.Add(singleEntity.Name);
                                _listIds.Add(singleEntity.EID);
                            }
                            else
                            {
                                if ( singleEntity.Category.Equals(typ) )
                                {
                                    EntityList.Items.Add(singleEntity.Name);
                                    _listIds.Add(singleEntity.EID);

                                }
                            }
                        }
                    }
                }
            }
            NumEntities.Text = _listIds.Count.ToString();
        }
        private void ListAllEntities()
        {
            // All three collections are cleared first so values from an earlier drawing state do
            // not carry into the new combo box contents.
            _types.Clear();
            allids.Clear();
            _lineNumbers.Clear();
            List<int> _intAuxRail = new();
            List<int> _intAuxStru = new();
            List<int> _intAuxCatenary = new();
            // Only allids is used after this call; the three integer lists are filled by the
            // helper but not read in this method.
            HelperClasses.GeneralUtils.SetAllEntities(ref allids , ref _intAuxRail , ref _intAuxStru , ref _intAuxCatenary);

            // When no ids come back, nothing below runs: the combo boxes are not rebound and
            // _AllEntities keeps its previous value.
            if ( allids.Count > 0 )
            {
                // "ALL" is added before any real value so it can act as the default entry that
                // index 0 selects below.
                _types.Add("ALL");
                _lineNumbers.Add("ALL");
                var allEntities = new List<EntityData>();
                HelperClasses.GeneralUtils.SetAcadEntities(allids , ref allEntities);
                _AllEntities = allEntities
                            .OrderBy(e => e.Name)
                            .ToList();

                foreach ( var singleEntity in _AllEntities )
                {
                    _types.Add(singleEntity.Category);

                    // Blank or whitespace-only line numbers are left out of the combo box, yet
                    // such entities are still listed when "ALL" is selected.
                    if ( singleEntity.LineNumber.Trim().Length > 0 )
                    {
                        _lineNumbers.Add(singleEntity.LineNumber);
                    }
                }
                // The same HashSet instances are bound again each time, and assigning an identical
                // reference would not make WPF rebuild the items, so the source is cleared to null
                // first.
                TypeComboBox.ItemsSource = null;
                LineNumberComboBox.ItemsSource = null;
                TypeComboBox.ItemsSource = _types;
                // Setting each SelectedIndex fires that box's SelectionChanged handler. The type
                // box is set first, when the line box may have no selection, so its handler lists
                // nothing; the later line-number selection then builds the list with both boxes
                // set.
                TypeComboBox.SelectedIndex = 0;
                LineNumberComboBox.ItemsSource = _lineNumbers;
                LineNumberComboBox.SelectedIndex = 0;
            }
        }
        #endregion

        #region " Buttons "
        private void Refresh_Click(object sender , RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void Isolate_Click(object sender , RoutedEventArgs e)
        {
            try
            {
                // Drawing changes from this page run outside an AutoCAD command, so the active
                // document is locked for the duration of the edit.
                using ( var docs = Application.DocumentManager.MdiActiveDocument.LockDocument() )
                {
                    // The order matters: the global ShowAll call comes first and the listed ids
                    // are set afterwards, so the listed set is applied last.
                    HelperClasses.GeneralUtils.ShowAll(false);
                    HelperClasses.GeneralUtils.ShowElements(_listIds , true);
                    HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {
            }
        }

        private void Hide_Click(object sender , RoutedEventArgs e)
        {
            try
            {
                using ( var docs = Application.DocumentManager.MdiActiveDocument.LockDocument() )
                {
                    HelperClasses.GeneralUtils.ShowElements(_listIds , false);
                    HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {
            }
        }

        private void Show_Click(object sender , RoutedEventArgs e)
        {
            try
            {
                using ( var docs = Application.DocumentManager.MdiActiveDocument.LockDocument() )
                {
                    HelperClasses.GeneralUtils.ShowElements(_listIds , true);
                    HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {
            }
        }

        private void ShowAll_Click(object sender , RoutedEventArgs e)
        {
            try
            {
                using ( var docs = Application.DocumentManager.MdiActiveDocument.LockDocument() )
                {
                    HelperClasses.GeneralUtils.ShowAll(true);
                    HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Requires a selection in both combo boxes, then rebuilds the list for the selected type
        /// without the text filter.
        /// </summary>
        private void LineNumberComboBox_SelectionChanged(object sender , SelectionChangedEventArgs e)
        {
            try
            {
                var idx = LineNumberComboBox.SelectedIndex;

                if ( idx < 0 )
                    return;

                var CatIdx = TypeComboBox.SelectedIndex;

                if ( CatIdx < 0 )
                    return;

                var CatName = TypeComboBox.Items[CatIdx].ToString();

                ListFilteredEntities(CatName);
            }
            catch
            {
            }
        }

        private void IncludeMembers_Checked(object sender , RoutedEventArgs e)
        {

        }

        private void IncludeMembers_Unchecked(object sender , RoutedEventArgs e)
        {

        }

        private void ToggleSteelMembers_Click(object sender , RoutedEventArgs e)
        {

        }

        private void HideSteelMembers_Click(object sender , RoutedEventArgs e)
        {

        }

        #endregion

    }
}
