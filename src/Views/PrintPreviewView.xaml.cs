namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Documents;

    public partial class PrintPreviewView : Window
    {
        public PrintPreviewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first; otherwise PreviewD is still null when
        /// the document is assigned.
        /// </summary>
        public PrintPreviewView(FixedDocumentSequence document)
            : this()
        {
            PreviewD.Document = document;
        }
    }

    /// <summary>
    /// Stands beside PrintPreviewView rather than inside it, so its XAML can name it.
    /// </summary>
    public class MyDocumentViewer : System.Windows.Controls.DocumentViewer
    {
        /// <summary>
        /// The empty override makes the Print command do nothing in this viewer.
        /// </summary>
        protected override void OnPrintCommand()
        {
        }
    }
}
