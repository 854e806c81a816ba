/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class DocumentsUC : UserControl
    {
        public DocumentsUC()
        {
            InitializeComponent();
        }
    }
}
