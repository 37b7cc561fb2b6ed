/*
 * Translation takes its Symbol from the Language value that EllaVioGV.ReadFromRegistry reads, and
 * keeps "en" when the call returns false or throws. LanguageItem exposes Serial, English and Local
 * as bindable properties. Each setter raises a change notice only when the new value differs from
 * the stored one.
 */
using System.Windows.Controls;

namespace IFCoutCommon
{
    public class Translation
    {
        public string Symbol { get; set; }= "en";
        public string name { get; set; }
        public string nativeName { get; set; }
        public string dir { get; set; }
        public Translation()
        {
            try
            {
                string Language = "";
                // Symbol changes only when this returns true; any exception is caught and
                // discarded, leaving the default.
                bool bRes = EllaVioGV.ReadFromRegistry("Language", "Key", ref Language);
                if (bRes == true)
                    Symbol = Language;

            }
            catch { }
        }
    }
    public class LanguageItem: ViewModelBase
    {

        /// <summary>
        /// Private auto-properties serve as backing stores for the public properties that raise
        /// notifications.
        /// </summary>
        private int _Serial { get; set; }=0;
        public int Serial
        {
            get { return _Serial; }
            set
            {
                // Setting the same value again raises nothing, so bound views are not refreshed
                // needlessly.
                if (_Serial != value)
                {
                    _Serial = value;
                    RaisePropertyChanged(()=>Serial);
                }
            }
        }
        private string _English { get; set; }= "";
        public string English
        {
            get { return _English; }
            set
            {
                if (_English != value)
                {
                    _English = value;
                    RaisePropertyChanged(()=>English);
                }
            }
        }
        private string _Local { get; set; }= "";
        public string Local
        {
            get { return _Local; }
            set
            {
                if (_Local != value)
                {
                    _Local = value;
                    RaisePropertyChanged(()=>Local);
                }
            }
        }
    }
}
