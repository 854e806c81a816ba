/*
 * Window code-behind that implements IFlowDocument by returning its XAML element FD as the
 * document and itself as the view.
 */
using FakturaMVVM.Views.Interfaces;
using System.Windows;
using System.Windows.Documents;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for InvoiceView2.xaml
    /// </summary>
    public partial class InvoiceView2 : Window, IFlowDocument
    {
        public FlowDocument FlowDocument { get { return FD; } }

        public Window View
        {
            get { return this; }
        }

        /// <summary>
        /// InitializeComponent must run before FlowDocument is read, because FD is assigned while
        /// the XAML loads.
        /// </summary>
        public InvoiceView2()
        {
            InitializeComponent();
        }
    }
}
