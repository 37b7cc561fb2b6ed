/*
 * A yes/no confirmation window: each button stores its answer in OK and closes, so callers read OK
 * after the window has closed.
 */
using System.Windows;

namespace EllaVio.Views
{
    /// <summary>
    ///     Interaction logic for MessageConfirmView.xaml
    /// </summary>
    public partial class MessageConfirmView
    {
        public bool OK { get; set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }
    }
}
