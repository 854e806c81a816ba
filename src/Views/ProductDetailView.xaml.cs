/*
 * Product detail window code-behind; only the constructor is defined, and InitializeComponent
 * builds the whole UI from the matching XAML.
 */
using System.Windows;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views.UserControls;
using System.Windows.Controls;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for ProductDetailView.xaml
    /// </summary>
    public partial class ProductDetailView : Window
    {
        public ProductDetailView()
        {
            InitializeComponent();
        }
    }
}
