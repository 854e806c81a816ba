/*
 * Window code-behind with no logic of its own; its behaviour is defined by the XAML that
 * InitializeComponent loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for NumerationSettingsView.xaml
    /// </summary>
    public partial class NumerationSettingsView : Window
    {
        public NumerationSettingsView()
        {
            InitializeComponent();
        }
    }
}
