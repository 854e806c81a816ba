/*
 * Window code-behind that only loads its XAML layout when constructed.
 */
namespace FakturaMVVM.Views
{
    using System.Windows;

    public partial class UsersListView : Window
    {
        public UsersListView()
        {
            InitializeComponent();
        }
    }
}
