/*
 * Simple message window that shows text in a rich text box and closes on OK. One constructor
 * translates the text first and the other shows it unchanged.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Documents;
using IFCoutCommon;

namespace IFCoutCommon
{
    public partial class MessageCommonView : Window
    {
        public MessageCommonView(string s)
        {
            InitializeComponent();
            Paragraph p = (MessageEditBox.Document.Blocks.FirstBlock as Paragraph);
            p.LineHeight = 3;
            MessageEditBox.Selection.Text = EllaVioGV.Translate(s);
            Icon = GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
        }
        /// <summary>
        /// The bool argument is never read; it only selects this overload, which skips translation.
        /// </summary>
        public MessageCommonView(string s,bool no)
        {
            InitializeComponent();
            Paragraph p = (MessageEditBox.Document.Blocks.FirstBlock as Paragraph);
            p.LineHeight = 3;
            MessageEditBox.Selection.Text = s;
            Icon = GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
        }
        /// <summary>
        /// Loads a manifest resource from this assembly as the window icon and returns null on any
        /// failure instead of throwing.
        /// </summary>
        private BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                return BitmapFrame.Create(
                System.Reflection.Assembly.GetExecutingAssembly().
                GetManifestResourceStream(name));
            }
            catch { return null; }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
