/*
 * Represents a list entry carrying identifiers, a file name and path, a group name, colour and
 * description, a category and structural code, material and section settings. Unlike TVNode it
 * raises no change notification, and sorting orders entries by FileName. ListItems_Type is left
 * out of XML and stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;

namespace EllaVio.HelperClasses
{

    public class TVItem : System.IComparable
    {
        /// <summary>
        /// Sets the strings to empty and category, material and section shape to fixed defaults;
        /// ID, ParentID, TypeName, RevmoGroup, RevmoGroupColor and the colour channels keep their
        /// type defaults.
        /// </summary>
        public TVItem()
        {
            SpecType = 1;
            EID = 0;
            IsRoot = false;
            RevmoGroupDescription = "";
            FileName = "";
            IsType = false;
            Category = BuiltInCategory.OST_Columns;
            EID = 0;
            FullPath = "";
            StructuralCodeName = "";

            StructuralFamilyNameKey = "";
            StructuralMaterialType1 = StructuralMaterialType.Concrete;
            StructuralSectionShape1 = StructuralSectionShape.ConcreteCross;

        }

        public int SpecType { get; set; }
        public int EID { get; set; }
        public bool IsRoot { get; set; }
        public bool IsSubFolder { get; set; }
        public Guid ParentID { get; set; }
        public Guid ID { get; set; }
        public string FullPath { get; set; }
        public string FileName { get; set; }
        public bool IsType { get; set; }
        public string TypeName { get; set; }
        public string RevmoGroup { get; set; }
        public SolidColorBrush RevmoGroupColor { get; set; }
        public string RevmoGroupDescription { get; set; }

        public int RColor { get; set; }

        public int GColor { get; set; }

        public int BColor { get; set; }

        public BuiltInCategory Category { get; set; }
        public string StructuralCodeName { get; set; }

        public string StructuralFamilyNameKey { get; set; }

        public StructuralMaterialType StructuralMaterialType1 { get; set; }
        public StructuralSectionShape StructuralSectionShape1 { get; set; }

        [XmlIgnore]
        public List<TVItem> ListItems_Type { get; set; }

        public int CompareTo(object obj)
        {
            // A non-TVItem argument throws InvalidCastException; string.Compare is
            // culture-sensitive and orders a null FileName before any string.
            TVItem tm = (TVItem)obj;
            return string.Compare(FileName, tm.FileName);
        }
    }
}
