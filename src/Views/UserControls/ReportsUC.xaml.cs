/*
 * WPF user control code-behind; its constructor just loads the XAML.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class ReportsUC : UserControl
    {
        public ReportsUC()
        {
            InitializeComponent();
        }
    }
}
