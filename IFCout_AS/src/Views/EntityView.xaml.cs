/*
 * Shows, in a WPF page, the entities that GeneralUtils.SetAllEntitiesFull collects from the
 * drawing, and lets the user narrow them by type or by mark. It lists the chosen entity's
 * properties and hides, shows or isolates the listed entities in the active document.
 * ListAllEntities fills the master _EntityProps list and both combo boxes. Each filter rebuilds
 * the displayed rows from that master list alone, so the type and mark filters replace each other
 * rather than combine. _entDataList and _SelectedEntities are built in step, so row i of
 * EntityList is _SelectedEntities[i].
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for EntityView.xaml
    /// </summary>
    public partial class EntityView : Page
    {
        public bool OK = false;
        /// <summary>
        /// Filled by reference in SetAllEntitiesFull alongside _EntityProps.
        /// </summary>
        ObjectIdCollection allids = new ObjectIdCollection();
        HashSet<string> _types = new HashSet<string>();
        /// <summary>
        /// Mark values for MarkComboBox. ListAllEntities rebuilds it with "ALL" added first,
        /// followed by the marks in sorted order.
        /// </summary>
        HashSet<string> _marks = new HashSet<string>();
        HashSet<string> _classNames = new HashSet<string>();
        /// <summary>
        /// Filled by GeneralUtils.SetAllEntitiesFull on each refresh. This is separate from
        /// EllaVioGV._EntityProps.
        /// </summary>
        List<Plant3DPartData> _EntityProps = new List<Plant3DPartData>();
        /// <summary>
        /// Rows bound to EntityList. Every filter adds to this list and to _SelectedEntities
        /// together, so the two lists share indexes.
        /// </summary>
        List<ASEntData> _entDataList = new List<ASEntData>();

        /// <summary>
        /// Ids of the entities kept by the type filters; NumEntities shows its count. The mark
        /// filter does not update it.
        /// </summary>
        ObjectIdCollection _listIds = new ObjectIdCollection();
        /// <summary>
        /// Rebuilt by SetSelelectedIds from every row in _entDataList, so hide, show and isolate
        /// act on the whole listed set, not only the highlighted row.
        /// </summary>
        ObjectIdCollection _listIds_Selected = new ObjectIdCollection();

        /// <summary>
        /// Property rows for ElementListView, rebuilt on each EntityList selection.
        /// </summary>
        List<ASEntProperty> _properties = new List<ASEntProperty>();
        List<Plant3DPartData> _SelectedEntities = new List<Plant3DPartData>();

        public EntityView()
        {
            InitializeComponent();
            // Each name is a full manifest resource name. A missing resource yields null and
            // leaves that image blank.
            RefreshImage.Source = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.Refresh.png");
            HideImage.Source = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.hide.png");
            IsolateImage.Source = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.isolate.png");
            ShowImage.Source = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.show.png");
            ShowAllImage.Source = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.showall.png");
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }
        private void RefreshAll()
        {
            // Any exception from collecting entities is swallowed, so a failed refresh leaves the
            // lists as they were when it failed.
            try
            {
                ListAllEntities();
            }
            catch(System.Exception ex)
            {
            }
            finally
            {
            }
        }

        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = TypeComboBox.SelectedIndex;
                if (index < 0) return;
                string sCat = TypeComboBox.Items[index].ToString();
                ListFilteredEntities(sCat);
            }
            catch
            {
            }

        }

        private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every string contains the empty text, so this filters only by the type combo.
                ListFilteredEntitiesAuto("");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds key among plnt.PropNames, ignoring case, and returns the value at the same
        /// position in PropValues; the first match wins. Returns "" when the key is absent or
        /// PropValues is too short. Example: names ["Mark", "Weight"] with key "weight" return
        /// PropValues[1].
        /// </summary>
        private string GetName(Plant3DPartData plnt, string key)
        {
            string ret = "";
            int cnt = 0;
            foreach (string s in plnt.PropNames)
            {
                if (s.ToUpper().Equals(key.ToUpper()))
                {
                    if (plnt.PropValues.Count > cnt)
                    {
                        return plnt.PropValues[cnt];
                    }
                }
                cnt++;
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the rows from _EntityProps using the type combo alone. Each category is
        /// compared after every "AST" is removed from it, so "ASTBeam" matches the type "Beam", and
        /// "ALL" keeps every entity. All four working lists are cleared before the combo is
        /// checked, so when nothing is selected they end up empty and the list view is not rebound.
        /// </summary>
        private void ListFilteredEntities(string sCat)
        {
            if (_EntityProps == null) return;
            _entDataList.Clear();
            _SelectedEntities.Clear();
            _listIds.Clear();
            _listIds_Selected.Clear();
            int index = TypeComboBox.SelectedIndex;
            if (index < 0) return;
            string sType = TypeComboBox.Items[index].ToString();

            foreach (Plant3DPartData plnt in _EntityProps)
            {
                if (sType.Equals("ALL"))
                {
                    _listIds.Add(plnt.ObjectId);
                    _SelectedEntities.Add(plnt);
                    _entDataList.Add(new ASEntData()
                    {
                        Name = plnt.Category.Replace("AST", ""),
                        EID = plnt.ObjectId,
                        Mark = plnt.Mark
                    });
                }
                else if (sType.Equals(plnt.Category.Replace("AST", "")))
                {
                    _SelectedEntities.Add(plnt);
                    _listIds.Add(plnt.ObjectId);
                    _entDataList.Add(new ASEntData()
                    {
                        Name = plnt.Category.Replace("AST", ""),
                        EID = plnt.ObjectId,
                        Mark = plnt.Mark
                    });
                }
            }

            NumEntities.Text = _listIds.Count.ToString();
            // Setting the source to null first forces the list to rebuild. Assigning the same List
            // instance again would not refresh the view, because List<T> raises no change
            // notifications.
            EntityList.ItemsSource = null;
            EntityList.ItemsSource = _entDataList;
        }

        /// <summary>
        /// Works like ListFilteredEntities, but a category must also contain sCat, compared
        /// case-insensitively, and the rows carry no Mark. NumEntities is written inside the loop,
        /// so it only changes when at least one category passes the text test.
        /// </summary>
        private void ListFilteredEntitiesAuto(string sCat)
        {
            _listIds.Clear();
            if (_EntityProps == null) return;
            _SelectedEntities.Clear();
            _entDataList.Clear();
            int index = TypeComboBox.SelectedIndex;
            if (index < 0) return;
            string sType = TypeComboBox.Items[index].ToString();

            foreach (Plant3DPartData plnt in _EntityProps)
            {
                if (plnt.Category.Replace("AST", "").ToUpper().Contains(sCat.ToUpper()))
                {
                    if (sType.Equals("ALL"))
                    {
                        _SelectedEntities.Add(plnt);
                        _listIds.Add(plnt.ObjectId);
                        _entDataList.Add(new ASEntData()
                        {
                            Name = plnt.Category.Replace("AST", ""),
                            EID = plnt.ObjectId
                        });
                    }
                    else if (plnt.Category.Replace("AST", "").Equals(sType))
                    {
                        _SelectedEntities.Add(plnt);
                        _listIds.Add(plnt.ObjectId);
                        _entDataList.Add(new ASEntData()
                        {
                            Name = plnt.Category.Replace("AST", ""),
                            EID = plnt.ObjectId
                        });
                    }
                    NumEntities.Text = _listIds.Count.ToString();
                }
            }
            EntityList.ItemsSource = null;
            EntityList.ItemsSource = _entDataList;
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void Isolate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelelectedIds();
                // Changing the drawing from this page requires the active document to be locked.
                // The lock is released when the using block ends, after the database refresh.
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Everything is hidden first, so after the next call only the listed entities
                    // remain visible.
                    GeneralUtils.ShowAll(false);
                    GeneralUtils.ShowElements(_listIds_Selected, true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch { }
            finally { }
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelelectedIds();
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    GeneralUtils.ShowElements(_listIds_Selected, false);
                    GeneralUtils.RefreshDB();
                }
            }
            catch { }
            finally { }
        }

        private void Show_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelelectedIds();
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    GeneralUtils.ShowElements(_listIds_Selected, true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch { }
            finally { }
        }

        private void SetSelelectedIds()
        {
            _listIds_Selected.Clear();
            foreach (ASEntData ent in _entDataList)
            {
                _listIds_Selected.Add(ent.EID);
            }
        }

        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    GeneralUtils.ShowAll(true);
                    GeneralUtils.RefreshDB();
                }
            }
            catch { }
            finally { }
        }

        private void EntityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                _properties.Clear();
                ElementListView.ItemsSource = null;

                // Row i of EntityList corresponds to _SelectedEntities[i] because both lists are
                // filled in the same order; the count check guards against a mismatch.
                int i = EntityList.SelectedIndex;

                if (i < 0) { return; }
                if (_SelectedEntities.Count <= i) { return; }
                Plant3DPartData plnt = _SelectedEntities[i];

                int count = 0;
                // Keys and values are paired by position. If PropValues is shorter than
                // propDisplayKeys, the indexer throws, the catch ends the handler, and the
                // property table stays empty.
                foreach (string s in plnt.propDisplayKeys)
                {
                    ASEntProperty col = new ASEntProperty()
                    {
                        Property = s,
                        Value = plnt.PropValues[count]
                    };
                    count++;
                    _properties.Add(col);
                }

                // Sorting happens after pairing, so each value stays with its key.
                _properties = _properties.OrderBy(x => x.Property).ToList();
                ElementListView.ItemsSource = _properties;
            }
            catch (System.Exception ex)
            {

            }
        }

        private void ElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Filters by mark alone and replaces whatever rows the type filter built. Marks are
        /// compared exactly, including case, and "ALL" keeps every entity. The lists are replaced
        /// with new instances rather than cleared, and _listIds and NumEntities are left unchanged.
        /// </summary>
        private void MarkComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            if (MarkComboBox.SelectedIndex < 0)
            {
                return;
            }

            if (MarkComboBox.SelectedValue == null)
            {
                return;
            }

            try
            {
                _entDataList = new List<ASEntData>();
                _SelectedEntities = new List<Plant3DPartData>();
                string s = MarkComboBox.SelectedValue.ToString();

                foreach (Plant3DPartData plnt in _EntityProps)
                {
                    if (s.Equals("ALL"))
                    {
                        _entDataList.Add(new ASEntData()
                        {
                            Name = plnt.Category.Replace("AST", ""),
                            EID = plnt.ObjectId,
                            Mark = plnt.Mark
                        });
                        _SelectedEntities.Add(plnt);
                    }
                    else if (plnt.Mark.Equals(s))
                    {
                        _entDataList.Add(new ASEntData()
                        {
                            Name = plnt.Category.Replace("AST", ""),
                            EID = plnt.ObjectId,
                            Mark = plnt.Mark
                        });
                        _SelectedEntities.Add(plnt);
                    }
                }

                EntityList.ItemsSource = null;
                EntityList.ItemsSource = _entDataList;

            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Clears the working sets, then has SetAllEntitiesFull fill the ids, entity data, marks
        /// and class names by reference.
        /// </summary>
        private void ListAllEntities()
        {
            _types.Clear();
            allids.Clear();
            _marks.Clear();
            _EntityProps.Clear();
            _classNames.Clear();

            List<int> numRelationships = new List<int>();
            List<int> numSupports = new List<int>();
            List<int> numEntities = new List<int>();

            GeneralUtils.SetAllEntitiesFull(ref allids, ref _EntityProps, ref numRelationships, ref numSupports, ref numEntities,
                ref _marks, ref _classNames);

            TypeComboBox.ItemsSource = null;
            ElementListView.ItemsSource = null;

            // When nothing is found, the type combo and the property table stay empty and the mark
            // combo keeps its previous items.
            if (_EntityProps.Count > 0)
            {
                _types.Add("ALL");
                // "ALL" goes into _classNames as well; the loop below copies it into _types,
                // where the set keeps it only once.
                _classNames.Add("ALL");

                // Marks are sorted as strings, not as numbers. Example: "B2", "A10", "A2" become
                // "A10", "A2", "B2".
                List<string> ll = new List<string>();
                foreach (string s in _marks)
                {
                    ll.Add(s);
                }
                ll.Sort();

                _marks.Clear();
                _marks.Add("ALL");
                foreach (string s in ll)
                {
                    _marks.Add(s);
                }

                TypeComboBox.ItemsSource = null;
                foreach (string s in _classNames)
                                {
                    // Empty class names are skipped, so the type combo gets no blank entry.
                    if (s.Length > 0)
                    {
                        _types.Add(s);
                    }
                }

                MarkComboBox.ItemsSource = null;
                MarkComboBox.ItemsSource = _marks;


                TypeComboBox.ItemsSource = _types;
                // Each of these assignments raises that combo's SelectionChanged handler. The rows
                // are first built by the type filter, then rebuilt by the mark filter using its
                // first item.
                TypeComboBox.SelectedIndex = 0;
                MarkComboBox.SelectedIndex = 0;
            }
        }
    }
}
