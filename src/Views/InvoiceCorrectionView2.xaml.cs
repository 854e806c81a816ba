/*
 * Window code-behind that hands callers both its XAML-defined flow document and the window itself
 * through IFlowDocument.
 */
using FakturaMVVM.Views.Interfaces;
using System.Windows;
using System.Windows.Documents;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for InvoiceCorrectionView2.xaml
    /// </summary>
    public partial class InvoiceCorrectionView2 : Window, IFlowDocument
    {
        /// <summary>
        /// Returns the FD element declared in the XAML, so callers get the document this window
        /// shows.
        /// </summary>
        public FlowDocument FlowDocument { get { return FD; } }

        public Window View
        {
            get { return this; }
        }

        public InvoiceCorrectionView2()
        {
            InitializeComponent();
        }
    }
}
