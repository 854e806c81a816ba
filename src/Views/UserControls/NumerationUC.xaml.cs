/*
 * WPF user control code-behind; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class NumerationUC : UserControl
    {
        public NumerationUC()
        {
            InitializeComponent();
        }
    }
}
