/*
 * Shows a modal dialog that edits one value. Before showing it, the caller sets DlgTitle,
 * DlgLabel, Value, ModeValue, StringArray, CheckName and bShowApplyToAll. Window_Loaded copies
 * these into the controls. OKButton_Click_1 validates the input and stores it in Value (mode 0) or
 * IntValue (mode 1), then sets OK and closes. After the dialog closes, the caller reads OK, the
 * result property and bApplyToAll.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EllaVio.HelperClasses;

namespace EllaVio.Views
{
    public  partial class EditOneFieldIFC : Window
    {
        public bool OK { get; set; }

        /// <summary>
        /// Set by the caller before the window loads; it decides whether the ApplyToAll checkbox is
        /// visible.
        /// </summary>
        public bool bShowApplyToAll;
        /// <summary>
        /// Only ever set to true here, so a caller that reuses the instance keeps an earlier true
        /// value.
        /// </summary>
        public bool bApplyToAll;
        public EditOneFieldIFC()
        {
            InitializeComponent();

            Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");

            OKButton.Content = EllaVioGV.Translate("OK");
            Cancel.Content = EllaVioGV.Translate("Cancel");
            ApplyToAll.Content = EllaVioGV.Translate("Component Specific Tabs?");


            // Empty lists by default, so the duplicate check on StringArray.Count works even when
            // the caller supplies no names.
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            CheckName = true;
        }

        public string DlgTitle { get; set; } = "";
        public string Value { get; set; } = "";
        public string DlgLabel { get; set; } = "";

        public double DblValue { get; set; }
        public int IntValue { get; set; }

        /// <summary>
        /// 0 means text mode with an optional duplicate-name check, and 1 means whole-number mode.
        /// Any other value stores nothing but still reports OK.
        /// </summary>
        public int ModeValue { get; set; }

        public bool CheckName { get; set; }

        public IList<string> StringArray { get; set; }

        public List<double> DoubleArray { get; set; }

        /////////////
        // OKButton
        /////////////
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation uses the trimmed text, but mode 0 stores the raw text. Entering "
                // Wall " is checked as "Wall" but saved as " Wall ".
                string val = EditValue.Text.Trim();


                if (val.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }
                if( ModeValue ==0 && StringArray.Count > 0)
                {
                    foreach (string s in StringArray)
                    {
                        // The comparison ignores case, so "wall" is rejected when "Wall" is in
                        // StringArray, but only if CheckName is true.
                        if (s.Equals(val, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (CheckName)
                            {
                                GeneralUtils.DisplayMessage("Name already exists");
                                return;
                            }
                        }
                    }
                }
                if (ModeValue == 0)
                {
                    Value = EditValue.Text;
                }
                else if (ModeValue == 1)
                {
                    // Input that is not a valid int throws here. The catch below shows the
                    // message, and the dialog stays open with OK left unset.
                    IntValue = Convert.ToInt32(val);
                }
                if (ApplyToAll.IsChecked.GetValueOrDefault())
                {
                    bApplyToAll = true;

                }
                OK = true;
                Close();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 27: " + ex.Message);
            }
        }
        //////////////////
        // Cancel Button
        //////////////////
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Translated at load time, so callers pass the untranslated title.
            DlgTitle = EllaVioGV.Translate(DlgTitle);
            Title = DlgTitle;
            LabelName.Text = DlgLabel;
            EditValue.Text = Value;
            if (!bShowApplyToAll)
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Visible;
            }
            // This test runs on the translated title, so it hides the checkbox only when Translate
            // returns exactly "Custom Member Name". It overrides bShowApplyToAll.
            if (DlgTitle.Equals("Custom Member Name"))
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void EditValue_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Text made only of whitespace disables OK, matching the empty-name check in
            // OKButton_Click_1.
            if (EditValue.Text.Trim().Length > 0)
            {
                OKButton.IsEnabled = true;
            }
            else
            {
                OKButton.IsEnabled = false;
            }

        }
    }
}
