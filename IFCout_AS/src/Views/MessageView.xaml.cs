/*
 * Displays a message in a window with an embedded icon, a fixed translated caption and a Close
 * button, and any message containing "error" in any letter case is also passed to
 * TerrainView.ReportError with EllaVioGV.Email.
 */
using IFCout_AS.HelperClasses;
using TorviRo.XDATAo1;
using System.Windows;
using System.Windows.Documents;

namespace IFCout_AS.Views
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : Window
    {
        public MessageView(string sMessage)
        {
            InitializeComponent();
            DisplayMessage(sMessage);
        }

        private void DisplayMessage(string sMessage)
        {
            this.Icon = EllaVioGV.GetEmbeddedImage(@"IFCout_AS.Image.ifcout.png") as System.Windows.Media.ImageSource;
            Title = "[IFCout] " + EllaVioGV.Translate("Message");
            OKButton.Content = EllaVioGV.Translate("Close");
            SetMessage(EllaVioGV.Translate(sMessage));
        }

        /// <summary>
        /// The window title stays the fixed translated caption; the second argument is appended to
        /// the message text instead.
        /// </summary>
        public MessageView(string sMessage, string title)
        {
            InitializeComponent();
            this.Icon = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png") as System.Windows.Media.ImageSource;
            Title = "[IFCout] " + EllaVioGV.Translate("Message");
            OKButton.Content = EllaVioGV.Translate("Close");
            SetMessage(sMessage + title);
        }

        private void SetMessage(string sMessage)
        {
            ((Paragraph)this.MessageEditBox.Document.Blocks.FirstBlock).LineHeight = 3;
            // Writing to the selection inserts the text at the caret of the still-empty box.
            MessageEditBox.Selection.Text = EllaVioGV.Translate(sMessage);
            //if sMessage has the world Error send a copy of the message

            if (sMessage.ToUpper().Contains("ERROR"))
            {
                // Reports the message as passed in, before translation.
                TerrainView velrenia = new TerrainView("", "", "IFCout-AS");
                velrenia.ReportError(sMessage, EllaVioGV.Email, "IFCout-AS");
            }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
