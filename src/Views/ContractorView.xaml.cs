namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ContractorView.xaml
    /// </summary>
    public partial class ContractorView : Window
    {
        public ContractorView()
        {
            // Creates btnSave and the contractor text boxes declared in the XAML.
            InitializeComponent();
        }
    }
}
