/*
 * Product list window code-behind holding no logic; its content and behaviour come from the XAML
 * that InitializeComponent loads.
 */
using System.Windows;
using FakturaMVVM.ViewModels;
using System.Windows.Controls;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for ProductListView.xaml
    /// </summary>
    public partial class ProductListView : Window
    {
        public ProductListView()
        {
            InitializeComponent();
        }
    }
}
