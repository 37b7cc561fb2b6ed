/*
 * Builds a searchable list of drawing entities and lets the user hide, show or isolate the listed
 * ones in the active AutoCAD document. RefreshAll runs ListAllEntities, which gathers object ids
 * through GeneralUtils.SetAllEntities and turns them into EntityData. On Plant builds it uses
 * Plant3DUtils, otherwise GeneralUtils, then sorts the entities by name and fills the type and
 * line-number combos. Combo changes and the filter box run one of two filter methods that rebuild
 * EntityList and _listIds together. The visibility buttons act on _listIds, or on all or steel
 * elements, inside a document lock and then call GeneralUtils.RefreshDB.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using EllaVio.HelperClasses;
using EllaVio.Models;
using System.Collections.Specialized;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for LevelGridView.xaml
    /// </summary>
    public partial class LevelGridView : Page
    {

        public bool OK= false;

        /// <summary>
        /// Sorted by Name; stays null until a refresh finds at least one id, and both filter
        /// methods return at once while it is null.
        /// </summary>
        private List<EntityData> _AllEntities=null;
        private bool _bIncludeMembers = false;

        #region       Variables
        // Level & Grid List
        StringCollection LevelNames = new StringCollection();
        ObjectIdCollection LevelIds = new ObjectIdCollection();
        StringCollection GridNames = new StringCollection();
        ObjectIdCollection GridIds = new ObjectIdCollection();

        /// <summary>
        /// Ids gathered by the latest scan, before they are turned into EntityData.
        /// </summary>
        ObjectIdCollection allids = new ObjectIdCollection();
        /// <summary>
        /// Sets keep each category and line number once; they are bound directly as the combos'
        /// ItemsSource.
        /// </summary>
        HashSet<string> _types = new HashSet<string>();
        HashSet<string> _lineNumbers = new HashSet<string>();
        /// <summary>
        /// Ids of the entities now in EntityList, in the same order; Isolate, Hide and Show act on
        /// exactly these.
        /// </summary>
        ObjectIdCollection _listIds = new ObjectIdCollection();

        #endregion

        public LevelGridView()
        {
            InitializeComponent();

            // Every label goes through EllaVioGV.Translate, so the page follows the translation
            // table.
            Refresh.Content = EllaVioGV.Translate("Refresh");
            h1.Header = EllaVioGV.Translate("Type");
            h2.Header = EllaVioGV.Translate("Line Number");
            h3.Header = EllaVioGV.Translate("Filter");
            Isolate.Content= EllaVioGV.Translate("Isolate");
            Hide1.Content = EllaVioGV.Translate("Hide");
            Show1.Content = EllaVioGV.Translate("Show");
            ShowAll.Content = EllaVioGV.Translate("Show All");
            IncludeMembers.Content = EllaVioGV.Translate("Include Steel Members");
            ToggleSteelMembers.Content = EllaVioGV.Translate("Show Steel Members");
            HideSteelMembers.Content = EllaVioGV.Translate("Hide Steel Members");


            // Line numbers and steel members only apply to Plant builds. Elsewhere the line-number
            // combo is hidden but still filled and set to index 0, which the filter methods need
            // to pass their index checks.
            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
            {
                h2.Visibility = Visibility.Collapsed;
                LineNumberComboBox.Visibility = Visibility.Collapsed;
                IncludeMembers.Visibility = Visibility.Collapsed;
                ToggleSteelMembers.Visibility = Visibility.Collapsed;
                HideSteelMembers.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void RefreshAll()
        {
            try
            {

                ListAllEntities();
            }
            catch
            {

            }

        }

        /// <summary>
        /// The type name is passed as sCat; ListFilteredEntities reads both combos itself.
        /// </summary>
        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 while the combo has no selection, for example while
                // ListAllEntities resets its ItemsSource to null.
                int i = TypeComboBox.SelectedIndex;
                if (i < 0) return;
                string s1 = TypeComboBox.Items[i].ToString();
                ListFilteredEntities(s1);
            }
            catch
            {

            }
        }

        private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {

                // Upper-casing here and on each name makes the name match case-insensitive.
                string sCat = FilterBox.Text.ToUpper();

                ListFilteredEntitiesAuto(sCat);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Keeps an entity when its category equals the chosen type or the type is "ALL", and its
        /// line number equals the chosen one or that is "ALL". The FilterBox text is not applied,
        /// so a combo change lists every match whatever is typed there.
        /// </summary>
        private void ListFilteredEntities(string sCat)
        {
            if (_AllEntities == null) return;

            // List and ids are cleared before the index checks, so an unset combo leaves the list
            // empty.
            EntityList.Items.Clear();
            _listIds.Clear();

            int i = TypeComboBox.SelectedIndex;
            if (i < 0) return;
            string sType = TypeComboBox.Items[i].ToString();

            int j = LineNumberComboBox.SelectedIndex;
            if (j < 0) return;
            string sLineNum = LineNumberComboBox.Items[j].ToString();


            // Matching uses exact, case-sensitive equality; with type "ALL" and line number
            // "L-100", only entities whose LineNumber is exactly "L-100" are kept.
            foreach (var myItem in _AllEntities)
            {
                // The type combo decides the category, with any line number.
                if (sLineNum.Equals("ALL")) // all line numbers
                {
                    if (sType.Equals("ALL")) // all category
                    {
                        // Name and id are added together so that EntityList item k always belongs
                        // to _listIds[k].
                        _listIds.Add(myItem.EID);
                        EntityList.Items.Add(myItem.Name);
                    }
                    else if (sType.Equals(myItem.Category)) // chooosen category
                    {
                        EntityList.Items.Add(myItem.Name);
                        _listIds.Add(myItem.EID);
                    }
                }
                else // chosen line numbers
                {
                    if (sType.Equals("ALL") && myItem.LineNumber.Equals(sLineNum))
                    {
                        _listIds.Add(myItem.EID);
                        EntityList.Items.Add(myItem.Name);
                    }
                    else if ((sType.Equals(myItem.Category)) && (myItem.LineNumber.Equals(sLineNum)))
                    {
                        EntityList.Items.Add(myItem.Name);
                        _listIds.Add(myItem.EID);
                    }
                }


            }

            NumEntities.Text = _listIds.Count.ToString();
        }

        /// <summary>
        /// Same combo rules as ListFilteredEntities, plus a name filter: an empty sCat keeps every
        /// name. Otherwise "PUMP" keeps "Pump-01", because "PUMP-01" contains it.
        /// </summary>
        private void ListFilteredEntitiesAuto(string sCat)
        {
            _listIds.Clear();
            if (_AllEntities == null) return;

            EntityList.Items.Clear();
            _listIds.Clear();

            int i = TypeComboBox.SelectedIndex;
            if (i < 0) return;
            string sType = TypeComboBox.Items[i].ToString();

            int j = LineNumberComboBox.SelectedIndex;
            if (j < 0) return;
            string sLineNum = LineNumberComboBox.Items[j].ToString();

            foreach (var myItem in _AllEntities)
            {
                if (sLineNum.Equals("ALL")) // all line numbers
                {
                    if (sCat.Equals("")) // all chosen names
                    {
                        if (sType.Equals("ALL"))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);
                        }
                        else if (myItem.Category.Equals(sType))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }

                    }
                    else if (myItem.Name.ToUpper().Contains(sCat.ToUpper())) // chosen names
                    {
                        if (sType.Equals("ALL"))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);
                        }
                        else if (myItem.Category.Equals(sType))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }
                    }
                }
                else // chosen line numbers
                {
                    // With a chosen line number, an entity is skipped in both branches when its
                    // line number differs, whatever the filter text.
                    if (sCat.Equals("") && myItem.LineNumber.Equals(sLineNum)) //all names
                    {
                        if (sType.Equals("ALL"))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }
                        else if (myItem.Category.Equals(sType))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }

                    }
                    else if ((myItem.Name.ToUpper().Contains(sCat.ToUpper())) && (myItem.LineNumber.Equals(sLineNum))) // chosen names
                    {
                        if (sType.Equals("ALL"))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }
                        else if (myItem.Category.Equals(sType))
                        {
                            EntityList.Items.Add(myItem.Name);
                            _listIds.Add(myItem.EID);

                        }
                    }
                }

            }
            NumEntities.Text = _listIds.Count.ToString();
        }

        /// <summary>
        /// Rebuilds the entity list and both combos from a fresh scan of the drawing.
        /// </summary>
        private void ListAllEntities()
        {
            _types.Clear();
            allids.Clear();
            _lineNumbers.Clear();
            List<int> NumLevels = new List<int>();
            List<int> NumStLevels = new List<int>();
            List<int> NumGridLines = new List<int>();
            // Fills allids by reference; the three count lists are filled alongside it.
            GeneralUtils.SetAllEntities(ref allids, ref NumLevels, ref NumStLevels, ref NumGridLines);


            // Nothing below runs when the scan finds no ids.
            if (allids.Count > 0)
            {

                // "ALL" is added first so that it is the entry at index 0, which is selected
                // below.
                _types.Add("ALL");
                _lineNumbers.Add("ALL");
                List<EntityData> AllEntities = new List<EntityData>();

                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                {
                    var myUtils = new Plant3DUtils();
                    myUtils.SetAllEntities(allids, ref AllEntities);
                }
                else
                {

                    GeneralUtils.SetAcadEntities(allids, ref AllEntities);
                }

                // Sorting here fixes the order of EntityList and, through the filter methods, of
                // _listIds.
                _AllEntities = AllEntities.OrderBy(e => e.Name).ToList();

                foreach (var ent in _AllEntities)
                {
                    _types.Add(ent.Category);
                    // Blank or whitespace-only line numbers are not offered in the combo; such
                    // entities still appear when "ALL" is chosen.
                    if (ent.LineNumber.Trim().Length > 0)
                    {
                        _lineNumbers.Add(ent.LineNumber);

                    }
                }


                // Setting the sources to null first makes the combos reread the sets, because
                // assigning the same instance again would not count as a change.
                TypeComboBox.ItemsSource = null;
                LineNumberComboBox.ItemsSource = null;

                TypeComboBox.ItemsSource = _types;
                // This selection fires TypeComboBox_SelectionChanged while the line-number combo
                // is still unbound, so that pass returns with an empty list.
                TypeComboBox.SelectedIndex = 0;

                LineNumberComboBox.ItemsSource = _lineNumbers;
                // This selection fires LineNumberComboBox_SelectionChanged with both combos at
                // "ALL", which lists every entity.
                LineNumberComboBox.SelectedIndex = 0;

            }

        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        /// <summary>
        /// Everything is hidden first and then only the listed ids are shown; in the other order
        /// the listed ids would end up hidden too.
        /// </summary>
        private void Isolate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                // The document is locked because its database is changed here from a UI event
                // rather than from a command.
                using (doc.LockDocument())
                {

                    GeneralUtils.ShowAll(false);
                    GeneralUtils.ShowElements(_listIds, true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hides only the listed ids and leaves every other entity's visibility as it was.
        /// </summary>
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {

                    GeneralUtils.ShowElements(_listIds, false);
                    GeneralUtils.RefreshDB();

                }
            }
            catch
            {

            }
        }

        private void Show_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    GeneralUtils.ShowElements(_listIds, true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Makes everything visible, whatever the current list holds.
        /// </summary>
        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    GeneralUtils.ShowAll(true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Re-lists using both combos, so a line-number change keeps the chosen type.
        /// </summary>
        private void LineNumberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int i = LineNumberComboBox.SelectedIndex;
                if (i < 0) return;

                string sLineNum = LineNumberComboBox.Items[i].ToString();
                ListFilteredEntities(sLineNum);
            }
            catch
            {

            }
        }

        private void IncludeMembers_Checked(object sender, RoutedEventArgs e)
        {
            _bIncludeMembers = true;
        }

        private void IncludeMembers_Unchecked(object sender, RoutedEventArgs e)
        {
            _bIncludeMembers = false;
        }

        /// <summary>
        /// Acts on all steel elements through Plant3DUtils, independent of the current list and
        /// filters.
        /// </summary>
        private void ToggleSteelMembers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    var myUtils = new Plant3DUtils();
                    myUtils.ShowSteelElements(true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        private void HideSteelMembers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    var myUtils = new Plant3DUtils();
                    myUtils.ShowSteelElements(false);
                    GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }
    }
}
