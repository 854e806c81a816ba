/*
 * Window code-behind whose constructor only loads the XAML markup, adding no code logic.
 */
namespace FakturaMVVM.Views
{
    using FakturaMVVM.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RegisterView : Window
    {
        public RegisterView()
        {
            InitializeComponent();
        }
    }
}
