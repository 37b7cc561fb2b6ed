/*
 * Message dialog with a translated title, icon and close button.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using System.Windows;
using System.Windows.Media;

namespace IFCout_AS.Views
{
    // Interaction logic for MessageView.xaml

    public partial class MessageView : Window
    {
        /// <summary>
        /// Single-argument form: the message is passed through Translate before it is shown.
        /// </summary>
        public MessageView(string sMessage)
		{
			InitializeComponent();
            DisplayMessage(sMessage);
		}

		private void DisplayMessage(string sMessage)
		{
			this.Icon= (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
			this.Title = "[IFCout] " + EllaVioGV.Translate("Message");
			OKButton.Content = EllaVioGV.Translate("Close");	
			SetMessage(EllaVioGV.Translate(sMessage));
		}
		/// <summary>
		/// Two-argument form: the message is not translated, and title is appended straight after
		/// it with no separator; it is not used as the window title.
		/// </summary>
		public MessageView(string sMessage,string title)
		{
			InitializeComponent();
			this.Icon = (ImageSource)EllaVioGV.GetEmbeddedImage("IFCout_AS.Image.ifcout.png");
			this.Title = "[IFCout] " +  EllaVioGV.Translate("Message");
			OKButton.Content = EllaVioGV.Translate("Close");

			SetMessage(sMessage  + title);
		}
		
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
