/*
 * Window code-behind whose only work is loading its XAML layout when constructed.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class QuantityView : Window
    {
        public QuantityView()
        {
            InitializeComponent();
        }
    }
}
