/*
 * Code-behind for a WPF window that adds no behaviour beyond loading the layout declared in its
 * XAML.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DocumentSettingsView.xaml
    /// </summary>
    public partial class DocumentSettingsView : Window
    {
        public DocumentSettingsView()
        {
            InitializeComponent();
        }
    }
}
