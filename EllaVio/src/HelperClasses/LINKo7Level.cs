/*
 * Describes a level for binding and serialization: only Name and Elevation are written to XML,
 * because every other public property carries XmlIgnore.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace EllaVio.HelperClasses
{
    [Serializable]
    public class LINKo7Level : ViewModelBase
    {
        public string Name { get; set; }
        public double Elevation { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public double Height { get; set; }

        /// <summary>
        /// The string properties are independent of Elevation, Height and Extension; nothing in
        /// this class keeps a string and its number in step.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ColumnHeightS { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string ColumnExtensionS { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public double Extension { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string ElevationS { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ObjectId OID { get; set; }

        private bool _IsSelected;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    base.RaisePropertyChanged(() => IsSelected);
                }
            }
        }
    }
}
