/*
 * Yes/no dialog: the confirm button sets OK to true and No sets it to false before closing.
 * Closing the window any other way leaves OK at its previous value, false by default.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using System.Windows;


namespace IFCout_AS.Views
{
    public partial class MessageConfirmView : Window
    {
        public bool OK { get; set; }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            this.Close();
        }
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }
    }
}
