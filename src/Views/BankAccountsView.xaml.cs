/*
 * Code-behind for a WPF window whose content and behaviour come entirely from its XAML markup.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BankAccountsView.xaml
    /// </summary>
    public partial class BankAccountsView : Window
    {
        public BankAccountsView()
        {
            InitializeComponent();
        }
    }
}
