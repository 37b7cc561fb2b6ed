/*
 * Holds one grid line for binding: only Name and IsSelected go to XML, while the object id and
 * both endpoints are excluded from serialization.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace EllaVio.HelperClasses
{
    public class GridData : ViewModelBase
    {
        public string Name { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ObjectId OID { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Point3d StartPt { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Point3d EndPt { get; set; }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies bound views once.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    base.RaisePropertyChanged(() => IsSelected);
                }
            }
        }

    }
}
