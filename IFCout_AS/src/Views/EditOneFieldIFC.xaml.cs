/*
 * Modal dialog that edits one value, either as text (ModeValue 0) or as an integer (ModeValue 1).
 * The caller sets the public properties before ShowDialog. Window_Loaded copies them into the
 * controls. OKButton_Click validates the trimmed input, stores the result and sets OK before
 * closing. Callers read OK, Value or IntValue, and bApplyToAll, after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IFCout_AS.HelperClasses;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for EditOneFieldIFC.xaml
    /// </summary>

    public partial class EditOneFieldIFC : Window

    {
        public string DlgTitle { get; set; } = "";
        public string Value { get; set; } = "";
        public bool OK { get; set; }

        public string DlgLabel { get; set; } = "";
        public double DblValue { get; set; }
        public int IntValue { get; set; }

        /// <summary>
        /// 0 stores text in Value after the duplicate check, 1 parses an integer into IntValue; any
        /// other value stores nothing, yet OK still ends true.
        /// </summary>
        public int ModeValue { get; set; } = 0;
        public bool CheckName { get; set; } = true;
        /// <summary>
        /// Existing names to reject in text mode; compared case-insensitively against the trimmed
        /// input, and only while CheckName is true.
        /// </summary>
        public IList<string> StringArray { get; set; }
        public List<double> DoubleArray { get; set; }
        /// <summary>
        /// When true, Window_Loaded shows the ApplyToAll box; bApplyToAll only reports whether it
        /// was ticked at OK.
        /// </summary>
        public bool bShowApplyToAll = false;
        public bool bApplyToAll = false;

        public EditOneFieldIFC()
        {
            InitializeComponent();
            this.Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            this.OKButton.Content = EllaVioGV.Translate("OK");
            this.Cancel.Content = EllaVioGV.Translate("Cancel");
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            CheckName = true;
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {

                string t = EditValue.Text.Trim();
                if (t.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }

                if (ModeValue == 0)
                {
                    if (StringArray.Count > 0)
                    {
                        foreach (string sVal in StringArray)
                        {
                            // Trimmed input with current-culture ignore-case: StringArray {"Beam"}
                            // and typed " beam " give "beam", a match, so the dialog stays open.
                            if (sVal.Equals(t, StringComparison.CurrentCultureIgnoreCase) && CheckName)
                            {
                                GeneralUtils.DisplayMessage("Name already exists");
                                return;
                            }
                        }
                    }
                }

                if (ModeValue == 0)
                {
                    // Stores the untrimmed text, even though validation used the trimmed copy.
                    Value = EditValue.Text;

                }
                else if (ModeValue == 1)
                {
                    // Non-numeric text such as "12a" throws here; the catch shows "Error 27" and
                    // the dialog stays open with OK false.
                    IntValue = Convert.ToInt32(t);
                }

                if (this.ApplyToAll.IsChecked == true)
                {
                    // Only ever set to true here; it is never reset to false in this class.
                    bApplyToAll = true;
                }

                OK = true;
                this.Close();
                return;
            }

            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 27: " + ex.Message);
            }
        }




        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.OK = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            this.DlgTitle = EllaVioGV.Translate(this.DlgTitle);
            this.Title = this.DlgTitle;
            // Callers set the label through LabelName.Text or DlgLabel; an empty DlgLabel keeps theirs.
            if (this.DlgLabel.Length > 0)
                LabelName.Text = this.DlgLabel;
            // A non-empty Value assigned here raises EditValue_TextChanged, which enables OK.
            EditValue.Text = this.Value;
            if (!bShowApplyToAll)
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Visible;


            }

            // Compares the already translated title, so the box is hidden only when the
            // translation yields exactly this text.
            if (this.DlgTitle.Equals("Custom Member Name"))
            {
                ApplyToAll.Visibility = System.Windows.Visibility.Hidden;
            }




        }

        private void EditValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            string sValue = this.EditValue.Text.Trim();
            if (sValue.Length > 0)
            {
                this.OKButton.IsEnabled = true;
                return;
            }
            // Whitespace-only input disables OK, matching the empty-name check in OKButton_Click.
            this.OKButton.IsEnabled = false;
        }
    }
}
