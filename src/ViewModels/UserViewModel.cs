/*
 * Backs the dialog for creating or editing one user. Edits go to separate FullName, Name and
 * IsAdmin properties, and the password comes from the view through IPassword. CurrentUser is
 * therefore changed only when SaveCommand succeeds. PasswordView must be assigned before
 * SaveCommand's can-execute check runs, because that check reads both password fields. If the
 * password and its confirmation differ, ErrorBrush turns red and the dialog stays open.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FakturaMVVM.ViewModels
{
    public class UserViewModel : BaseViewModel
    {
        #region Fields
        private ICommand c_saveCommand;
        private User currentUser;
        private string m_fullName;
        private string m_name;
        private string m_password;
        private bool m_isAdmin;
        private Brush errorBrush;
        #endregion

        #region Properties
        
        /// <summary>
        /// The view's password boxes. SaveCommand reads both the password and its confirmation from
        /// here.
        /// </summary>
        public IPassword PasswordView { get; set; }

        public User CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                OnPropertyChanged("CurrentUser");
            }
        }
        public string FullName
        {
            get
            {
                return m_fullName;
            }
            set
            {
                m_fullName = value;
                OnPropertyChanged("FullName");
            }
        }
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Copied from the user by the edit constructor, but SaveCommand takes the password from
        /// PasswordView instead.
        /// </summary>
        public string Password
        {
            get
            {
                return m_password;
            }
            set
            {
                m_password = value;
                OnPropertyChanged("Password");
            }
        }
        public bool IsAdmin
        {
            get
            {
                return m_isAdmin;
            }
            set
            {
                m_isAdmin = value;
                OnPropertyChanged("IsAdmin");
            }
        }
        /// <summary>
        /// False when the dialog edits the logged-in user, so that user cannot change their own
        /// admin flag; the check compares IDs.
        /// </summary>
        public bool IsAdminEnabled
        {
            get
            {
                return !(FakturaSettings.CurrentUser.ID == currentUser.ID);
            }
        }
        public Brush ErrorBrush
        {
            get
            {
                return errorBrush;
            }
            set
            {
                errorBrush = value;
                OnPropertyChanged("ErrorBrush");
            }
        }
        #endregion

        #region Commands
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    c_saveCommand = new RelayCommand(param =>
                    {
                        // Ordinal string equality; on a match every edited field is copied onto
                        // CurrentUser at once.
                        if (PasswordView.Password == PasswordView.ConfirmPassword)
                        {
                            CurrentUser.FullName = FullName;
                            CurrentUser.Name = Name;
                            CurrentUser.Admin = IsAdmin;
                            CurrentUser.Password = PasswordView.Password;
                            (param as Window).DialogResult = true;
                            (param as Window).Close();
                        }
                        else
                        {
                            // The dialog stays open and CurrentUser is left untouched.
                            ErrorBrush = Brushes.Red;
                        }

                    }, param =>
                    {
                        // Save is enabled only when the full name, name, password and confirmation
                        // are all non-empty.
                        if(!string.IsNullOrEmpty(FullName) &&
                            !string.IsNullOrEmpty(Name) &&
                            !string.IsNullOrEmpty(PasswordView.Password) &&
                            !string.IsNullOrEmpty(PasswordView.ConfirmPassword))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                }
                return c_saveCommand;
            }
            set
            {
                c_saveCommand = value;
            }
        }
        #endregion


        public UserViewModel()
        {
            // A new blank user; the empty fields keep SaveCommand disabled until they are filled.
            CurrentUser = new User();
        }
        /// <summary>
        /// The edit fields start from the user's values, while the user object itself is not
        /// changed until save.
        /// </summary>
        public UserViewModel(User user)
        {
            CurrentUser = user;
            FullName = user.FullName;
            Name = user.Name;
            Password = user.Password;
            IsAdmin = user.Admin;
        }
    }
}
