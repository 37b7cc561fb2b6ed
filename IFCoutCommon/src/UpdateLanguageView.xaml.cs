/*
 * Window for editing the current language's translations. It copies the shared translation items
 * into a bound collection, optionally filtered by local text. Selecting a row puts its local text
 * in the search box. Replace then sets every item whose local text matches, ignoring case, to the
 * new text. Saving writes the collection back to the shared list and persists it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IFCoutCommon
{
    public partial class UpdateLanguageView : Window
    {
        /// <summary>
        /// Holds the same LanguageItem objects as EllaVioGV.LanguageItems, since LanguageItem is a
        /// reference type (it is used with "as"), so edits here change the shared items even before
        /// saving.
        /// </summary>
        private ObservableCollection<LanguageItem> LanguageLocals = new ObservableCollection<LanguageItem>();
        private string _Selectedtext = "";
        private bool _bModified = false;
        public bool bOK = false;
        private LanguageItem _itm = new LanguageItem();
        
        public UpdateLanguageView()
        {
            InitializeComponent();
            this.DataContext = LanguageLocals;
            Icon = EllaVioGV.GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
            Title = EllaVioGV.Translate("Update Local Language File");
            Replacegrp.Header = EllaVioGV.Translate("Update Translated Sentence");
            ExtTr.Header = EllaVioGV.Translate("Existing Translation");
            NewTr.Header = EllaVioGV.Translate("New Translation");
            OK.Content = EllaVioGV.Translate("Close");
            English1.Header = EllaVioGV.Translate("English");
            Local1.Header = EllaVioGV.Translate("Local");
            Serial1.Header = EllaVioGV.Translate("Number");            
            savebutton.Content = EllaVioGV.Translate("Save");
            ReplaceWord.Content = EllaVioGV.Translate("Replace With >>");
            ListItemsFilter("");
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if(_bModified )
            { 
            EllaVioGV.DisplayMessage("You have made changes.Please save the changes first.");
                return;
            }
            this.Close();
        }
        private void Updatebutton_Click(object sender, RoutedEventArgs e)
        {
        }
        private void ListItemsFilter(string s)
        {
            LanguageLocals.Clear();
            foreach (LanguageItem itm in EllaVioGV.LanguageItems)
            {
                // An empty filter keeps every item; otherwise the match is case-sensitive and also
                // finds text inside a longer string.
                if ( itm.Local.Contains(s) || s.Length==0)
                    LanguageLocals.Add(itm);
            }
            LocalList.ItemsSource = LanguageLocals;
        }

        private void LocalList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            _itm = e.AddedItems[0] as LanguageItem;
            ReplaceLocalFilter.Text = _Selectedtext =_itm.Local;
        }

        private void Savebutton_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the shared list with the displayed collection, so any items left out by the
            // filter would be dropped from the saved set.
            EllaVioGV.LanguageItems = new List<LanguageItem>();
            foreach (LanguageItem itm in LanguageLocals)
            {
                EllaVioGV.LanguageItems.Add(itm);
            }
            EllaVioGV.SaveLanguage();
            // Clearing the flag before Close stops Window_Closing from saving a second time.
            _bModified = false;
            bOK = true;
            this.Close();
        }

        /// <summary>
        /// Saves edits made by Replace that were not saved, for example when the window is closed
        /// from its title bar.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_bModified)
                EllaVioGV.SaveLanguage();

        }

        private void ReplaceWord_Click(object sender, RoutedEventArgs e)
        {
            // The search text is trimmed and upper-cased, so "  hola " matches an item whose local
            // text is "Hola" or "HOLA".
            string s = ReplaceLocalFilter.Text.ToUpper().Trim();
            if (s.Length == 0)
            {
                EllaVioGV.DisplayMessage("Replacing word cannot be null");
                return;
            }
            string s2 = ReplaceLocalFilter_Original.Text.Trim();
            string s1 = ReplaceLocalFilter_Original.Text.Trim().ToUpper();
            if (s2.Length == 0)
            {
                EllaVioGV.DisplayMessage("Replaced word cannot be null");
                return;
            }
            int count = 0;
            foreach (LanguageItem itm in LanguageLocals)
            {
                // Only an item whose whole local text matches is replaced, not a part of it; the
                // new text keeps the case typed in ReplaceLocalFilter_Original.
                if ( itm.Local.ToUpper().Equals(s))
                {                    
                    itm.Local = s2;                    
                    _bModified = true;
                    count++;
                }
            }
            LocalList.ItemsSource = LanguageLocals;
        }
    }
}
