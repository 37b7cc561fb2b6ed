/*
 * A WPF dialog where the user picks the drawing units (list box) and the IFC file units (combo
 * box), with its labels translated and earlier choices restored from the registry. The constructor
 * fills the combo and restores the IFC units. Window_Loaded fills the list and restores the
 * drawing units and the do-not-ask flag. Each selection change pushes both indices into the shared
 * EllaVioCurrentGlobalVars state and refreshes the scale text, while OK saves every choice to the
 * registry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IFCout_AS.HelperClasses;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for UnitsView.xaml
    /// </summary>
    public partial class UnitsView : Window
    {
        /// <summary>
        /// Set to true only by the OK button, so after the dialog closes a caller can tell OK apart
        /// from Cancel or closing the window.
        /// </summary>
        public bool OK;

        public UnitsView()
        {
            InitializeComponent();
            this.Icon = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            this.Title = "[IFCout-AS] " + EllaVioGV.Translate("Export Units");
            this.h1.Header = EllaVioGV.Translate("Drawing Units");
            this.Donotask.Content = EllaVioGV.Translate("Do not ask me again");
            this.OKButton1.Content = EllaVioGV.Translate("OK");
            this.CancelButton1.Content = EllaVioGV.Translate("Cancel");
            this.h7.Header = EllaVioGV.Translate("IFC file Units");
            // Item positions are cast to and from IFCUnits, so this order and the enum's numbering
            // are tied together.
            this.UnitsCombo.Items.Add("Meter");
            this.UnitsCombo.Items.Add("Centimeter");
            this.UnitsCombo.Items.Add("Millimeter");
            this.UnitsCombo.Items.Add("Foot");
            this.UnitsCombo.Items.Add("Inch");
            // A missing or non-numeric stored value leaves the global IFC units unchanged, and any
            // exception from the read is ignored.
            try
            {
                string ts = "";
                if (GeneralUtils.ReadFromRegistry("Units", "IFCUnits", ref ts))
                {
                    int it;
                    if (int.TryParse(ts, out it))
                    {
                        EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)it;
                    }
                }
            }
            catch { }
            this.UnitsCombo.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The selected index here is passed to SetUnitMultiplier and saved as the UNITS
            // setting.
            this.UnitsListBox.Items.Add("Meter [m]");
            this.UnitsListBox.Items.Add("Centimeter [cm]");
            this.UnitsListBox.Items.Add("Millimeter [mm]");
            this.UnitsListBox.Items.Add("Foot [ft]");
            this.UnitsListBox.Items.Add("Inch [in]");
            try
            {
                string sNames = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITS", ref sNames))
                {
                    // Non-numeric saved text makes Convert.ToInt32 throw, and the catch then also
                    // skips restoring the do-not-ask flag below.
                    this.UnitsListBox.SelectedIndex = Convert.ToInt32(sNames);
                }
                else
                {
                    // With no saved drawing unit, the list starts at the same index as the IFC
                    // units.
                    this.UnitsListBox.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
                }
                string sDoNotAsk="";
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITSDONOTASK", ref sDoNotAsk) && sDoNotAsk.Equals("YES"))
                {
                    this.Donotask.IsChecked = true;
                }
            }
            catch
            { }
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            string sNever = "NO";
            EllaVioCurrentGlobalVars.DonotaskAgain = false;
            // An indeterminate (null) checkbox counts as unchecked.
            if (this.Donotask.IsChecked.GetValueOrDefault())
            {
                EllaVioCurrentGlobalVars.DonotaskAgain = true;
                sNever = "YES";
            }
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)this.UnitsCombo.SelectedIndex;
            // This runs before the registry writes, so MultiplierIndex is read only after the
            // current list selection has been applied.
            EllaVioCurrentGlobalVars.SetUnitMultiplier(this.UnitsListBox.SelectedIndex);
            GeneralUtils.WriteToRegistry("Settings", "UNITS", this.UnitsListBox.SelectedIndex.ToString());
            GeneralUtils.WriteToRegistry("Settings", "UNITSDONOTASK", sNever);
            GeneralUtils.WriteToRegistry("Settings", "UNITSMULTIPLIER", EllaVioCurrentGlobalVars.MultiplierIndex().ToString());
            GeneralUtils.WriteToRegistry("Units", "IFCUnits", this.UnitsCombo.SelectedIndex.ToString());
            OK = true;
            EllaVioCurrentGlobalVars._bUnitsSet = true;
            this.Close();
        }

        private void SetScale()
        {
            scalefactor.Text = "Scale factor =" + EllaVioCurrentGlobalVars.UnitMultiplier().ToString();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes nothing and leaves OK false, but global values already changed by the
            // selection handlers stay changed.
            this.Close();
        }

        private void UnitsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both handlers recompute from the current indices of both controls, not only the one
            // that changed.
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)this.UnitsCombo.SelectedIndex;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(this.UnitsListBox.SelectedIndex);
            SetScale();
        }

        private void UnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)this.UnitsCombo.SelectedIndex;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(this.UnitsListBox.SelectedIndex);
            SetScale();
        }
    }
}
