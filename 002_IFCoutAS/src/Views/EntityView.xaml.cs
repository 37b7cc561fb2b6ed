/*
 * A WPF page that lists entities collected from the active AutoCAD drawing and lets the user
 * filter them and change their visibility. ListAllEntities fills _EntityProps, the marks and the
 * class names through GeneralUtils.SetAllEntitiesFull, then builds the type and mark combo boxes
 * with "ALL" first. Each filter rebuilds _entDataList, the rows bound to EntityList, together with
 * _SelectedEntities in the same order, so a row index picks its entity for the property panel. The
 * hide, show and isolate buttons act on the ids of every row currently listed, under a document
 * lock, followed by a database refresh.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for EntityView.xaml
    /// </summary>
    public partial class EntityView : Page
    {
        public bool OK;
        /// <summary>
        /// Filled by reference in SetAllEntitiesFull.
        /// </summary>
        ObjectIdCollection allids = new ObjectIdCollection();
 
        HashSet<string> _types = new HashSet<string>();
        HashSet<string> _marks = new HashSet<string>();
        HashSet<string> _classNames = new HashSet<string>();

        /// <summary>
        /// Master list read by every filter; only ListAllEntities refills it.
        /// </summary>
        List<IFCout_AS.Models.Plant3DPartData> _EntityProps = new List<IFCout_AS.Models.Plant3DPartData>();
        /// <summary>
        /// Rows shown in EntityList, kept index-aligned with _SelectedEntities.
        /// </summary>
        List<IFCout_AS.Models.ASEntData> _entDataList = new List<IFCout_AS.Models.ASEntData>();
        /// <summary>
        /// Ids matching the current type filter; its count is shown in NumEntities.
        /// </summary>
        ObjectIdCollection _listIds = new ObjectIdCollection();

        /// <summary>
        /// Rebuilt from the listed rows by SetSelelectedIds before each visibility action.
        /// </summary>
        ObjectIdCollection _listIds_Selected= new ObjectIdCollection();

        /// <summary>
        /// Property rows for the entity picked in EntityList, bound to ElementListView.
        /// </summary>
        List<IFCout_AS.Models.ASEntProperty> _properties = new List<IFCout_AS.Models.ASEntProperty>();

        List <IFCout_AS.Models.Plant3DPartData> _SelectedEntities = new List<IFCout_AS.Models.Plant3DPartData>();
    

        public EntityView()
        {
            InitializeComponent();
            
            this.RefreshImage.Source = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.Refresh.png");
            this.HideImage.Source = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.hide.png");
            this.IsolateImage.Source = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.isolate.png");
            this.ShowImage.Source = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.show.png");
            this.ShowAllImage.Source = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.showall.png");
            
         }

        /// <summary>
        /// Loading the page performs a full rescan of the drawing.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          
            RefreshAll();

        }

        /// <summary>
        /// Shared by page load and the Refresh button; a failed scan leaves the controls as they
        /// were.
        /// </summary>
        private void RefreshAll()
        {
            try
            {
             
                ListAllEntities();

            }
            catch (Exception ex)
            {
                
            }
        }
      
     
        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = TypeComboBox.SelectedIndex;
                if (index < 0)
                {
                    return;
                }

                // The item text is the category name, or "ALL".
                string type = TypeComboBox.Items[index].ToString();

                ListFilteredEntities( type);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Reapplies the type filter through ListFilteredEntitiesAuto with no category text.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                ListFilteredEntitiesAuto( "");
            }
            catch
            {

            }


        }

        /// <summary>
        /// Returns the PropValues entry at the position of the first PropNames entry equal to key
        /// ignoring case, or "" when there is no match or no value at that position. With PropNames
        /// ["Size","Mark"], the key "mark" gives PropValues[1].
        /// </summary>
        string GetName(IFCout_AS.Models.Plant3DPartData plnt, string key)
        {
            string val = "";
            int index = 0;
            foreach (string pn in plnt.PropNames)
            {
              if( pn.ToUpper().Equals(key.ToUpper()) && plnt.PropValues.Count > index)
                {

                    return plnt.PropValues[index];

                }

                index++;

            }
            return val;
        }

        /// <summary>
        /// sCat is not used; filtering is driven only by the TypeComboBox selection. The lists are
        /// cleared before the index check, so with no selection they stay empty without being
        /// rebound.
        /// </summary>
        private void ListFilteredEntities(  string sCat)
        {
            if (_EntityProps == null)
            {
                return;
            }
            _entDataList.Clear();
            _SelectedEntities.Clear();
            _listIds.Clear();
            _listIds_Selected.Clear();
            int index = TypeComboBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            string selectedType = TypeComboBox.Items[index].ToString();
            foreach (var plnt in _EntityProps)
            {
                // "ALL" keeps every entity; otherwise the category with every "AST" substring
                // removed must equal the selected type exactly, case-sensitively. For example,
                // "ASTBeam" becomes "Beam".
                if (selectedType.Equals("ALL"))
                {
                    _listIds.Add(plnt.ObjectId);
                    _SelectedEntities.Add(plnt);
                    _entDataList.Add(new IFCout_AS.Models.ASEntData { Name = (plnt.Category.Replace("AST", "")), EID = plnt.ObjectId ,Mark=plnt.Mark});
                }
                else if (selectedType.Equals(plnt.Category.Replace("AST", "")))
                {
                    _SelectedEntities.Add(plnt);
                    _listIds.Add(plnt.ObjectId);

                    _entDataList.Add(new IFCout_AS.Models.ASEntData { Name = (plnt.Category.Replace("AST", "")), EID = plnt.ObjectId, Mark = plnt.Mark });
                }

            }


            NumEntities.Text = _listIds.Count.ToString();
     
                // Clearing ItemsSource first makes the control rebuild its items from the same,
                // refilled list instance.
                EntityList.ItemsSource = null;
                EntityList.ItemsSource = _entDataList;
           

          
        }
        /// <summary>
        /// Keeps entities whose stripped category contains sCat ignoring case and also passes the
        /// type filter. With the empty string passed from FilterBox_SelectionChanged every category
        /// matches, so only the type filter narrows the list.
        /// </summary>
        private void ListFilteredEntitiesAuto(string sCat)
        {
           
            _listIds.Clear();
            _entDataList.Clear();
            if (_EntityProps == null)
            {
                return;
            }
            _SelectedEntities.Clear();
            int index = TypeComboBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            string selectedType = TypeComboBox.Items[index].ToString();
            foreach (var plnt in _EntityProps)
            {

                if (plnt.Category.Replace("AST", "").ToUpper().Contains(sCat.ToUpper()))
                {
                    if (selectedType.Equals("ALL"))
                    {
                        _SelectedEntities.Add(plnt);
                        _listIds.Add(plnt.ObjectId);
                        _entDataList.Add(new IFCout_AS.Models.ASEntData
                        {
                            Name = (plnt.Category.Replace("AST", "")),
                            EID = plnt.ObjectId
                        }) ;
                    }
                    else if (plnt.Category.Replace("AST", "").Equals(selectedType))
                    {
                        _SelectedEntities.Add(plnt);
                        _listIds.Add(plnt.ObjectId);

                        _entDataList.Add(new IFCout_AS.Models.ASEntData
                        {
                            Name = (plnt.Category.Replace("AST", "")),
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

     

        /// <summary>
        /// Calls ShowAll(false) and then ShowElements(..., true) on the listed ids, so only the
        /// entities in the current list are shown.
        /// </summary>
        private void Isolate_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                SetSelelectedIds();
                // The drawing is changed from a UI event rather than a command, so the active
                // document is locked for the duration of the edits.
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    IFCout_AS.HelperClasses.GeneralUtils.ShowAll(false);
                    IFCout_AS.HelperClasses.GeneralUtils.ShowElements(_listIds_Selected, true);
                    IFCout_AS.HelperClasses.GeneralUtils.RefreshDB();


                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Hides every listed entity, not just the row picked in EntityList.
        /// </summary>
        private void Hide_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                SetSelelectedIds();

                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    IFCout_AS.HelperClasses.GeneralUtils.ShowElements( _listIds_Selected, false);
                    IFCout_AS.HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shows every listed entity without changing the visibility of others.
        /// </summary>
        private void Show_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelelectedIds();

                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    IFCout_AS.HelperClasses.GeneralUtils.ShowElements( _listIds_Selected, true);
                    IFCout_AS.HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Takes the ids of all rows currently listed, regardless of EntityList's selection. With a
        /// type filter that lists 12 rows, all 12 are affected.
        /// </summary>
        private void SetSelelectedIds()
        {

            _listIds_Selected.Clear();
            foreach (IFCout_AS.Models.ASEntData nd in _entDataList)
            {
                
                _listIds_Selected.Add(nd.EID);
            }
        
        }
        /// <summary>
        /// Calls ShowAll(true) without depending on the current list.
        /// </summary>
        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    IFCout_AS.HelperClasses.GeneralUtils.ShowAll(true);
                    IFCout_AS.HelperClasses.GeneralUtils.RefreshDB();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds the property panel for the picked row by pairing each propDisplayKeys entry with
        /// the PropValues entry at the same position.
        /// </summary>
        private void EntityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                _properties.Clear();

                ElementListView.ItemsSource = null;

                int index = EntityList.SelectedIndex;
                if (index < 0)
                {
                    return;
                }
                // Guards against a row index beyond _SelectedEntities, since both lists are
                // rebuilt separately.
                if (_SelectedEntities.Count <= index)
                {
                    return;
                }

                // The row index maps directly to this list because both lists are filled in the
                // same loop order.
                IFCout_AS.Models.Plant3DPartData cr = _SelectedEntities[index];
           
                int lIndex = 0;
                foreach (string nm in cr.propDisplayKeys)
                {
                    IFCout_AS.Models.ASEntProperty np = new IFCout_AS.Models.ASEntProperty { Property = nm, Value = cr.PropValues[lIndex] };
                    lIndex++;
                    _properties.Add(np);
                }
                // Sorting happens after pairing, so each key keeps its own value.
                _properties = _properties.OrderBy(x => x.Property).ToList();

                ElementListView.ItemsSource = _properties;


            }
            catch (Exception ex1)
            {

            }


        }

        private void ElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Filters the whole master list by mark alone, ignoring the type selection. The match is
        /// exact and case-sensitive, or "ALL" keeps everything.
        /// </summary>
        private void MarkComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MarkComboBox.SelectedIndex < 0) return;
            if (MarkComboBox.SelectedValue == null) return;
            try
            {
                // New list instances replace the old ones, so the rebinding below points
                // EntityList at fresh objects.
                _entDataList = new List<IFCout_AS.Models.ASEntData>();
                _SelectedEntities = new List<IFCout_AS.Models.Plant3DPartData>();
                string filter = MarkComboBox.SelectedValue.ToString();
                foreach (var plnt in _EntityProps)
                {
                    if (filter.Equals("ALL"))
                    {
                        _entDataList.Add(new IFCout_AS.Models.ASEntData { Name = (plnt.Category.Replace("AST", "")), EID = plnt.ObjectId , Mark=plnt.Mark });
                        _SelectedEntities.Add(plnt);

                    }
                    else if (plnt.Mark.Equals(filter))
                    {
                        _entDataList.Add(new IFCout_AS.Models.ASEntData { Name = (plnt.Category.Replace("AST", "")), EID = plnt.ObjectId, Mark=plnt.Mark });
                        _SelectedEntities.Add(plnt);
                    }
                }



                EntityList.ItemsSource = null;
                EntityList.ItemsSource = _entDataList;
            }
            catch (Exception ex1)
            {

            }

        }
        /// <summary>
        /// Rescans the drawing. The processed and problem-layer lists are passed by reference but
        /// dropped afterwards, so only allids, _EntityProps, _marks and _classNames are kept.
        /// </summary>
        void ListAllEntities()
        {
            _types.Clear();
            allids.Clear();
            _marks.Clear();
            _EntityProps.Clear();
            _classNames.Clear();
            List<int> processed = new List<int>();
            List<int> problemLayers = new List<int>();
            List<int> sproblemLayers = new List<int>();
               
            IFCout_AS.HelperClasses.GeneralUtils.SetAllEntitiesFull(ref allids, ref _EntityProps, ref processed, ref problemLayers, ref sproblemLayers, ref _marks,ref _classNames);

            TypeComboBox.ItemsSource = null;
            ElementListView.ItemsSource = null;
            // With no entities, the type list and property panel stay unbound, while the mark list
            // and entity rows keep their previous contents.
            if (_EntityProps.Count > 0)
            {

                _types.Add("ALL");
                // Added to both sets; copying _classNames into _types below skips it as a
                // duplicate.
                _classNames.Add("ALL");
                // The marks are copied out, sorted and re-added after "ALL", so "ALL" is inserted
                // first and the marks follow in sorted order.
                List<string> lnos = new List<string>();
                foreach (string mk in _marks)
                {
                    lnos.Add(mk);
                }
                // The default string comparer is culture-aware, so "A10" sorts before "A2".
                lnos.Sort();
                _marks.Clear();
                _marks.Add("ALL");
                foreach (string mk in lnos)
                {
                    _marks.Add(mk);
                }

                TypeComboBox.ItemsSource= null;
                foreach (string s in _classNames)
                {

                    // Empty class names are left out of the type list.
                    if (s.Length > 0)
                        _types.Add(s);
                }

                MarkComboBox.ItemsSource = null;
                MarkComboBox.ItemsSource = _marks;
                TypeComboBox.ItemsSource = _types;
                // Both combo boxes start at -1 after rebinding, so index 0 raises
                // SelectionChanged. The type handler and then the mark handler each fill the list
                // with every entity under "ALL".
                TypeComboBox.SelectedIndex = 0;
                MarkComboBox.SelectedIndex = 0;

            }

         
        }
    }
}
