/*
 * Modal WPF dialog that edits one value. The caller sets DlgTitle, DlgLabel, Value, ModeValue and
 * the list options before showing it, then reads OK, Value or IntValue and bApplyToAll after it
 * closes. Window_Loaded copies the inputs into the controls, and the OK handler validates the
 * trimmed text, writing results back only when it passes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using EllaVio.HelperClasses;

namespace EllaVio.Views
{
    public partial class EditOneFieldIFC : Window
    {
        public string DlgTitle { get; set; } = "";
        public string Value { get; set; } = "";
        public string DlgLabel { get; set; } = "";
        public bool OK { get; set; }
        public double DblValue { get; set; }
        public int IntValue { get; set; }
        /// <summary>
        /// 0 stores the text in Value after a duplicate-name check; 1 parses it into IntValue.
        /// Other values store neither but still set OK.
        /// </summary>
        public int ModeValue { get; set; }
        public bool CheckName { get; set; }
        /// <summary>
        /// Existing names that mode 0 rejects, compared ignoring case under the current culture,
        /// and only while CheckName is true.
        /// </summary>
        public IList<string> StringArray { get; set; }
        public List<double> DoubleArray { get; set; }
        public bool bShowApplyToAll;
        public bool bApplyToAll;
        //=============================================================
        public EditOneFieldIFC()
        {
            InitializeComponent();
            this.Icon = (System.Windows.Media.ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            OKButton.Content = EllaVioGV.Translate("OK");
            Cancel.Content = EllaVioGV.Translate("Cancel");
            ApplyToAll.Content = EllaVioGV.Translate("Component Specific Tabs?");
            // Lists start empty and CheckName is on, so a caller that sets nothing gets no
            // duplicate rejections.
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            CheckName = true;
        }
        //=============================================================
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks use the trimmed text, but mode 0 stores the untrimmed EditValue.Text, so
                // " Wall " is compared as "Wall" yet saved with its spaces.
                string strValue = EditValue.Text.Trim();

                if (strValue.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }

                if (ModeValue == 0 && StringArray.Count > 0)
                {
                    foreach (string str in StringArray)
                    {
                        if (str.Equals(strValue, StringComparison.CurrentCultureIgnoreCase) && CheckName == true)
                        {
                            GeneralUtils.DisplayMessage("Name already exists");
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
                    // Convert.ToInt32 throws on text such as "abc"; the catch shows the message
                    // and the dialog stays open with OK unset.
                    IntValue = Convert.ToInt32(strValue);
                }
                if (ApplyToAll.IsChecked == true)
                {
                    bApplyToAll = true;
                }
                OK = true;
                this.Close();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 27: " + ex.Message);
            }
        }
        //=============================================================
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }
        //=============================================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The "Custom Member Name" check below compares against this translated title.
            DlgTitle = EllaVioGV.Translate(DlgTitle);
            this.Title = DlgTitle;
            LabelName.Text = DlgLabel;
            EditValue.Text = Value;
            if (bShowApplyToAll == false)
            {
                ApplyToAll.Visibility = Visibility.Hidden;
            }
            else
            {
                ApplyToAll.Visibility = Visibility.Visible;
            }
            // Hides the checkbox for that title even when bShowApplyToAll is true.
            if (this.DlgTitle.Equals("Custom Member Name"))
            {
                ApplyToAll.Visibility = Visibility.Hidden;
            }
        }
        //=============================================================
        private void EditValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Mirrors the empty-name check in the OK handler, so OK is clickable only while the
            // trimmed text is non-empty.
            if (EditValue.Text.Trim().Length > 0)
            {
                OKButton.IsEnabled = true;
            }
            else
                OKButton.IsEnabled = false;
        }
    }
}
