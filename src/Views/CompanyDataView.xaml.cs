namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CompanyDataView.xaml
    /// </summary>
    public partial class CompanyDataView : Window
    {
        public CompanyDataView()
        {
            // Loads the XAML layout; the named text boxes exist only after this call.
            InitializeComponent();
        }
    }
}
