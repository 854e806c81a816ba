using System.Windows;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Edits one user; the two password boxes reach the view model through IPassword.
    /// </summary>
    public partial class UserView : Window, IPassword
    {
        public UserView()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return txtPassword.Password; }
            set { txtPassword.Password = value; }
        }

        public string ConfirmPassword
        {
            get { return txtConfirmPassword.Password; }
            set { txtConfirmPassword.Password = value; }
        }
    }
}
