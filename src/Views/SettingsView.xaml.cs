/*
 * Settings window code-behind; InitializeComponent loads its XAML content.
 */
using System.Windows;

namespace FakturaMVVM.Views
{
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
