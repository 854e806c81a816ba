/*
 * WPF window whose code-behind only loads the layout and bindings declared in its XAML markup.
 */
using System.Windows;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for DocumentNumerationView.xaml
    /// </summary>
    public partial class DocumentNumerationView : Window
    {
        public DocumentNumerationView()
        {
            InitializeComponent();
        }

    }
}
