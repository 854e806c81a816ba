using System.Windows;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Models;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for BankAccountDetailView.xaml
    /// </summary>
    public partial class BankAccountDetailView : Window
    {
        public BankAccountDetailView()
        {
            // Loads the layout and bindings from BankAccountDetailView.xaml, which creates the
            // BankAccountDetailViewModel that the caller reads back as DataContext.
            InitializeComponent();
        }
    }
}
