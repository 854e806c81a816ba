/*
 * Manages the user list window: listing, adding, editing and deleting users, and the setting that
 * decides whether logging in is required. Users is the collection returned by
 * FakturaModel.Current.Users.GetUsers, so adding or removing here changes that collection
 * directly. ViewLoadedCommand must run first, because it captures the window used as owner for the
 * child user dialogs. Edit and new both open UserView with a UserViewModel. A new user is added
 * only after a true dialog result, while an edited user is changed in place by the child dialog.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.Utils;
using FakturaMVVM.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class UsersListViewModel : BaseViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<User> Users { get; set; }
        Window mainView;
        public User CurrentUser { get; set; }
        /// <summary>
        /// Null means the option has not been touched, so the getter falls back to
        /// Settings.Default.
        /// </summary>
        private bool? requireLogging;
        public bool? RequireLogging
        {
            get
            {
                 if (requireLogging == null)
                {
                    return Settings.Default.RequireLogging;
                }
                else
                {
                    return requireLogging;
                }
            }
            set
            {
                requireLogging = value;
            }
        }
        #region c_userLoadButton
        private ICommand c_viewLoadedCommand;
        public ICommand ViewLoadedCommand
        {
            // Created in the constructor; the view is expected to invoke it with itself as the
            // parameter.
            get { return c_viewLoadedCommand; }
            set { c_viewLoadedCommand = value; }
        }
        #endregion

        #region c_userEditButton
        private ICommand c_editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (c_editCommand == null)
                {
                    c_editCommand = new RelayCommand(param =>
                    {
                        User user = param as User;
                        UserViewModel newUser = new UserViewModel(user);
                        UserView userView = new UserView() { Owner = mainView };
                        // The view serves as the password source, and both boxes are prefilled
                        // with the current password so save is enabled at once.
                        IPassword ipasswd = userView as IPassword;
                        ipasswd.Password = user.Password;
                        ipasswd.ConfirmPassword = user.Password;
                        newUser.PasswordView = ipasswd;
                        userView.DataContext = newUser;
                        userView.ShowDialog();

                    }, param => param != null);
                }
                return c_editCommand;
            }
            set
            {
                c_editCommand = value;
            }
        }
        #endregion

        #region c_userNewButton
        private ICommand c_newUserCommand;
        public ICommand NewUserCommand
        {
            get
            {
                if (c_newUserCommand == null)
                {
                    c_newUserCommand = new RelayCommand(param =>
                    {
                        UserViewModel newUser = new UserViewModel();
                        UserView userView = new UserView() { Owner = mainView };
                        newUser.PasswordView = userView;
                        userView.DataContext = newUser;
                        userView.ShowDialog();
                        // Only a save that set DialogResult to true adds the user; cancelling
                        // leaves the collection unchanged.
                        if (userView.DialogResult.Value)
                        {
                            Users.Add(newUser.CurrentUser);
                        }

                    }, null);
                }
                return c_newUserCommand;
            }
            set
            {
                c_newUserCommand = value;
            }
        }
        #endregion

        #region c_userDeleteButton
        private ICommand c_deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (c_deleteCommand == null)
                {
                    c_deleteCommand = new RelayCommand(param =>
                    {
                        if (MessageBox.Show(MessageResources.AreYouSureToDeleteTheUser, FakturaMVVM.Properties.Resources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            User user = param as User;
                            if (user != null)
                            {
                                // Loads all documents and refuses the deletion if any of them
                                // refers to this user's ID.
                                if (FakturaModel.Current.Documents.Load().Where(s => s.UserID == user.ID).Count() > 0)
                                {
                                    MessageBox.Show(MessageResources.CanNotDeleteUserBecauseHeIsConnectedWithExistingDocuments, FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    return;
                                }
                                // If the deleted user was the default, the default flag moves to
                                // the logged-in user.
                                if (user.IsDefault)
                                {
                                    FakturaSettings.CurrentUser.IsDefault = true;
                                }
                                // The confirmation runs first, so answering No leaves everything
                                // as it was.
                                Users.Remove(user);
                            }
                        }
                    }, param =>
                    param != null &&
                    (param as User).ID != FakturaSettings.CurrentUser.ID &&
                    FakturaSettings.CurrentUser.Admin);
                }
                return c_deleteCommand;
            }
            set
            {
                c_deleteCommand = value;
            }
        }
        #endregion

        #region c_saveButton
        private ICommand c_saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    c_saveCommand = new RelayCommand(param =>
                    {
                        // Copies only the require-logging flag; the user edits have already been
                        // applied to the Users collection.
                        Settings.Default.RequireLogging = RequireLogging.Value;
                        (param as Window).DialogResult = true;
                        (param as Window).Close();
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

        /// <summary>
        /// Acts only when the value has changed. For example, if the setting is true and
        /// RequireLogging is false, it writes false, clears the current default user and marks the
        /// logged-in user as default.
        /// </summary>
        private void setDefaultUser()
        {
            if (Settings.Default.RequireLogging != RequireLogging.Value)
            {
                Settings.Default.RequireLogging = RequireLogging.Value;

                User defaultUser = Users.SingleOrDefault(s => s.IsDefault);
                if (defaultUser != null)
                {
                    defaultUser.IsDefault = false;
                }
                FakturaSettings.CurrentUser.IsDefault = true;
            }
        }


        #region Ctor
        public UsersListViewModel()
        {
            // In design mode the model is not queried, so Users stays null.
            if (!IsInDesignMode)
            {
                
                Users = FakturaModel.Current.Users.GetUsers;

            }
            c_viewLoadedCommand = new RelayCommand((arg) =>
                {
                    // Stores the window passed in for use as the owner of child dialogs.
                    mainView = (Window)arg;

                });
        }
        #endregion
    }
}
