/*
 * Runs the application's start and exit. OnStartup shows a loading window and switches to explicit
 * shutdown, then calls canRun, which closes that window, asks for company data and a first user
 * when their files are missing, and runs the trial check for unregistered copies. If that passes,
 * the culture override is applied and Logging sets the current user; success sets makeBackup and
 * opens MainView, and any failure calls Shutdown. OnExit stores the current user's ID and, when
 * makeBackup is set and manual backup is off, writes a dated backup.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using FakturaMVVM.Models;
using FakturaMVVM.Utils;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views;
using SnChck;
using MessageBox = System.Windows.MessageBox;

namespace FakturaMVVM
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created with the App so it can be shown at once in OnStartup; canRun closes it before
        /// any dialog appears.
        /// </summary>
        LoadingWindow loadingWindow = new LoadingWindow();
        /// <summary>
        /// Set true only after a successful start, so a start that is refused or cancelled leaves
        /// OnExit with no automatic backup to write.
        /// </summary>
        public static bool makeBackup;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            loadingWindow.Show();

            // Without this, closing the loading window or a setup dialog could end the app,
            // because no main window exists yet; the app ends only through the Shutdown calls
            // below.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            if (canRun())
            {
                // A binding's StringFormat formats with its element's Language, en-US unless set; once
                // the company's settings exist, every element defaults to the culture of its amounts.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(FakturaSettings.GetCultureInfo.IetfLanguageTag)));
                if (Logging())
                {
                    UiServices.WaitCursor();
                    makeBackup = true;
                    // The main window opens only here, once the start has succeeded.
                    new MainView().Show();
                }
                else
                {
                    makeBackup = false;
                    // A cancelled or failed login ends the app with makeBackup false, so OnExit
                    // skips the backup.
                    Current.Shutdown();
                }
            }
            else
            {
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Returns whether start-up may go on: only an accepted dialog leads to
        /// CompanyData.CreateNew and true, and a cancelled one stops canRun.
        /// </summary>
        private bool companyDataRun()
        {
            MessageBox.Show(FakturaMVVM.Properties.MessageResources.BeforeFirstStartProgramIsNecessaryToFillCompanyData, FakturaMVVM.Properties.MessageResources.Welcome, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            CompanyDataView companyData = new CompanyDataView { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            companyData.ShowDialog();

            if (companyData.DialogResult.Value)
            {
                FakturaModel.CompanyData.CreateNew();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the first user as an admin and the default user, with the admin check box
        /// disabled so that cannot be turned off in the dialog. Only on acceptance is the user
        /// added to the loaded collection and SaveChanges called; cancelling returns false and
        /// stops the start.
        /// </summary>
        private bool usersRun()
        {
            ObservableCollection<User> users = FakturaModel.Current.Users.GetUsers;

            MessageBox.Show(FakturaMVVM.Properties.MessageResources.EnterUserName, FakturaMVVM.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            UserViewModel user = new UserViewModel();
            user.IsAdmin = true;
            user.CurrentUser.IsDefault = true;
            UserView userView = new UserView { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // SaveCommand's CanExecute reads PasswordView, so it is handed in before DataContext.
            user.PasswordView = userView;
            userView.DataContext = user;
            userView.checkBoxAdmin.IsEnabled = false;
            userView.ShowDialog();

            if (userView.DialogResult.Value)
            {
                users.Add(user.CurrentUser);
                FakturaModel.Current.Users.SaveChanges();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Company data must come before users, and users before the trial check, because Trial's
        /// static constructor reads the first user. An expired trial ends the app through Shutdown
        /// inside CheckTrialVersion, which then returns false.
        /// </summary>
        private bool canRun()
        {
            // Closed first so the loading window does not sit over the welcome message and the
            // setup dialogs.
            loadingWindow.Close();
            bool can = true;
            if (!File.Exists(Path.Combine(FakturaSettings.AppPath, FakturaMVVM.Properties.Settings.Default.CompanyDataFileName)))
            {
                can = companyDataRun();
            }

            if (can && !File.Exists(Path.Combine(FakturaSettings.AppPath, FakturaMVVM.Properties.Settings.Default.UsersFileName)))
            {
                can = usersRun();
            }

            // Reading IsRegistered checks and caches the registration on first use; only
            // unregistered copies reach the trial check.
            if (can && !FakturaSettings.IsRegistered)
            {
                can = Trial.Current.CheckTrialVersion();
            }

            return can;
        }


        /// <summary>
        /// Runs on every shutdown, including one called during a refused start, which is why both
        /// the user and the backup are guarded.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            if (FakturaSettings.CurrentUser != null)
            {
                // Lets Logging pick the same user on the next start when login is not required.
                FakturaMVVM.Properties.Settings.Default.LastUserID = FakturaSettings.CurrentUser.ID;
                FakturaMVVM.Properties.Settings.Default.Save();
            }

            if (makeBackup && FakturaMVVM.Properties.Settings.Default.ManualBackup == false)
            {
                // The backup folder is named by today's date in the current culture's short date
                // format, slashes made dashes.
                FakturaMVVM.Utils.Backup.Create(Path.Combine(FakturaMVVM.Properties.Settings.Default.UserBackupPath, DateTime.Today.ToShortDateString().Replace('/', '-'), FakturaMVVM.Properties.Settings.Default.BackupFileName));
            }
        }

        /// <summary>
        /// Returns true once a user is chosen. With RequireLogging on, a dialog result of null or
        /// false fails. Otherwise the user whose ID equals LastUserID wins, and the first user is
        /// the fallback: with a saved ID of 3 and users 1 and 2, user 1 is chosen. An empty list
        /// leaves CurrentUser null but still returns true.
        /// </summary>
        private bool Logging()
        {
            bool? enter;
            if (FakturaMVVM.Properties.Settings.Default.RequireLogging)
            {
                LoginView loginView = new LoginView();
                loginView.ShowDialog();
                enter = loginView.DialogResult;
                if (enter == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                ObservableCollection<User> users = FakturaModel.Current.Users.GetUsers;

                User theDefaultUser = users.Where(s => s.ID == FakturaMVVM.Properties.Settings.Default.LastUserID).FirstOrDefault();
                if (theDefaultUser != null)
                {
                    FakturaSettings.CurrentUser = theDefaultUser;
                }
                else
                {
                    FakturaSettings.CurrentUser = users.FirstOrDefault();
                }
                return true;
            }
        }
    }
}
