/*
 * Dialog for choosing the interface language. On opening it rebuilds the shared language list,
 * using the cached list file when a language key exists in the registry and the global language
 * query otherwise. It fills the combo box in the same order as that list, so a combo index is also
 * a list index. Confirming a choice stores the language symbol and index in the registry, rewrites
 * the cached list and clears loaded translations. The update button opens UpdateLanguageView to
 * edit the current translations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using static System.Environment;

namespace IFCoutCommon
{
    public partial class LanguageView : Window
    {
        public LanguageView()
        {
            InitializeComponent();
            Title = EllaVioGV.Translate("Local Languages");
            Icon = EllaVioGV.GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
            SelectLanguage.Text = EllaVioGV.Translate("Available Languages");
            Cancel.Content = EllaVioGV.Translate("Cancel");
            OK.Content = EllaVioGV.Translate("Select Language");
            Update.Content = EllaVioGV.Translate("Update Local Language");
            // Translation stays off until a stored language key is found, so the captions set
            // above use whatever state the shared helper had before.
            string local = "";
            EllaVioGV.bTranslate = false;
            EllaVioGV._languages.Clear();

            if (EllaVioGV.ReadFromRegistry("Language", "Key", ref local))
            {
                EllaVioGV.bTranslate = true;
                EllaVioGV._translation.Symbol = local;
                // The file name is joined by plain concatenation, not Path.Combine, so the
                // separator must come from _LanguageFile itself.
                string temp = Path.Combine(Environment.GetFolderPath(SpecialFolder.ApplicationData),"CyleNor")+EllaVioGV._LanguageFile;
                if (File.Exists(temp))
                {
                    string[] Alllines = File.ReadAllLines(temp);
                    foreach (string line in Alllines)
                    {
                        string[] words = line.Split(',');
                        // Only lines with exactly three comma fields (symbol, name, native name)
                        // are kept; a native name containing a comma makes the line split into
                        // more fields, and it is skipped.
                        if (words.Length == 3)
                        {
                            Translation translation = new Translation();
                            translation.Symbol = words[0].Trim();
                            translation.name = words[1].Trim();
                            translation.nativeName = words[2].Trim();
                            EllaVioGV._languages.Add(translation);
                        }
                    }
                }
                else
                    EllaVioGV._languages = EllaVioGV.GetLanguages() ?? new List<Translation>();
            }
            else
            {
                EllaVioGV._languages = EllaVioGV.GetLanguages() ?? new List<Translation>();
            }
            // Items are shown as "name [ nativeName ]" in list order, which OKButton_Click relies
            // on when it maps SelectedIndex back to _languages.
            foreach(Translation t in EllaVioGV._languages)
                ComboLang.Items.Add(t.name + " [ "+t.nativeName+" ]");
            
            string idx = "";
            // Restores the earlier choice from the index saved by OKButton_Click, which assumes
            // the list order has not changed since then.
            if(EllaVioGV.ReadFromRegistry("Language", "Index", ref idx))
            {
                int i = Convert.ToInt32(idx);
                ComboLang.SelectedIndex = i;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i = ComboLang.SelectedIndex;
                if (i < 0)
                    return;
                string local = "";
                EllaVioGV.ReadFromRegistry("Language", "Key", ref local);                
                Translation translation = EllaVioGV._languages[i];               
                // Choosing English removes the whole Language registry entry, so the next start
                // finds no key and runs untranslated.
                if (translation.Symbol.Equals("en"))
                {
                    EllaVioGV.DeleteRegistry("Language");
                    this.Close();
                    return;
                }
                else if (EllaVioGV._translation.Symbol.Equals(translation.Symbol))
                { 
                this.Close();
                return;
                }
                string FilePath = Path.Combine(Environment.GetFolderPath(SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);
                string temp = FilePath + EllaVioGV._LanguageFile;
                EllaVioGV._translation = translation;
                // Clearing the loaded items and deleting the update file means the new language's
                // translations are built again from scratch, as the message below tells the user.
                EllaVioGV.LanguageItems.Clear();
                // The entry is deleted before writing so that the stored Key and Index are always
                // written together.
                EllaVioGV.DeleteRegistry("Language");
                EllaVioGV.WriteToRegistry("Language", "Key", EllaVioGV._translation.Symbol);
                EllaVioGV.WriteToRegistry("Language", "Index", i.ToString());
                EllaVioGV._sky = EllaVioGV._translation.Symbol;
                string tempA = FilePath + EllaVioGV._LanguageFileUpdate;
                if (File.Exists(tempA))
                    File.Delete(tempA);
                EllaVioGV.bTranslate = true;

                HashSet<string> lines = new HashSet<string>();
                string s1 = EllaVioGV.Translate("Localized language has been set and will fully take effect the next time you run the program which may take longer time to start.");
                string s2 = EllaVioGV.Translate("You can modify the translations at any time and distribute the language file to all users.");
                string s3 = EllaVioGV.Translate("This language file can be found at % AppData %\\CyleNor and has the name: LanguageUpdate.txt");
                string s4 = EllaVioGV.Translate("Use <Update Local Language> button to modify the language file generated by this application");
                EllaVioGV.DisplayMessageNoTrans(s1 + " " + s2 + " " + s3 + " " + s4);
                // Writes the list back as "symbol,name,nativeName" lines, the format the
                // constructor parses; the HashSet drops lines that are exact duplicates.
                foreach (Translation tr in EllaVioGV._languages)
                {
                    string lineA = tr.Symbol + "," + tr.name + "," + tr.nativeName;
                    lines.Add(lineA);
                }
                File.WriteAllLines(temp, lines);
                this.Close();
            }
            catch
            {
                Close();
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateLanguageView updateLanguageView = new UpdateLanguageView();
            updateLanguageView.ShowDialog();
            // bOK is set only by a save in UpdateLanguageView; closing that window without saving
            // leaves this dialog open.
            if(updateLanguageView.bOK)
            this.Close();
        }

        private void ComboLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboLang.SelectedIndex == -1)
                return;
            OK.IsEnabled = true;
            string local = "";
            // Updating translations is enabled only when a local language is already stored in the
            // registry.
            if (EllaVioGV.ReadFromRegistry("Language", "Key", ref local))
            {
                Update.IsEnabled = true; ;
            }
                
        }

    }
}
