/*
 * A WPF dialog where the user picks the drawing units in a list box and the IFC file units in a
 * combo box, and sees the resulting scale factor. The constructor fills the combo box and restores
 * the IFC units from the registry into a shared global. On load, the list box is filled, and its
 * selection and the do-not-ask checkbox are restored. Each selection change pushes both choices
 * into the global unit state and refreshes the scale text. OK writes the choices back to the
 * registry and sets the flags before closing. Cancel writes nothing, but earlier selection changes
 * have already updated the globals.
 */
using IFCout_AS.HelperClasses;
using IFCout_AS.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for UnitsView.xaml
    /// </summary>
    public partial class UnitsView : Window
    {
        /// <summary>
        /// Stays false unless OKButton1_Click runs, so the caller can tell confirming apart from
        /// Cancel or closing the window.
        /// </summary>
        public bool OK = false;
        public UnitsView()
        {
            InitializeComponent();
            this.Icon = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            this.Title = "[IFCout-AS] " + EllaVioGV.Translate("Export Units");
            h1.Header = EllaVioGV.Translate("Drawing Units");
            Donotask.Content = EllaVioGV.Translate("Do not ask me again");
            OKButton1.Content = EllaVioGV.Translate("OK");
            CancelButton1.Content = EllaVioGV.Translate("Cancel");
            h7.Header = EllaVioGV.Translate("IFC file Units");
            // The combo index and IFCUnits are cast into each other, so position matters: index 2
            // is stored as (IFCUnits)2.
            UnitsCombo.Items.Add("Meter");
            UnitsCombo.Items.Add("Centimeter");
            UnitsCombo.Items.Add("Millimeter");
            UnitsCombo.Items.Add("Foot");
            UnitsCombo.Items.Add("Inch");
            // Any registry failure is swallowed, and a non-numeric value fails TryParse; both
            // leave the earlier global value in place.
            try
            {
                string units = "";
                if (GeneralUtils.ReadFromRegistry("Units", "IFCUnits", ref units))
                {
                    int iUnits = 0;
                    if (Int32.TryParse(units, out iUnits))
                    {
                        EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)iUnits;
                    }
                }
            }
            catch
            {
            }
            // This can raise UnitsCombo_SelectionChanged before Window_Loaded fills the list box,
            // so that handler would then read UnitsListBox.SelectedIndex as -1.
            UnitsCombo.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The order matches the combo box, because the fallback below reuses the IFC units
            // index as the drawing-units index.
            UnitsListBox.Items.Add("Meter [m]");
            UnitsListBox.Items.Add("Centimeter [cm]");
            UnitsListBox.Items.Add("Millimeter [mm]");
            UnitsListBox.Items.Add("Foot [ft]");
            UnitsListBox.Items.Add("Inch [in]");
            try
            {
                string units = "";                
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITS", ref units))
                {
                    // Convert.ToInt32 throws on non-numeric text, and the catch then also skips
                    // restoring the do-not-ask checkbox.
                    UnitsListBox.SelectedIndex = Convert.ToInt32(units);
                }
                else
                {
                    UnitsListBox.SelectedIndex = (int)EllaVioCurrentGlobalVars._IFCUnits;
                }
                string ck = "";

                if (GeneralUtils.ReadFromRegistry("Settings", "UNITSDONOTASK", ref ck))
                {                    
                    // Only the exact text "YES" checks the box; any other value leaves it as it
                    // is.
                    if (ck.Equals("YES"))
                    {                        
                        Donotask.IsChecked = true;
                    }
                }

            }
            catch
            {
            }
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            string ck = "NO";
            EllaVioCurrentGlobalVars.DonotaskAgain = false;
            if (Donotask.IsChecked.GetValueOrDefault()) {
                EllaVioCurrentGlobalVars.DonotaskAgain = true;
                ck = "YES";
            }          
            // This rebuilds the globals from the controls, so they match the final choice even if
            // no selection event fired.
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)UnitsCombo.SelectedIndex;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(UnitsListBox.SelectedIndex);
            GeneralUtils.WriteToRegistry("Settings", "UNITS", UnitsListBox.SelectedIndex.ToString());
            GeneralUtils.WriteToRegistry("Settings", "UNITSDONOTASK", ck);
            // This runs after SetUnitMultiplier, so the stored index reflects the list box choice
            // just applied.
            GeneralUtils.WriteToRegistry("Settings", "UNITSMULTIPLIER", EllaVioCurrentGlobalVars.MultiplierIndex().ToString());
            GeneralUtils.WriteToRegistry("Units", "IFCUnits", UnitsCombo.SelectedIndex.ToString());
            OK = true;
            EllaVioCurrentGlobalVars._bUnitsSet = true;
            Close();
        }
        private void SetScale()
        {
            scalefactor.Text = "Scale factor =" + EllaVioCurrentGlobalVars.UnitMultiplier().ToString();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This and the combo handler both set _IFCUnits before SetUnitMultiplier, so either change
        /// leaves the globals and the scale text matching both selections.
        /// </summary>
        private void UnitsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)UnitsCombo.SelectedIndex;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(UnitsListBox.SelectedIndex);
            SetScale();
        }

        private void UnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)UnitsCombo.SelectedIndex;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(UnitsListBox.SelectedIndex);
            SetScale();
        }
    }
}
