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
}
