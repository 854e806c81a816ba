/*
 * Login window code-behind that hands out its password box's contents through the IPassword
 * interface.
 */
namespace FakturaMVVM.Views
{
    using FakturaMVVM.ViewModels;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class LoginView : Window, IPassword
    {
        public LoginView()
        {
            InitializeComponent();
        }

        public String ConfirmPassword
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }


        /// <summary>
        /// Reads and writes go straight to txtPassword's Password, so code holding this window as
        /// IPassword sees exactly what was typed.
        /// </summary>
        public String Password
        {
            get { return txtPassword.Password; }
            set { txtPassword.Password = value; }
        }
    }
}
