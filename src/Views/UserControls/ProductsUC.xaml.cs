/*
 * WPF user control code-behind whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class ProductsUC : UserControl
    {
        public ProductsUC()
        {
            InitializeComponent();
        }
    }
}
