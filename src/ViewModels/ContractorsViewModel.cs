/*
 * Shows the stored contractors in a filterable list and runs the create, edit and delete actions
 * for them. The constructor loads every contractor into an ObservableCollection and wraps it in a
 * CollectionViewSource for the view to bind to. New and Edit each open a modal ContractorView
 * backed by a ContractorDetailViewModel. They write to the model only when that dialog ends with
 * DialogResult true. Delete asks for confirmation and removes the contractor from the local list
 * only if the model reports success. Setting ContractorNameFilter reinstalls a case-insensitive
 * substring filter on the view.
 */
using System;
using System.Windows;
using System.Printing;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using FakturaMVVM.Properties;
using FakturaMVVM.Models;
using FakturaMVVM.Views;
using FakturaMVVM.Core;

namespace FakturaMVVM.ViewModels
{
    /// <summary>
    /// Contractors view model
    /// </summary>
    public class ContractorsViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Null in design mode. The commands and the filter use it through View without a null
        /// check.
        /// </summary>
        private CollectionViewSource collectionView;
        /// <summary>
        /// A null or empty filter shows every contractor.
        /// </summary>
        private string contractorNameFilter;
     
        ICommand c_newButtonClickCommand;
        ICommand c_editButtonClickCommand;
        ICommand c_deleteCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the contractors
        /// </summary>
        public ObservableCollection<Contractor> Contractors { get; set; }

        /// <summary>
        /// Gets or sets the collection view
        /// </summary>
        public CollectionViewSource CollectionView
        {
            get { return collectionView; }
            set
            {
                collectionView = value;
                OnPropertyChanged("CollectionView");
            }
        }

        /// <summary>
        /// Gets the edit command
        /// </summary>
        public ICommand EditButtonCommand 
        {
            get 
            {
                if (c_editButtonClickCommand == null) 
                {
                    // The parameter is the selected Contractor. The detail view model edits that
                    // same instance, so a saved edit changes the object already in the list.
                    c_editButtonClickCommand = new RelayCommand(
                        param =>  
                            {
                                ContractorDetailViewModel viewModel = new ContractorDetailViewModel(param as Contractor);
                                ContractorView view = new ContractorView() { DataContext = viewModel, Owner = Application.Current.MainWindow };
                                // ShowDialog blocks until the window closes. Only then is
                                // DialogResult read.
                                view.ShowDialog();

                                if (viewModel.DialogResult)
                                {
                                    FakturaModel.Current.Contractors.Update(viewModel.Contractor, true);
                                    // The list item was changed in place rather than replaced, so
                                    // the view is refreshed to re-run the filter against the
                                    // edited name.
                                    CollectionView.View.Refresh();
                                }
                            },
                            param => param != null );
                }

                return c_editButtonClickCommand;
            }

            set 
            {
                c_editButtonClickCommand = value;
            }
        }

        /// <summary>
        /// Gets the new contractor command
        /// </summary>
        public ICommand NewButtonClickCommand 
        {
            get 
            {
                if (c_newButtonClickCommand == null) 
                {
                    // Has no can-execute delegate, so it is always enabled.
                    c_newButtonClickCommand = new RelayCommand(
                        arg =>  
                            {
                                ContractorDetailViewModel viewModel = new ContractorDetailViewModel();
                                ContractorView view = new ContractorView() { DataContext = viewModel, Owner = Application.Current.MainWindow };
                                view.ShowDialog();

                                if (viewModel.DialogResult)
                                {
                                    FakturaModel.Current.Contractors.Add(viewModel.Contractor, true);
                                    // Index 0 puts the new contractor at the top of the list.
                                    this.Contractors.Insert(0, viewModel.Contractor);
                                }
                            });
                }

                return c_newButtonClickCommand;
            }
        }

        /// <summary>
        /// Gets the delete command
        /// </summary>
        public ICommand DeleteCommand 
        {
            get
            {
                if (c_deleteCommand == null)
                {
                    c_deleteCommand = new RelayCommand(
                       param => 
                           {
                               // Nothing happens unless the user answers Yes.
                               if (System.Windows.MessageBox.Show(MessageResources.DeleteSelectedCustomer, Resources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                               {
                                   Contractor contractor = param as Contractor;

                                   // If the model refuses the removal, the local list is left
                                   // unchanged and an explanation is shown.
                                   if (!FakturaModel.Current.Contractors.Remove(contractor, true))
                                   {                                       
                                       System.Windows.MessageBox.Show(MessageResources.CanNotDeleteCustomerBecauseIsConnectedWithExistingDocuments, Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                       return;
                                   }

                                   this.Contractors.Remove(contractor);

                                   System.Windows.Data.CollectionViewSource.GetDefaultView(this.Contractors).Refresh();
                               }
                           });
                }

                return c_deleteCommand;
            }
        }

        /// <summary>
        /// Gets or sets the customer name filter
        /// </summary>
        public string ContractorNameFilter
        {
            get { return contractorNameFilter; }
            set
            {
                contractorNameFilter = value;
                OnPropertyChanged("ContractorNameFilter");
                // Runs on every change, so the filter tracks each keystroke when bound that way.
                Filter();
            }
        }
       

        #endregion
        
        #region Constructor

        public ContractorsViewModel()
        {            
            if (!IsInDesignMode)
            {
                // Loaded once, when the view model is constructed.
                this.Contractors = FakturaModel.Current.Contractors.Load().ToObservableCollection(); 
                this.CollectionView = new CollectionViewSource();
                this.CollectionView.Source = this.Contractors;
            }
        }

        #endregion

        #region Private Methods

        private void Filter() 
        {
            // Assigning Filter makes the view re-evaluate every item. The lambda reads
            // ContractorNameFilter each time it runs, so it always uses the current text. Example:
            // with the filter "TRA", the name "Alpha Trade" gives an IndexOf result of 6, which is
            // at least 0, so the contractor is shown.
            CollectionView.View.Filter = e => 
                                      {
                                          bool exit = true;
                                          Contractor contractor = e as Contractor;

                                          if (!string.IsNullOrEmpty(this.ContractorNameFilter))
                                          {
                                              // Matches anywhere in FullName, ignoring case under
                                              // the invariant culture.
                                              exit = (contractor.FullName.IndexOf(this.ContractorNameFilter, StringComparison.InvariantCultureIgnoreCase) >= 0);
                                          }

                                          return exit;
                                      };
        }

        #endregion
    }
}
