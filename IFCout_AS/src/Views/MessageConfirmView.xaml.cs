/*
 * Modal yes/no prompt: the constructor puts the message into a rich text box, and the Yes or No
 * handler stores the answer in OK before closing, so callers read OK after ShowDialog.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using IFCout_AS.HelperClasses;

namespace IFCout_AS.Views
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
            this.Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
            Title = "[IFCout-AS " + EllaVioGV.AppType + "Message";

            OKButton.Content = "Yes";
            NoButton.Content = "No";
            (MessageEditBox.Document.Blocks.FirstBlock as Paragraph).LineHeight = 3;
            // Replaces the empty selection at the start of the document with the message, so it
            // takes the reduced line height.
            MessageEditBox.Selection.Text = sMessage;
            


        }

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
