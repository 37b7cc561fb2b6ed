/*
 * Models one node of a bindable tree: each node holds its own children in Nodes, plus name, path,
 * category and structural settings. Only ItemColor raises PropertyChanged; the rest are plain
 * auto-properties, so changing them does not refresh bound views. ItemColor is left out of XML,
 * while Nodes is serialized with each child node in turn.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace EllaVio.HelperClasses
{
    public class TVNode : ViewModelBase, System.IComparable
    {
        /// <summary>
        /// Starts with an empty child list, empty strings and black as the colour, so a fresh node
        /// has no null strings or null child list.
        /// </summary>
        public TVNode()
        {
            Nodes = new ObservableCollection<TVNode>();
            SpecType = 0;
            IsType = false;
            Category = BuiltInCategory.OST_Columns;
            FamilyName = "";
            Name = "";
            EID = 0;
            FullPath = "";
            StructuralCodeName = "";
            StructuralFamilyNameKey = "";
            StructuralMaterialType1 = StructuralMaterialType.Concrete;
            StructuralSectionShape1 = StructuralSectionShape.ConcreteCross;

            _ItemColor = System.Windows.Media.Colors.Black;
        }

        private System.Windows.Media.Color _ItemColor;
        [XmlIgnore]
        public Color ItemColor
        {
            get { return _ItemColor; }
            set
            {
                // Color is a value type compared by its channel values, so assigning an equal
                // colour raises no notification.
                if (_ItemColor != value)
                {
                    _ItemColor = value;
                    base.RaisePropertyChanged(() => ItemColor);
                }
            }
        }


        public string FamilyName { get; set; }
        public BuiltInCategory Category { get; set; }
        public string Name { get; set; }
        public int SpecType { get; set; }
        public int EID { get; set; }
        public string FullPath { get; set; }
        public bool IsType { get; set; }

        public string StructuralCodeName { get; set; }

        public string StructuralFamilyNameKey { get; set; }
        public StructuralMaterialType StructuralMaterialType1 { get; set; }
        public StructuralSectionShape StructuralSectionShape1 { get; set; }

        public ObservableCollection<TVNode> Nodes { get; set; }

        public int CompareTo(object obj)
        {
            TVNode tm = (TVNode)obj;
            if (tm.SpecType == SpecType && tm.FullPath.Equals(FullPath) && tm.Name.Equals(Name) && tm.IsType == IsType)
                return 1;
            else
                return 0;
        }
    }
}
