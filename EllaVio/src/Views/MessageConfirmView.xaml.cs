/*
 * Shows a message in a modal Yes/No window and records the answer in OK: Yes sets it true, No sets
 * it false, and both close the window, so the caller reads OK once the window has closed. If the
 * window is closed any other way, OK keeps its default of false.
 */
using System.Windows;
using EllaVio.HelperClasses;

namespace EllaVio.Views
{
    /// <summary>
    /// Interaction logic for MessageConfirmView.xaml
    /// </summary>
    public partial class MessageConfirmView : Window
    {
        public bool OK { get; set; }

        public MessageConfirmView(string sMessage)
        {
            InitializeComponent();
            Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png"); ;
            Title = "[IFCout "+EllaVioGV.AppType + "Message";
            OKButton.Content = "Yes";
            NoButton.Content = "No";
            // The cast assumes the first block is a Paragraph; the small line height tightens the
            // spacing, and writing to Selection.Text inserts the message at the caret.
            var p = MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph;
            p.LineHeight = 3;
            MessageEditBox.Selection.Text = sMessage;
        }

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
