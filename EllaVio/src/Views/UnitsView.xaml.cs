/*
 * Shows a WPF dialog for picking the drawing units and the IFC file units for an export. It
 * restores earlier choices from the registry, and on OK it writes them back and updates the shared
 * units globals. The constructor fills the IFC units combo and selects the stored IFC unit.
 * Window_Loaded then fills the drawing units list and restores the list, "do not ask" and
 * mixed-units settings. Both selection handlers push the current pair of indexes into the globals
 * and refresh the scale text, so the globals change before OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EllaVio.HelperClasses;
using System.Windows.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;


namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for UnitsView.xaml
    /// </summary>
    public partial class UnitsView : Window
    {
        /// <summary>
        /// Set true only in OKButton1_Click; Cancel or closing the window leaves it false.
        /// </summary>
        public bool OK = false;
        public UnitsView()
        {
            InitializeComponent();
            Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            this.Title = "[IFCout] " + EllaVioGV.Translate("Export Units");
            h1.Header = EllaVioGV.Translate("Drawing Units");
            Donotask.Content = EllaVioGV.Translate("Do not ask me again");
            OKButton1.Content = EllaVioGV.Translate("OK");
            CancelButton1.Content = EllaVioGV.Translate("Cancel");
            h7.Header = EllaVioGV.Translate("IFC file Units");
            this.IsMixedUnits.Content = EllaVioGV.Translate("Mixed Units");
            // The selected index is cast straight to IFCUnits, and the enum value is cast back to
            // an index, so this item order must follow the IFCUnits order.
            this.UnitsCombo.Items.Add("Meter");
            this.UnitsCombo.Items.Add("Centimeter");
            this.UnitsCombo.Items.Add("Millimeter");
            this.UnitsCombo.Items.Add("Foot");
            this.UnitsCombo.Items.Add("Inch");

            try
            {
                string v = "";
                int units;
                // The stored value is applied only when the read succeeds and parses as an
                // integer; otherwise the current global stays, and any exception is swallowed.
                if (GeneralUtils.ReadFromRegistry("Units", "IFCUnits", ref v) && int.TryParse(v, out units))
                {
                    EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)units;
                }
            }
            catch
            {

            }
            this.UnitsCombo.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The position in this list is the index stored under UNITS and passed to
            // SetUnitMultiplier.
            this.UnitsListBox.Items.Add("Meter [m]");
            this.UnitsListBox.Items.Add("Centimeter [cm]");
            this.UnitsListBox.Items.Add("Millimeter [mm]");
            this.UnitsListBox.Items.Add("Foot [ft]");
            this.UnitsListBox.Items.Add("Inch [in]");
            // The mixed-units option is offered only when the AutoCAD version type is PLAIN.
            if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLAIN)
            {
                this.IsMixedUnits.Visibility = System.Windows.Visibility.Collapsed;
            }

            try
            {

                string val = "";
                // A stored UNITS index wins; without one, the drawing units default to the IFC
                // units index. A non-numeric value throws in Convert.ToInt32 and the catch skips
                // the remaining reads.
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITS", ref val))
                {
                    this.UnitsListBox.SelectedIndex = System.Convert.ToInt32(val);
                }
                else
                {
                    this.UnitsListBox.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
                }


                val = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITSDONOTASK", ref val))
                {
                    // Only the exact string "YES" checks the box; any other value keeps its
                    // default.
                    if (val.Equals("YES"))
                        this.Donotask.IsChecked = true;
                }

                val = "";
                if (GeneralUtils.ReadFromRegistry("Settings", "IsMixedUnits", ref val))
                {
                    if (val.Equals("YES"))
                        this.IsMixedUnits.IsChecked = true;
                }
            }
            catch
            {
            }

        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            string doNotAsk = "NO";
            EllaVioCurrentGlobalVars.DonotaskAgain = false;
            if (this.Donotask.IsChecked == true)
            {
                EllaVioCurrentGlobalVars.DonotaskAgain = true;
                doNotAsk = "YES";
            }


            // The globals are set before the registry writes, so the MultiplierIndex written below
            // reflects this SetUnitMultiplier call.
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)this.UnitsCombo.SelectedIndex;


            EllaVioCurrentGlobalVars.SetUnitMultiplier(this.UnitsListBox.SelectedIndex);

            GeneralUtils.WriteToRegistry("Settings", "UNITS", this.UnitsListBox.SelectedIndex.ToString());
            GeneralUtils.WriteToRegistry("Settings", "UNITSDONOTASK", doNotAsk);
            GeneralUtils.WriteToRegistry("Settings", "UNITSMULTIPLIER", EllaVioCurrentGlobalVars.MultiplierIndex().ToString());
            GeneralUtils.WriteToRegistry("Units", "IFCUnits", this.UnitsCombo.SelectedIndex.ToString());


            OK = true;

            EllaVioCurrentGlobalVars._bUnitsSet = true;
            EllaVioCurrentGlobalVars.IsMixedUnits = false;
            // Mixed units are accepted only with Millimetre. For any other unit, a message is
            // shown and NO is stored, while the unit choices saved above still stand.
            if (this.IsMixedUnits.IsChecked == true)
            {
                if (EllaVioCurrentGlobalVars._IFCUnits != IFCUnits.Millimetre)
                {
                    GeneralUtils.DisplayMessage("Mixed mode can only be applied to Millimeter units");
                    GeneralUtils.WriteToRegistry("Settings", "IsMixedUnits", "NO");

                }
                else
                {
                    EllaVioCurrentGlobalVars.IsMixedUnits = true;
                    GeneralUtils.WriteToRegistry("Settings", "IsMixedUnits", "YES");
                }
            }
            else
            {
                GeneralUtils.WriteToRegistry("Settings", "IsMixedUnits", "NO");
                EllaVioCurrentGlobalVars.IsMixedUnits = false;
            }

            this.Close();
        }
        private void SetScale()
        {
            // Shows the multiplier from the most recent SetUnitMultiplier call.
            this.scalefactor.Text = EllaVioGV.Translate("Scale factor =") + EllaVioCurrentGlobalVars.UnitMultiplier().ToString();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UnitsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both handlers recompute from both controls, so the multiplier and the scale text
            // follow whichever selection changed last.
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
