/*
 * Tax rates window code-behind with no logic of its own; the XAML that InitializeComponent loads
 * defines it.
 */
using System.Windows;
using System.Windows.Controls;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for TaxRatesView.xaml
    /// </summary>
    public partial class TaxRatesView : Window
    {
        public TaxRatesView()
        {
            InitializeComponent();
        }
    }
}
