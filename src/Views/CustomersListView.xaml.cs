/*
 * Window code-behind with no logic of its own; InitializeComponent loads the layout defined in its
 * XAML.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for CustomersListView.xaml
    /// </summary>
    public partial class CustomersListView : Window
    {
        public CustomersListView()
        {
            InitializeComponent();
        }
    }
}
