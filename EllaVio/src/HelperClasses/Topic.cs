/*
 * Models one bindable topic with a name, a text value and checked and mesh flags that raise
 * PropertyChanged on change, plus colour channel fields, an AutoCAD object id and a string list
 * named XdataList.
 */
namespace EllaVio.HelperClasses
{
    using System.Collections.Generic;
    using Autodesk.AutoCAD.DatabaseServices;

    public class Topic : ViewModelBase
    {
        private string _Name;
        private bool _IsChecked;
        private bool _IsMesh;
        private string _Value = "";

        /// <summary>
        /// These are public fields, not properties, so changing them raises no notification.
        /// </summary>
        public int RED;
        public int BLUE;
        public int GREEN;

        /// <summary>
        /// Repeats the initial values; all field initializers, including ID and XdataList, run
        /// before this body.
        /// </summary>
        public Topic()
        {
            _Name = "";
            _IsChecked = false;
            _IsMesh = false;
            _Value = "";
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                // String != compares content, so assigning an equal string raises no
                // PropertyChanged.
                if (_Name != value)
                {
                    _Name = value;
                    base.RaisePropertyChanged(() => Name);
                }
            }
        }
        public bool IsMesh
        {
            get { return _IsMesh; }
            set
            {
                if (_IsMesh != value)
                {
                    _IsMesh = value;
                    base.RaisePropertyChanged(() => IsMesh);
                }
            }
        }
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    base.RaisePropertyChanged(() => IsChecked);
                }
            }
        }
        public string Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    base.RaisePropertyChanged(() => Value);
                }
            }
        }


        /// <summary>
        /// Starts as ObjectId.Null, and XdataList starts empty, so neither is null on a new Topic.
        /// </summary>
        public ObjectId ID = ObjectId.Null;

        public List<string> XdataList = new List<string>();
    }

}
