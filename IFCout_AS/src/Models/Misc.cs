/*
 * Holds plain data for the exporter's property customisation, entity selection, model browser and
 * entity dialog. PropData rows are grouped under a named CustomizedProps set, which is stored as
 * JSON. PropertyMapper supplies a fixed table of property names, each paired with a number.
 * EntityData and ASEntData inherit ViewModelBase, and each raises a change notice for one property
 * only: Name and IsSelected.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using A = Autodesk.AutoCAD.DatabaseServices;
using B = IFCout_AS.HelperClasses;
namespace IFCout_AS.Models
{
    public class PropData
    {
        public string ClassName { get; set; } = "";
        public string Property { get; set; } = "";
        public string ModifiedProperty { get; set; } = "";
    }
    public class CustomizedProps
    {
        public string Name { get; set; } = "";
        public List<PropData> _PropData { get; set; } = new List<PropData>();
        /// <summary>
        /// Newtonsoft skips this property when writing and reading JSON, so it holds runtime data
        /// only and stays at its default after loading.
        /// </summary>
        [JsonIgnore]
        public string OrignalName { get; set; } = "";
    }
    class PropertyMapper
    {
        public class Translation
        {
            public string Symbol { get; set; } = "en";
            public string name { get; set; }
            public string nativeName { get; set; }
            public string dir { get; set; }

            /// <summary>
            /// Symbol keeps "en" unless the registry read reports success; any exception from the
            /// read is swallowed, so construction does not fail on it.
            /// </summary>
            public Translation()
            {
                try
                {
                    string iSymbol = "";
                    if (IFCout_AS.HelperClasses.GeneralUtils.ReadFromRegistry("Language", "Key", ref iSymbol)) Symbol = iSymbol;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Builds a new dictionary on each call. A SortedDictionary keeps its keys in sorted order,
        /// so enumeration ignores the order written here. Adding a key that is already present
        /// throws ArgumentException when this runs.
        /// </summary>
        internal SortedDictionary<string, int> GetPropertiesNames()
        {
            return new SortedDictionary<string, int>()
            {
            { "", 1 },

            { "Volume", 1 },
		    { "Preliminary Part Position Number", 2 },
		    { "Preliminary Part Number", 2 },
		    { "Preliminary Part Prefix", 2 },

		    { "Single Part Number", 2 },
		    { "Main Part Number", 2 },

		    { "Holes Used For Numbering", 0 },
		    { "Structural Member", 0 },
		    { "Main Part Used For Collision Check", 0 },
		    { "Single Part Used For Collision Check", 0 },
		    { "Main Part Used For BOM", 0 },
		    { "Single Part Used For BOM", 0 },
		    { "Role Used For Numbering", 0 },
		    { "Note Used ForNum bering", 0 },
		    { "Assembly Used For Numbering", 0 },
		    { "Item Number Used For Numbering", 0 },
		    { "Dennotation Used For Numbering", 0 },
		    { "Coating Used For Numbering", 0 },
		    { "Material Used For Numbering", 0 },
		    { "Main Part Used For Numbering", 0 },
		    { "Single Part Used For Numbering", 0 },

		    { "Single Part Prefix", 2 },
		    { "Main Part Prefix", 2 },
		    { "Explicit Quantity", 0 },
		    { "Number OfHoles", 0 },
		    { "Specific Gravity", 1 },
		    { "Item Number", 2 },
		    { "Note", 2 },
		    { "Assembly", 2 },
		    { "Denotation", 2 },
		    { "Unwind Start Factor", 2 },
		    { "Coating Description", 2 },
		    { "Coating", 2 },
		    { "Material Description", 2 },
		    { "Material", 2 },
		    { "Profile Section Name", 2 },
		    { "Profile Section Type", 2 },
		    { "System Length", 1 },
		    { "Deviation", 1 },
		    { "Shrink Value", 1 },
		    { "Angle", 1 },
		    { "Profile Name", 2 },
		    { "Run Name", 2 },
		    { "Radius", 1 },
		    { "Length Increment", 1 },
		    { "Width", 1 },
		    { "Length", 1 },
		    { "UpperZPos", 1 },
		    { "LowerZPos", 1 },
		    { "Thickness", 1 },
		    { "Portioning", 1 },
		    { "Max Bottom Diameter", 1 },
		    { "Max Top Diameter", 1 },
		    { "Anchor Part Name", 2 },
		    { "Wy", 1 },
		    { "Wx", 1 },
		    { "Dy", 1 },
		    { "Dx", 1 },
		    { "Anchor Unfolded Length", 1 },
		    { "Thread Length", 1 },
		    { "Height", 1 },
            { "Block Name", 2 },
		    { "Depth", 1 },
		    { "Paint Area", 1 },
		    { "Scale", 1 },
		    { "Weight", 1 },
		    { "Perimeter", 1 },
		    { "Model Role", 2 },
			{ "Section Class", 2 }
		};
        }
        internal string Key { get; set; } = "";
    }


    public class SelectedEntity
    {
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Id { get; set; } = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
        /// <summary>
        /// Defaults to identity, so points taken through it stay unchanged until a caller sets a
        /// transform.
        /// </summary>
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public bool IsBlock { get; set; } = false;
    }
    public class Translation
    {
        public string Symbol { get; set; } = "en";
        public string name { get; set; }
        public string nativeName { get; set; }
        public string dir { get; set; }
        /// <summary>
        /// Same registry rule as the nested PropertyMapper.Translation; the two types are separate,
        /// so changing one leaves the other as it is.
        /// </summary>
        public Translation()
        {
            try
            {
                string iSymbol = "";
                if (IFCout_AS.HelperClasses.GeneralUtils.ReadFromRegistry("Language", "Key", ref iSymbol)) Symbol = iSymbol;
            }
            catch
            {
            }
        }
    }
    // data for Model Browser
    public class EntityData : B.ViewModelBase
    {
        private string _Name = "";
        public string Name
        {
            get { return _Name; }
            set
            {
                // Notifies only on a real change, so assigning the same name twice raises a single
                // notification.
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        /// <summary>
        /// Plain fields rather than properties, set without notification, so later changes to them
        /// are not announced.
        /// </summary>
        public string LongDescription = "";
        public string Category = "";
        public string Mark = "";
        public string LineNumber = "";
        public A.ObjectId EID = A.ObjectId.Null;
        public Plant3DPartData plnt;
    }
    // data for Entity dialog
    public class ASEntProperty
    {
        public string Property { get; set; } = "";
        public string Value { get; set; } = "";
    }

    public class ASEntData : B.ViewModelBase
    {
        /// <summary>
        /// Auto-property used as the backing store for IsSelected; only the IsSelected setter
        /// raises a notification.
        /// </summary>
        private bool _IsSelected { get; set; } = false;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        public string Name { get; set; } = "";
        public string Mark { get; set; } = "";
        public A.ObjectId EID = A.ObjectId.Null;
    }
}
