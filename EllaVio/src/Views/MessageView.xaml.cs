/*
 * Shows a translated message in a window with a single Close button. Both constructors go through
 * DisplayMessage, which sets the icon, title and button text and then hands the message to
 * SetMessage. If the text contains "ERROR", SetMessage also passes it on to ReportError.
 */
using System.Windows;
using EllaVio.HelperClasses;

namespace EllaVio.Views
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
          
            Icon = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png"); ;
            Title = "[IFCout] " + EllaVioGV.Translate("Message");
            OKButton.Content = EllaVioGV.Translate("Close");
            SetMessage(EllaVioGV.Translate(sMessage));
        }
        public MessageView(string sMessage, string title)
        {
            InitializeComponent();
            DisplayMessage(sMessage);

        }

        private void SetMessage(string sMessage)
        {
            var p = MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph;
            p.LineHeight = 3;
            // The text arrives here already translated by DisplayMessage and goes through
            // Translate once more before it is shown.
            MessageEditBox.Selection.Text = EllaVioGV.Translate(sMessage);

            // The check ignores case, so "Error" and "error" also trigger the report.
            if (sMessage.ToUpper().Contains("ERROR"))
            {
                var utils = new TorviRo.XDATAo1.TerrainView("", "", "IFCout");
                utils.ReportError(sMessage, EllaVioGV.Email, "IFCout");
            }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
