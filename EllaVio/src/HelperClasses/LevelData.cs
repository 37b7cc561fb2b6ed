/*
 * Holds one level's name, elevation text, index, floor height and layer name for XML, plus an
 * IsSelected flag that XML leaves out.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace EllaVio.HelperClasses
{
    public class LevelData : ViewModelBase
    {
        public string Name { get; set; }
        public string ElevationS { get; set; }
        public int Index { get; set; }
        public double FloorHeight { get; set; }
        public string LayerName { get; set; }

        [XmlIgnore]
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

        /// <summary>
        /// Backs IsSelected although declared after it; stays false until the setter runs.
        /// </summary>
        private bool _IsSelected;
    }

}
