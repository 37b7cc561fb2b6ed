using IFCout_AS.HelperClasses;
using System.Collections.ObjectModel;

namespace IFCout_AS.Models
{
    /// <summary>
    /// A check box of the Settings property tree: a class (no parent) or one of its properties.
    /// Checking or unchecking a node does the same to all its children.
    /// </summary>
    public class TreeItemEx : ViewModelBase
    {
        private bool _isSelected;

        public TreeItemEx(string name, TreeItemEx parent)
        {
            Name = name;
            _parent = parent;
        }

        public string Name { get; set; }
        public TreeItemEx _parent { get; }
        public ObservableCollection<TreeItemEx> Children { get; } = new ObservableCollection<TreeItemEx>();

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    foreach (TreeItemEx child in Children)
                    {
                        child.IsSelected = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The saved state of one property check box, written to IFCout_ADVS_Props.xml and read back
    /// into EllaVioGV.SavedCategories.
    /// </summary>
    public class TreeItemExport
    {
        public string Name { get; set; } = "";
        public string ParentName { get; set; } = "";
        public bool _isSelected { get; set; }
    }
}
