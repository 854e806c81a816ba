/*
 * WPF user control code-behind whose constructor just loads its XAML layout.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class DocumentSettingsUC : UserControl
    {
        public DocumentSettingsUC()
        {
            InitializeComponent();
        }
    }
}
