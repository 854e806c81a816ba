/*
 * Drives the main window. It keeps the pages shown in the window's tab control, sends main menu
 * items to their dialogs by a string key, restores and stores the window's size and state, and
 * handles creation of a new invoice. The window reference arrives through MainViewLoadedCommand
 * and is then used as the owner of most dialogs. Tabs are created on demand and found again by
 * name, so each kind of tab appears at most once. A new invoice is saved with its items and then
 * inserted at the top of the open documents tab.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Models;
using FakturaMVVM.Views.UserControls;
using FakturaMVVM.Views;
using System.Windows.Threading;
using FakturaMVVM.Properties;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using FakturaMVVM.Core;
using FakturaMVVM.Models.Components;

namespace FakturaMVVM.ViewModels
{
    public class MainViewModel :  BaseViewModel
    {
        private MainView      m_mainWindow;
        private ObservableCollection<TabItem> _tabItems;
        /// <summary>
        /// Null until the first read of UsersEnabled, which then caches the current user's Admin
        /// flag; it is set again after a user change.
        /// </summary>
        private bool? userEnabled;

        private ICommand c_menuItemCommand;
        private ICommand c_mainViewLoadedCommand;
        private ICommand c_closedWindowCommand;
        private ICommand c_newInvoiceCommand;
        private ICommand _addNewTabCommand;
        private ICommand _closeTabCommand;

        public ObservableCollection<TabItem> TabItems
        {
            get { return _tabItems; }
            set
            {
                if (_tabItems == value)
                    return;
                _tabItems = value;
                OnPropertyChanged("TabItems");
            }
        }
     
        public bool? UsersEnabled
        {
            get
            {
                // Needs FakturaSettings.CurrentUser to be set before the first read.
                if (!userEnabled.HasValue)
                    userEnabled = FakturaSettings.CurrentUser.Admin;                  
                return userEnabled;
            }
            set
            {
                userEnabled = value;
                OnPropertyChanged("UsersEnabled");
            }
        }

        public ICommand ShowMenuItemCommand
        {
            get
            {
                if (c_menuItemCommand == null)
                {
                    // The argument must be a string menu key; showMainMenuItem ignores keys it
                    // does not know.
                    c_menuItemCommand = new RelayCommand(new Action<object>((arg) =>
                    {
                        UiServices.WaitCursor();
                        showMainMenuItem(((string)arg));
                    }), null);

                }
                return c_menuItemCommand;
            }
        }

        public ICommand MainViewLoadedCommand
        {
            get
            {
                if (c_mainViewLoadedCommand == null)
                {
                    c_mainViewLoadedCommand = new RelayCommand(new Action<object>((arg) =>
                    {
                        // Keeps the window so later dialogs can take it as their owner, then
                        // restores the saved state and size.
                        m_mainWindow = (MainView)arg;
                        m_mainWindow.WindowState = (WindowState)Settings.Default.MainWindow_WindowState;
                        m_mainWindow.Height = Settings.Default.MainWindow_Height;
                        m_mainWindow.Width = Settings.Default.MainWindow_Width;
                    }), null);
                }

                return c_mainViewLoadedCommand;
            }
        }

        public ICommand ClosedCommand
        {
            get
            {
                if (c_closedWindowCommand == null)
                {
                    c_closedWindowCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        Window window = (Window)param;
                        // A minimized window leaves the previously stored values untouched, so a
                        // minimized state is never stored here.
                        if (window.WindowState != WindowState.Minimized)
                        {
                            Settings.Default.MainWindow_WindowState = (int)window.WindowState;
                            Settings.Default.MainWindow_Height = window.Height;
                            Settings.Default.MainWindow_Width = window.Width;
                        }

                    }), null);
                }
                return c_closedWindowCommand;
            }
        }

        public ICommand NewInvoiceCommand
        {
            get
            {
                if (c_newInvoiceCommand == null)
                {
                    c_newInvoiceCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        // Creation stops with a notice when FakturaSettings.CanRun is false.
                        if (!FakturaSettings.CanRun)
                        {
                            MessageBox.Show("Sorry. Trial version expired and you can't create new Invoices. Please register if you still want use program.", Properties.Resources.Message,
                                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }
                        DocumentDetailViewModel viewModel = new DocumentDetailViewModel(new Invoice());
                        DocumentDetailView view = new DocumentDetailView();
                        view.DataContext = viewModel;
                        view.Owner = App.Current.MainWindow;
                        view.ShowDialog();
                        // Only a confirmed dialog saves. The document is added first and its ID is
                        // then copied onto each item, and the items are committed with one
                        // SaveChanges call.
                        if (view.DialogResult.Value)
                        {
                            Document document = viewModel.Document;
                            FakturaModel.Current.Documents.Add(document, true);

                            foreach (var item in viewModel.DocumentItems)
                            {
                                item.DocumentID = document.ID;
                                FakturaModel.Current.DocumentItems.Add(item);
                            }
                            FakturaModel.Current.DocumentItems.SaveChanges();

                            // Only a tab hosting DocumentsUC receives the new document; tabs are
                            // unique by name, so the print dialog opens at most once.
                            foreach (TabItem tab in TabItems)
                            {
                                //dodanie dokumentu do kolekcji dokumentów (display u gorze tabcontrol)
                                DocumentsUC documents = tab.Content as DocumentsUC;
                                if (documents != null)
                                {
                                    DocumentsViewModel docViewModel = documents.DataContext as DocumentsViewModel;
                                    // The contractor name is filled in before the insert so the
                                    // new top row shows it.
                                    document.ContractorName = FakturaModel.Current.Contractors.Load(document.ContractorID).SingleOrDefault().FullName;
                                    docViewModel.DocumentCollection.Insert(0, viewModel.Document);
                                    if (FakturaSettings.GlobalSettings.PrintDocumentAfterWrite)
                                    {
                                        //wydruk
                                        PrintDialogView obj = new PrintDialogView(document);
                                        obj.ShowDialog();
                                    }
                                }
                            }
                        }
                    }), null);
                }
                return c_newInvoiceCommand;
            }
        }

        public ICommand AddNewTabCommand
        {
            get
            {
                return _addNewTabCommand ?? (_addNewTabCommand = new RelayCommand(new Action<object>((param) =>
                {
                    // Tab names are the keys passed to createNewTabPages, so an existing tab is
                    // reused instead of duplicated.
                    TabItem item = TabItems.Where(s => s.Name == (string)param).SingleOrDefault();
                    if (item == null)
                    {
                        item = createNewTabPages((string)param);
                    }
                    // A tab just added is not on screen yet, so Focus alone does not select it.
                    item.IsSelected = true;
                    item.Focus();
                }), null));
            }
        }

        public ICommand CloseTabCommand
        {
            get
            {
                return _closeTabCommand ?? (_closeTabCommand = new RelayCommand(new Action<object>((t) =>
                {
                    // A parameter that is not a TabItem removes nothing.
                    TabItems.Remove(t as TabItem);
                }), null));
            }
        }


        /// <summary>
        /// Runs once, before the first MainViewModel is created, and makes the application exit
        /// when its main window closes.
        /// </summary>
        static MainViewModel()
        {
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }


        public MainViewModel()
        {

            // In the designer no settings are read and no tabs are built.
            if (!IsInDesignMode)
            {
                FakturaSettings.MainWindowTitle();
                // The field is assigned directly, so no notification is raised; it must exist
                // before the documents tab is added to it.
                _tabItems = new ObservableCollection<TabItem>();
                createNewTabPages("documents");
            }
        }

        /// <summary>
        /// Opens the dialog for a menu key; keys not listed do nothing. Dialogs that edit model
        /// data decide afterwards whether their changes are saved.
        /// </summary>
        private void showMainMenuItem(string itemName)
        {
            if (itemName == "Użytkownicy")
            {
                UsersListView obj = new UsersListView();
                obj.Owner = m_mainWindow;
                obj.ShowDialog();
                // OK saves user changes; any other result reloads the users and drops edits made
                // in the dialog.
                if (obj.DialogResult.Value)
                {
                    FakturaModel.Current.Users.SaveChanges();
                }
                else
                    FakturaModel.Current.Users.Reload();
            }
            else if (itemName == "DaneFirmy")
            {
                CompanyDataView dataView = new CompanyDataView();
                dataView.Owner = m_mainWindow;
                dataView.ShowDialog();
                if (dataView.DialogResult.Value)
                {
                    FakturaModel.CompanyData.SaveChanges();
                }
            }
            else if (itemName == "Ustawienia")
            {
                SettingsView objSettings = new SettingsView();
                objSettings.Owner = m_mainWindow;
                objSettings.ShowDialog();
            }
            else if (itemName == "UstawieniaDokumentu")
            {
                DocumentSettingsView view = new DocumentSettingsView();
                view.Owner = App.Current.MainWindow;
                view.ShowDialog();
            }
            else if (itemName == "RachunkiBankowe")
            {
                BankAccountsView accounts = new BankAccountsView();
                accounts.Owner = m_mainWindow;
                accounts.ShowDialog();
                // Saves according to the dialog view model's ModelChanged flag rather than the
                // dialog result.
                if ((accounts.DataContext as BankAccountsListViewModel).ModelChanged)
                {
                    FakturaModel.CompanyData.SaveChanges();
                }

            }
            else if (itemName == "Numeracja")
            {
                NumerationSettingsView view = new NumerationSettingsView();
                view.Owner = m_mainWindow;
                view.ShowDialog();
            }
            else if (itemName == "About")
            {
                AboutView view = new AboutView();
                view.Owner = m_mainWindow;
                view.ShowDialog();
            }

            else if (itemName == "Backup")
            {
                BackupView view = new BackupView();

                view.ShowDialog();
            }
            else if (itemName == "ChangeUser")
            {
                LoginView view = new LoginView();
                view.ShowDialog();

                // After a successful login the admin flag and the window title are refreshed for
                // the new user.
                if (view.DialogResult.Value)
                {
                    UsersEnabled = FakturaSettings.CurrentUser.Admin;
                    FakturaSettings.MainWindowTitle();
                }
            }
            else if (itemName == "TaxRates")
            {
                TaxRatesView view = new TaxRatesView();
                view.Owner = m_mainWindow;
                view.ShowDialog();
            }
            else if (itemName == "Activate")
            {
                if (FakturaSettings.IsRegistered)
                {
                    MessageBox.Show("Product is already activated. Thank You!", Properties.Resources.Message,
                                     MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    RegisterView regView = new RegisterView();
                    regView.Owner = m_mainWindow;
                    regView.ShowDialog();
                }
            }
            else if (itemName == "Exit")
            {
                App.Current.Shutdown();
            }
        }

        /// <summary>
        /// Builds the tab for a known key, adds it to TabItems and returns it; an unknown key
        /// throws ApplicationException and adds nothing.
        /// </summary>
        private TabItem createNewTabPages(string name)
        {
            TabItem item = new TabItem();
            // The tab itself binds to this view model; of the hosted controls, only the products
            // control is given its own view model here.
            item.DataContext = this;
            if (name == "documents")
            {
                DocumentsUC control = new DocumentsUC();
                // The name doubles as the lookup key used by AddNewTabCommand.
                item.Name = "documents";
                item.Header = Properties.Resources.Invoices;
                item.Content = control;
                TabItems.Add(item);
            }
            else if (name == "products")
            {

                ProductsUC control = new ProductsUC();
                item.Name = "products";
                item.Header = Properties.Resources.Products;
                item.Content = control;
                control.DataContext = new ProductViewModel();
                TabItems.Add(item);

            }
            else if (name == "categories")
            {
                CategoriesUC control = new CategoriesUC();
                item.Name = "categories";
                item.Header = Properties.Resources.Categories;
                item.Content = control;
                TabItems.Add(item);

            }
            else if (name == "contractors")
            {
                ContractorsUC control = new ContractorsUC();
                item.Name = "contractors";
                item.Header = Properties.Resources.Customers;
                item.Content = control;
                TabItems.Add(item);

            }
            else if (name == "reports")
            {

                ReportsUC control = new ReportsUC();
                item.Name = "reports";
                item.Header = Properties.Resources.Reports;
                item.Content = control;
                TabItems.Add(item);

            }
            else
            {
                throw new System.ApplicationException("Tab page doesn't exist");
            }
            return item;
        }
    }
}
