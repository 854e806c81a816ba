/*
 * WPF user control code-behind; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class CategoriesUC : UserControl
    {
        public CategoriesUC()
        {
            InitializeComponent();
        }
    }
}
