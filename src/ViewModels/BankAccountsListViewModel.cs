/*
 * Manages the company's bank accounts through the collection held in FakturaModel.CompanyData, so
 * adds and removals change that shared data in place. New and Edit open BankAccountDetailView
 * modally, owned by the main window, and copy values into or out of the BankAccountDetailViewModel
 * it uses as DataContext. Only a confirmed dialog changes anything. Edit and Delete act on
 * CurrentBankAccount, while their CanExecute checks only that the command parameter is non-null.
 * Every change sets ModelChanged, and nothing here resets it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace FakturaMVVM.ViewModels
{
    public class BankAccountsListViewModel : BaseViewModel
    {
        #region BankAccount Commands
        private ICommand c_newAccountCommand;
        private ICommand c_editAccountCommand;
        private ICommand c_deleteAccountCommand;
        #endregion

        #region public properties

        /// <summary>
        /// False until the first confirmed add, edit or delete, then stays true for the life of
        /// this view-model.
        /// </summary>
        public bool ModelChanged
        {
            get;
            set;
        }
        private BankAccount currentBankAccount;
        /// <summary>
        /// Bound to the list's selected row. Tells the list when New makes the new account current,
        /// so Edit and Delete act on the row that is shown selected.
        /// </summary>
        public BankAccount CurrentBankAccount
        {
            get { return currentBankAccount; }
            set { currentBankAccount = value; OnPropertyChanged("CurrentBankAccount"); }
        }
        /// <summary>
        /// Returns the shared collection itself on each read, not a copy, so changes made here
        /// reach the company data and any bound list.
        /// </summary>
        public ObservableCollection<BankAccount> BankAccounts
        {
            get
            {
                return Models.FakturaModel.CompanyData.BankAccounts;
            }
        }

        #endregion

        /// <summary>
        /// Add new bank accounts to the company data
        /// </summary>
        public ICommand NewAccountCommand
        {
            get
            {
                if (c_newAccountCommand == null)
                {
                    c_newAccountCommand = new RelayCommand(
                        param =>
                        {
                            // The view supplies its own BankAccountDetailViewModel as DataContext;
                            // it is read back once the modal dialog returns.
                            BankAccountDetailView accountDetailView = new BankAccountDetailView();
                            accountDetailView.Owner = Application.Current.MainWindow;
                            accountDetailView.ShowDialog();

                            //Add the new bank account, if the dialog was confirmed
                            if (accountDetailView.DialogResult.Value)
                            {
                                // Read after ShowDialog has returned, so it holds the values the
                                // user confirmed.
                                BankAccountDetailViewModel acountDetailViewModel = accountDetailView.DataContext as BankAccountDetailViewModel;
                                // Name and Number are non-empty here, because Save could not run
                                // otherwise; for example, a BankName never typed arrives as null
                                // and is stored as empty text.
                                CurrentBankAccount = new BankAccount()
                                {
                                    Name = acountDetailViewModel.Name,
                                    // Bank name and sort code are optional and stored as empty text when untouched.
                                    BankName = acountDetailViewModel.BankName == null ? string.Empty : acountDetailViewModel.BankName,
                                    SortCode = acountDetailViewModel.SortCode == null ? string.Empty : acountDetailViewModel.SortCode,
                                    AccountNumber = acountDetailViewModel.Number,
                                    IsDefault = acountDetailViewModel.IsDefault
                                };
                                // Adding to the observable collection updates the bound list
                                // without a refresh.
                                BankAccounts.Add(CurrentBankAccount);
                                this.ModelChanged = true;
                            }

                        }, null);
                }
                return c_newAccountCommand;
            }
        }
        /// <summary>
        /// Handle bank account edit
        /// </summary>
        public ICommand EditAccountCommand
        {
            get
            {
                if (c_editAccountCommand == null)
                {
                    // CanExecute tests the parameter, while the body works on CurrentBankAccount.
                    c_editAccountCommand = new RelayCommand(
                        param =>
                        {
                            BankAccountDetailView accountDetailView = new BankAccountDetailView() { Owner = Application.Current.MainWindow };
                            // Each assignment runs the detail view-model's validation, so an
                            // account with an empty name opens with the error already shown and
                            // Save disabled.
                            BankAccountDetailViewModel accountDetailViewModel = accountDetailView.DataContext as BankAccountDetailViewModel;
                            accountDetailViewModel.Name = CurrentBankAccount.Name;
                            accountDetailViewModel.BankName = CurrentBankAccount.BankName;
                            accountDetailViewModel.SortCode = CurrentBankAccount.SortCode;
                            accountDetailViewModel.Number = CurrentBankAccount.AccountNumber;
                            accountDetailViewModel.IsDefault = CurrentBankAccount.IsDefault;
                            accountDetailView.ShowDialog();
                            //Update views
                            if (accountDetailView.DialogResult.Value)
                            {
                                // Values are copied back only on confirm; a cancelled dialog
                                // leaves the account untouched, because the dialog edited its own
                                // fields.
                                CurrentBankAccount.IsDefault = accountDetailViewModel.IsDefault;
                                CurrentBankAccount.Name = accountDetailViewModel.Name;
                                CurrentBankAccount.BankName = accountDetailViewModel.BankName;
                                CurrentBankAccount.SortCode = accountDetailViewModel.SortCode;
                                CurrentBankAccount.AccountNumber = accountDetailViewModel.Number;
                                // Refreshing the default view redraws the rows, so the edited
                                // account shows its new values in the list.
                                CollectionViewSource.GetDefaultView(BankAccounts).Refresh();
                                this.ModelChanged = true;
                            }

                        }, param => param != null);
                }
                return c_editAccountCommand;
            }
        }

        /// <summary>
        /// Handle bank account delete 
        /// </summary>
        public ICommand DeleteAccountCommand
        {
            get
            {
                if (c_deleteAccountCommand == null)
                {
                    c_deleteAccountCommand = new RelayCommand(param =>
                    {
                        // Removes CurrentBankAccount, not the parameter; ModelChanged is set
                        // whether or not Remove found the item.
                        BankAccounts.Remove(CurrentBankAccount);
                        this.ModelChanged = true;
                    },
                        param => param != null);
                }
                return c_deleteAccountCommand;
            }
        }
    }
}
