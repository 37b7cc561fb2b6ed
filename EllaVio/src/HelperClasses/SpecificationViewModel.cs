/*
 * Serves as a bindable view model grouping a tree of TVNode items, a flat TVItem list, levels and
 * X and Y grid collections under a model view name and path. Only ModelViewName, ModelViewPath and
 * TVItems are written by XmlSerializer; the other collections carry XmlIgnore. Every collection
 * starts empty in the constructor, so readers see an empty collection until a setter replaces it.
 */
using EllaVio.Models;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace EllaVio.HelperClasses
{
    public class SpecificationViewModel : ViewModelBase
    {
        public string ModelViewName { get; set; }
        public string ModelViewPath { get; set; }

        private ObservableCollection<TVNode> _TVItems;

        public ObservableCollection<TVNode> TVItems
        {
            get { return _TVItems; }
            set
            {
                // The check compares references, so assigning a different collection notifies even
                // if it holds the same items; adding or removing items relies on
                // ObservableCollection's own change events.
                if (_TVItems != value)
                {
                    _TVItems = value;
                    base.RaisePropertyChanged(() => TVItems);
                }
            }
        }

        private ObservableCollection<TVItem> _lbtwoItems;

        [XmlIgnore]
        public ObservableCollection<TVItem> lbtwoItems
        {
            get { return _lbtwoItems; }
            set
            {
                if (_lbtwoItems != value)
                {
                    _lbtwoItems = value;
                    base.RaisePropertyChanged(() => lbtwoItems);
                }
            }
        }
        /// <summary>
        /// Fills the backing fields directly, so no PropertyChanged fires during construction.
        /// </summary>
        public SpecificationViewModel()
        {
            _TVItems = new ObservableCollection<TVNode>();
            _lbtwoItems = new ObservableCollection<TVItem>();
            _GridsX = new ObservableCollection<GridData>();
            _GridsY = new ObservableCollection<GridData>();
            _Levels = new ObservableCollection<LevelData>();
        }

        private ObservableCollection<LevelData> _Levels;
        [XmlIgnore]
        public ObservableCollection<LevelData> Levels
        {
            get { return _Levels; }
            set
            {
                if (_Levels != value)
                {
                    _Levels = value;
                    base.RaisePropertyChanged(() => Levels);
                }
            }
        }

        private ObservableCollection<GridData> _GridsX;
        [XmlIgnore]
        public ObservableCollection<GridData> GridsX
        {
            get { return _GridsX; }
            set
            {
                if (_GridsX != value)
                {
                    _GridsX = value;
                    base.RaisePropertyChanged(() => GridsX);
                }
            }
        }
        private ObservableCollection<GridData> _GridsY;

        [XmlIgnore]
        public ObservableCollection<GridData> GridsY
        {
            get { return _GridsY; }
            set
            {
                if (_GridsY != value)
                {
                    _GridsY = value;
                    base.RaisePropertyChanged(() => GridsY);
                }
            }
        }
    }
}
