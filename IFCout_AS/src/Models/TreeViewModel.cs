/*
 * Models a tri-state checkbox tree of property names for a bound UI. SetTree builds a fixed
 * hierarchy of one top node, seven group nodes and their leaves, then calls Initialize so every
 * child holds a reference to its parent. Setting IsChecked on a node pushes true or false down to
 * all its descendants and asks the parent to recompute. That recomputation climbs upward for as
 * long as ancestor states keep changing, and a parent whose children disagree becomes null
 * (indeterminate). Each node whose value changes raises PropertyChanged for IsChecked so bound
 * controls refresh.
 */
using Autodesk.AdvanceSteel.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IFCout_AS.Models
{
    /// <summary>
    /// One node of the tree. _parent is set only by Initialize, so nodes built or added outside
    /// SetTree do not report changes upward until Initialize has run on their root.
    /// </summary>
    [System.Serializable]
    public class TreeViewModel : INotifyPropertyChanged
    {
        private TreeViewModel _parent;
        /// <summary>
        /// Static, so shared by every tree: each SetTree call overwrites it, and GetChecked returns
        /// the most recent value for all nodes.
        /// </summary>
        private static bool _bDefaultCheck = false;

        #region public properties

        public string MapName { get; set; } = "";
       
        /// <summary>
        /// Backing value for IsChecked, exposed as a public property. Writing it directly skips
        /// propagation and change notification, which the constructor relies on while the tree is
        /// being built.
        /// </summary>
        public bool? _isChecked { get; set; } = false;
        #endregion

        /// <summary>
        /// Leaves Children null. Children must be assigned before IsChecked is set to true or
        /// false, and before any child of this node changes, because both paths read Children.
        /// </summary>
        public TreeViewModel()
        {

        }
        /// <summary>
        /// Sets _isChecked directly, so creating a node raises no PropertyChanged and touches no
        /// parent or children.
        /// </summary>
        public TreeViewModel(string name, bool bval,string parentName)
        {
            Name = name;
            Children = new List<TreeViewModel>();
            _isChecked = bval;
            ParentName = parentName;
        }

        #region Properties

        public string Name { get; set; }
        /// <summary>
        /// Holds a name string only and plays no part in propagation. The group nodes are created
        /// with an empty ParentName even though they sit under the top node.
        /// </summary>
        public string ParentName { get; set; }
        public List<TreeViewModel> Children { get; set; }


        [XmlIgnore]
        public bool IsInitiallySelected { get; private set; }

        #endregion

        #region IsChecked

        /// <summary>
        /// Gets/sets the state of the associated UI toggle (ex. CheckBox).
        /// The return value is calculated based on the check state of all
        /// child TreeViewModels.  Setting this property to true or false
        /// will set all children to the same check state, and setting it 
        /// to any value will cause the parent to verify its check state.
        /// </summary>
        public bool? IsChecked
        {
            // Returns the stored value; a parent's value is kept in step by VerifyCheckedState
            // when its children change, rather than computed on each read.
            get { return _isChecked; }
            // A setter call always updates both children and parent.
            set { this.SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Core of the propagation. The early return on an unchanged value stops the recursion,
        /// since a parent re-verifying after its children change would otherwise call back into
        /// them. True or false is pushed to each child with updateParent false, so the parent is
        /// checked once after all children change rather than once per child. Null is never pushed
        /// down, because indeterminate only describes a mixed set of children.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            var val = value;
            if (val == _isChecked)
                return;
            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
                Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            // Skipped for the top node, and for any node Initialize has not reached, because
            // _parent stays null there.
            if (updateParent && _parent != null)
                _parent.VerifyCheckedState();

            // Raised after children and ancestors have been updated, so a handler sees those nodes
            // already in their new state.
            this.NotifyPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Takes the first child's state and switches to null at the first child that differs. For
        /// example, children true, true, false give null, and children all false give false. With
        /// no children the state stays null.
        /// </summary>
        void VerifyCheckedState()
        {
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // Applied with updateChildren false so the children are not overwritten, and
            // updateParent true so the change can climb to the next ancestor. It stops at the
            // first ancestor whose value does not change.
            SetIsChecked(state, false, true);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Walks the whole subtree depth-first, giving each child a reference to its parent. It
        /// must run after all Children are added; SetTree calls it once on the top node at the end.
        /// </summary>
        void Initialize()
        {
            foreach (TreeViewModel child in Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// Both arguments are ignored and every node gets the current _bDefaultCheck, so a freshly
        /// built tree is uniformly checked or unchecked.
        /// </summary>
        static bool GetChecked(string val, string parent)
        {
            return  _bDefaultCheck;
        }


        /// <summary>
        /// Appends a new top node to treeView without clearing it, so two calls produce two trees.
        /// The collection is passed by ref but only added to. Nodes get their starting value with
        /// no propagation, so groups and top agree with their leaves only because every node
        /// receives the same value. Returns treeView.Count &gt; 0, which is true once Add has run.
        /// </summary>
        public  static bool SetTree(string topLevelName, ref ObservableCollection<TreeViewModel> treeView, bool bDefaultCheck)
        {
            _bDefaultCheck = bDefaultCheck;
            // Top node, named by the caller. The strings passed to GetChecked here and below do
            // not change its result.
            TreeViewModel top = new TreeViewModel(topLevelName, GetChecked("All Properties", ""), "");

            treeView.Add(top);
            TreeViewModel child = null;

            // Each group follows the same pattern: create the group node, add its leaves with the
            // group name as ParentName, then attach the group under top.
            child = new TreeViewModel("User Attributes", GetChecked("All Properties", "User Attributes"), "");
            child.Children.Add(new TreeViewModel("User Attribute 01", GetChecked("User Attribute 01", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 02", GetChecked("User Attribute 02", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 03", GetChecked("User Attribute 03", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 04", GetChecked("User Attribute 04", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 05", GetChecked("User Attribute 05", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 06", GetChecked("User Attribute 06", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 07", GetChecked("User Attribute 07", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 08", GetChecked("User Attribute 08", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 09", GetChecked("User Attribute 09", "User Attributes"), "User Attributes"));
            child.Children.Add(new TreeViewModel("User Attribute 10", GetChecked("User Attribute 10", "User Attributes"), "User Attributes"));
            top.Children.Add(child);

            child = new TreeViewModel("Common", GetChecked("All Properties", "Common"), "");
            child.Children.Add(new TreeViewModel("Name", GetChecked("Name", "Common"), "Common"));
            child.Children.Add(new TreeViewModel("Handle", GetChecked("Handle", "Common"), "Common"));
            child.Children.Add(new TreeViewModel("Commodity number", GetChecked("Commodity number", "Common"), "Common"));
            top.Children.Add(child);

            child = new TreeViewModel("Beams",GetChecked("All Properties", "Beams"), "");
            child.Children.Add(new TreeViewModel("BOM: Name", GetChecked("BOM: Name", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("BOM: Single part number", GetChecked("BOM: Single part number", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("BOM: Assembly number", GetChecked("BOM: Assembly number", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Section Class", GetChecked("Section Class", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Section", GetChecked("Section", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Material", GetChecked("Material", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Coating", GetChecked("Coating", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("System length", GetChecked("System length", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Real length", GetChecked("Real length", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Shrink (draw)", GetChecked("Shrink (draw)", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Weight", GetChecked("Weight", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Exact weight", GetChecked("Exact weight", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Painting area", GetChecked("Painting area", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line from X", GetChecked("Insertion line from X", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line from Y", GetChecked("Insertion line from Y", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line from Z", GetChecked("Insertion line from Z", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line to X", GetChecked("Insertion line to X", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line to Y", GetChecked("Insertion line to Y", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Insertion line to Z", GetChecked("Insertion line to Z", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("Model Role", GetChecked("Model Role", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("ID", GetChecked("ID", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("HOLES: Bolt Holes", GetChecked("HOLES: Bolt Holes", "Beams"), "Beams"));
            child.Children.Add(new TreeViewModel("HOLES: All holes", GetChecked("HOLES: All holes", "Beams"), "Beams"));
            top.Children.Add(child);

            child = new TreeViewModel("Plates", GetChecked("All Properties", "Plates"), "");
            child.Children.Add(new TreeViewModel("BOM: Name", GetChecked("BOM: Name", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("BOM: Single part number", GetChecked("BOM: Single part number", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("BOM: Assembly number", GetChecked("BOM: Assembly number", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Length", GetChecked("Length", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Width", GetChecked("Width", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Thickness", GetChecked("Thickness", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Material", GetChecked("Material", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Coating", GetChecked("Coating", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Weight", GetChecked("Weight", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Exact weight", GetChecked("Exact weight", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Painting area", GetChecked("Painting area", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Perimeter", GetChecked("Perimeter", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("Model Role", GetChecked("Model Role", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("ID", GetChecked("ID", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("HOLES: Bolt Holes", GetChecked("HOLES: Bolt Holes", "Plates"), "Plates"));
            child.Children.Add(new TreeViewModel("HOLES: All holes", GetChecked("HOLES: All holes", "Plates"), "Plates"));
            top.Children.Add(child);

            
            child = new TreeViewModel("Anchors", GetChecked("All Properties", "Anchors"), "");
            child.Children.Add(new TreeViewModel("Anchor type", GetChecked("Anchor type", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Anchor assembly", GetChecked("Anchor assembly", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Anchor length", GetChecked("Anchor length", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Anchor unfolded length", GetChecked("Anchor unfolded length", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Anchor diameter", GetChecked("Anchor diameter", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Drilled hole tolerance", GetChecked("Drilled hole tolerance", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Material", GetChecked("Material", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Coating", GetChecked("Coating", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Grip length", GetChecked("Grip length", "Anchors"), "Anchors"));
            child.Children.Add(new TreeViewModel("Model Role", GetChecked("Model Role", "Anchors"), "Anchors"));
            top.Children.Add(child);

            child = new TreeViewModel("Bolts", GetChecked("All Properties", "Bolts"), "");
            child.Children.Add(new TreeViewModel("Bolt type", GetChecked("Bolt type", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Bolt assembly", GetChecked("Bolt assembly", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Assembly location", GetChecked("Assembly location", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Bolt length", GetChecked("Bolt length", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Bolt diameter", GetChecked("Bolt diameter", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Drilled hole tolerance", GetChecked("Drilled hole tolerance", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Material", GetChecked("Material", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Coating", GetChecked("Coating", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Grip length", GetChecked("Grip length", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Grip length offset", GetChecked("Grip length offset", "Bolts"), "Bolts"));
            child.Children.Add(new TreeViewModel("Model Role", GetChecked("Model Role", "Bolts"), "Bolts"));
            top.Children.Add(child);

            child = new TreeViewModel("Welds", GetChecked("All Properties", "Welds"), "");
            // This leaf passes an empty parent name to GetChecked; its value is unaffected because
            // the argument is ignored.
            child.Children.Add(new TreeViewModel("Point", GetChecked("Point", ""), "Welds"));
            child.Children.Add(new TreeViewModel("Weld Type", GetChecked("Weld Type", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Length", GetChecked("Length", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Weld Thickness", GetChecked("Weld Thickness", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Surfcae Shape", GetChecked("Surfcae Shape", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Weld Preparation", GetChecked("Weld Preparation", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Additional data", GetChecked("Additional data", "Welds"), "Welds"));
            child.Children.Add(new TreeViewModel("Model Role", GetChecked("Model Role", "Welds"), "Welds"));
            top.Children.Add(child);
           
            // Parent links are set only here, after every node exists. Before this call, toggling
            // a leaf would not update its group.
            top.Initialize();
            return treeView.Count > 0;
        }

        /// <summary>
        /// Returns a new empty list on every call; it does not read any tree.
        /// </summary>
        public static List<string> GetTree()
        {
            List<string> vals = new List<string>();
            return vals;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name when at least one handler is
        /// subscribed; with none, it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
