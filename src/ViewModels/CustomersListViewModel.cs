/*
 * Reuses the contractor list for picking a customer. SelectCommand remembers the chosen contractor
 * in a private property, then closes the window with DialogResult true.
 */
using System.Windows.Input;
using System.Windows;

using FakturaMVVM.Core;
using FakturaMVVM.Models;

namespace FakturaMVVM.ViewModels
{
    /// <summary>
    /// Customer list view model
    /// </summary>
    public class CustomersListViewModel : ContractorsViewModel
    {
        #region Fields

        private ICommand c_selectCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the selected contractor
        /// </summary>
        private Contractor Contractor { get; set; }

        /// <summary>
        /// Gets the select contractor command
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                if (c_selectCommand == null)
                {
                    c_selectCommand = new RelayCommand(
                        param =>
                        {
                            // The parameter must be an object array: element 0 is the Contractor
                            // and element 1 is the window to close.
                            object[] container = param as object[];
                            this.Contractor = container[0] as Contractor;

                            Window w = container[1] as Window;
                            w.DialogResult = true;
                            w.Close();
                        });
                }

                return c_selectCommand;
            }
        }

        #endregion

    }
}
