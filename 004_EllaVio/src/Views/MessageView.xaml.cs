/*
 * A message window shows one text with the product icon and a translated title and Close button.
 */
using System.Windows;
using System.Windows.Media;
using EllaVio.HelperClasses;

namespace EllaVio.Views
{
    /// <summary>
    ///     Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView
    {
        public MessageView(string sMessage)
        {
            InitializeComponent();

            DisplayMessage(sMessage);
        }

        /// <summary>
        /// Both constructors call this after InitializeComponent, because it sets named controls
        /// such as OKButton.
        /// </summary>
        private void DisplayMessage(string sMessage)
        {
            Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            Title = "[IFCout] " + EllaVioGV.Translate("Message");
            OKButton.Content = EllaVioGV.Translate("Close");

            // The message goes through Translate here, so callers pass the untranslated text.
            SetMessage(EllaVioGV.Translate(sMessage));
        }

        public MessageView(string sMessage, string title)
        {
            InitializeComponent();

            DisplayMessage(sMessage);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
