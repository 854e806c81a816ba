/*
 * Window that hands out its FlowDocument and itself through IFlowDocument, so callers holding only
 * that interface can reach both the document content and the window object.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Interfaces;
    using System.Windows.Documents;

    /// <summary>
    /// Interaction logic for InvoiceCorrectionView1.xaml
    /// </summary>
    public partial class InvoiceCorrectionView1 : Window, IFlowDocument
    {
        public InvoiceCorrectionView1()
        {
            InitializeComponent();
        }

        #region Interface implementation
        public FlowDocument FlowDocument => FD;

        public Window View => this;
        #endregion
    }
}
