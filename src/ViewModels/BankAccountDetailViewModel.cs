/*
 * Backs a bank-account dialog with four text fields and a default flag. Each text setter records
 * an error through the base class's AddError when given null or empty text and clears it
 * otherwise, then stores the value anyway. SaveCommand closes the window passed as its parameter
 * with a positive DialogResult. It is enabled only when no errors are recorded and Name and Number
 * are non-empty. The list view-model fills these properties before showing the dialog and reads
 * them back after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System.Windows.Interactivity;
using Microsoft.Win32;

namespace FakturaMVVM.ViewModels
{
    class BankAccountDetailViewModel :BaseNotifyErrorViewModel
    {
        private ICommand c_saveCommand;
        #region Public Propertees
        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                isDefault = value;
                OnPropertyChanged("IsDefault");
            }
        }


        private string name;

        /// <summary>
        /// The error is recorded before the value is stored and the notification raised, so the
        /// error state is already current when bound controls refresh.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Name", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("Name");
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string bankName;

        /// <summary>
        /// Errors exist only after a set, so a BankName that was never set stays null and does not
        /// block Save; the list view-model turns that null into empty text.
        /// </summary>
        public string BankName
        {
            get { return bankName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("BankName", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("BankName");
                }

                bankName = value;
                OnPropertyChanged("BankName");
            }
        }

        private string sortCode;

        /// <summary>
        /// Same rule as BankName: empty text set here blocks Save through HasErrors, but a SortCode
        /// never set leaves no error.
        /// </summary>
        public string SortCode
        {
            get { return sortCode; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("SortCode", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("SortCode");
                }

                sortCode = value;
                OnPropertyChanged("SortCode");
            }
        }

        private string number;

        /// <summary>
        /// Besides the error check here, Save's CanExecute tests Number directly, because a field
        /// never set has no error to show in HasErrors.
        /// </summary>
        public string Number
        {
            get { return number; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Number", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("Number");
                }

                number = value;
                OnPropertyChanged("Number");
            }
        }

        #endregion
        #region BankAccount Commands
        /// <summary>
        /// Handle bank account saving
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Created on first read and reused after that.
                if (c_saveCommand == null)
                {
                    // The parameter is expected to be the dialog Window, and the DialogResult left
                    // on it is what the list view-model reads after ShowDialog returns.
                    c_saveCommand = new RelayCommand(
                        param =>
                        {
                            (param as Window).DialogResult = true; //close window dialog with positive result
                            (param as Window).Close();
                        },
                        param => (!this.HasErrors //no errors
                                  && !string.IsNullOrEmpty(Name) //name isn't empty
                                  && !string.IsNullOrEmpty(Number)) //number isn't empty
                        );
                }
                return c_saveCommand;
            }
        }
        #endregion
    }
}
