/*
 * Backs the login dialog. The user name is validated as it is set, and the OK command checks the
 * entered name and password against the user list taken from the model when the view model is
 * created. On success the matched user becomes the application's current user and the dialog
 * closes with a true result. Otherwise a message is shown and both inputs are cleared. The
 * password is read from the window passed as the command parameter and is never held in this view
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System.Windows;

namespace FakturaMVVM.ViewModels
{
    public class LoginViewModel : BaseNotifyErrorViewModel
    {
        /// <summary>
        /// Taken once from the model when the view model is created.
        /// </summary>
        private ObservableCollection<User> Users = FakturaModel.Current.Users.GetUsers;

        public LoginViewModel() { }

        private string userName;
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                // An empty name records a validation error under the UserName key; any other value
                // clears it.
                if (string.IsNullOrEmpty(value))
                {
                    AddError("UserName", MessageResources.EnterUserName);
                }
                else
                {
                    RemoveError("UserName");
                }
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        private string message;
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }

        private ICommand inputCommand;
        public ICommand InputCommand
        {

            get
            {
                // Runs on input and clears any earlier error message.
                return inputCommand ?? (inputCommand = new RelayCommand(
                                                new Action<object>((param) =>
                                                {
                                                    Message = string.Empty;
                                                }), null));
            }
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(
                                                new Action<object>(
                                                    (param) =>
                                                    {
                                                        // The parameter must be the login window, and that
                                                        // window must implement IPassword, which supplies
                                                        // the typed password.
                                                        Window obj = param as Window;
                                                        IPassword objPassword = obj as IPassword;
                                                        if (string.IsNullOrEmpty(objPassword.Password))
                                                        {
                                                            Message = MessageResources.EnterPassword;
                                                            return;
                                                        }

                                                        // A match needs the same name, the same password and
                                                        // an active account; an inactive user with correct
                                                        // credentials fails the same way as a wrong
                                                        // password.
                                                        User user = Users.Where(s => s.Name == UserName && s.Password == objPassword.Password && s.IsActive).FirstOrDefault();
                                                        if (user != null)
                                                        {
                                                            FakturaSettings.CurrentUser = user;
                                                            obj.DialogResult = true;
                                                            obj.Close();
                                                        }
                                                        else
                                                        {
                                                            Message = MessageResources.WrongUserOrPassword;
                                                            // Clearing the name also records the empty-name
                                                            // validation error through the setter.
                                                            UserName = string.Empty;
                                                            objPassword.Password = string.Empty;
                                                        }
                                                    }
                                                 ), null));
            }
            set { okCommand = value; }
        }
    }
}
