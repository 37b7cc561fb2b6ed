/*
 * A modal dialog for editing one value. The caller sets Value, DlgTitle, DlgLabel, ModeValue,
 * StringArray and bShowApplyToAll before showing it, and Window_Loaded copies them into the
 * controls. On OK the trimmed text must be non-empty and, in mode 0, must not match any
 * StringArray entry. The result then goes into Value or IntValue, and OK is set to true. The
 * caller reads OK, the result fields and bApplyToAll after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for EditOneFieldIFC.xaml
    /// </summary>
    public partial class EditOneFieldIFC : Window
    {

        /// <summary>
        /// Stays false unless the OK click passes validation; Cancel sets it false explicitly.
        /// </summary>
        public bool OK { get; set; }

        public double DblValue { get; set; }
        public int IntValue { get; set; }

        public string Value { get; set; } = "";
        public string DlgTitle { get; set; } = "";
        public string DlgLabel { get; set; } = "";

        /// <summary>
        /// 0 stores the text in Value with the duplicate check, and 1 parses it into IntValue; any
        /// other value stores nothing but still sets OK.
        /// </summary>
        public int ModeValue { get; set; }

        /// <summary>
        /// Defaults to true in the constructor; when false, a name already in StringArray is
        /// accepted.
        /// </summary>
        public bool CheckName { get; set; }
        /// <summary>
        /// Read only in Window_Loaded, so it must be set before the window is shown.
        /// </summary>
        public  bool bShowApplyToAll;
        /// <summary>
        /// Only ever set to true by this dialog, never reset to false.
        /// </summary>
        public bool bApplyToAll;
   
        public IList<string> StringArray { get; set; }
        public List <double> DoubleArray { get; set; }

        public EditOneFieldIFC()
        {
            InitializeComponent();
            this.Icon = (System.Windows.Media.ImageSource)IFCout_AS.HelperClasses.EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");

            this.OKButton.Content = IFCout_AS.HelperClasses.EllaVioGV.Translate("OK");
            this.Cancel.Content = IFCout_AS.HelperClasses.EllaVioGV.Translate("Cancel");
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            CheckName = true;
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trimmed copy is used for the checks and the integer parse, but mode 0 stores
                // the untrimmed text, so " Wall " is saved with its spaces.
                string nm = EditValue.Text.Trim();
                if (nm.Length == 0)
                {
                    IFCout_AS.HelperClasses.GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }
                
                if (ModeValue==0 && StringArray.Count > 0)
                {
                    foreach (string lNm in StringArray)
                    {
                        // Comparison ignores case under the current culture, so "Wall" is rejected
                        // when "WALL" is in the list.
                        if (lNm.Equals(nm, StringComparison.CurrentCultureIgnoreCase) && CheckName)
                        {
                            IFCout_AS.HelperClasses.GeneralUtils.DisplayMessage("Name already exists");
                                return;
                             }
                        }
                }

                if (ModeValue == 0)
                {
                    Value = EditValue.Text;
                }
                else if (ModeValue == 1)
                {
                    // Non-numeric or out-of-range text throws here; the catch below shows the
                    // message and the dialog stays open with OK unset.
                    IntValue = Convert.ToInt32(nm);
                }
                if (ApplyToAll.IsChecked == true)
                {
                    bApplyToAll = true;
                }

                OK = true;
                Close();
            }
            catch (System.Exception ex1)
            {
                IFCout_AS.HelperClasses.GeneralUtils.DisplayMessage("Error 27: " + ex1.Message);
            }

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is translated in place, so the comparison further down sees the translated
            // text.
            DlgTitle = IFCout_AS.HelperClasses.EllaVioGV.Translate(DlgTitle);

            Title = DlgTitle;
            LabelName.Text = DlgLabel;
            EditValue.Text = Value;

            if (bShowApplyToAll == false)
                ApplyToAll.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Visible;
            
                    
                    }
            // Hides the checkbox for this title even when bShowApplyToAll is true.
            if(DlgTitle.Equals("Custom Member Name"))
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        private void EditValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text disables OK; the click handler still repeats the empty check.
            if (EditValue.Text.Trim().Length > 0)
                OKButton.IsEnabled = true;
            else
                OKButton.IsEnabled = false;
        }
    }
}
