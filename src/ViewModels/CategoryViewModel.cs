/*
 * Shows categories loaded from FakturaModel.Current.Categories into its own observable collection,
 * which is filled only outside design mode. Each change is applied to the store, with true as the
 * second argument, and to this collection. New and Edit open CategoryView modally over a
 * CategoryDetailViewModel and act only when its DialogResult is true. New adds a fresh category to
 * both. Edit updates the store for a category already edited in place. Delete asks for
 * confirmation, then removes the category from both.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.Views;

namespace FakturaMVVM.ViewModels
{
    public class CategoryViewModel : BaseViewModel
    {
       
        #region Private members
        private ICommand c_newCommand;
        private ICommand c_editCommand;
        private ICommand c_deleteCommand;
        /// <summary>
        /// A separate collection built from Load(), not shared with the store, which is why each
        /// change is applied to both.
        /// </summary>
        private ObservableCollection<Category> m_categories;
        /// <summary>
        /// The selected category; Edit works on it, while Delete uses its command parameter.
        /// </summary>
        private Category m_CurrentCateogory;
        #endregion


        #region Public Propertees
        public ObservableCollection<Category> Categories
        {
            get { return m_categories; }
            set { m_categories = value;
            OnPropertyChanged("Categories");
            }
        }

        public Category CurrentCategory
        {
            get { return m_CurrentCateogory; }
            set { m_CurrentCateogory = value;
            OnPropertyChanged("CurrentCategory");
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Add new categories to the database
        /// </summary>
        public ICommand NewCategoryCommand
        {
            get
            {
                if (c_newCommand == null)
                {
                    c_newCommand = new RelayCommand(
                        arg =>
                        {
                            // The parameterless constructor starts a new Category with ID 0, so a
                            // cancelled dialog leaves nothing to restore.
                            CategoryDetailViewModel categoryViewModel = new CategoryDetailViewModel();
                            // The parameter must be the owning Window or null; the direct cast
                            // throws on any other type.
                            CategoryView categoryDetailWindow = new CategoryView()
                            {
                                DataContext = categoryViewModel,
                                Owner = (Window)arg
                            };
                        
                            categoryDetailWindow.ShowDialog();

                            if (categoryViewModel.DialogResult) //check the dialog result
                            {
                                // The same Category object is stored and then added to the shown
                                // list.
                                FakturaModel.Current.Categories.Add(categoryViewModel.Category,true);
                                Categories.Add(categoryViewModel.Category);
                                // Refresh rebuilds the default view over the collection.
                                CollectionViewSource.GetDefaultView(Categories).Refresh();
                            }

                        }, null);

                }
                return c_newCommand;
            }
        }
        /// <summary>
        ///  Handle category edit
        /// </summary> 
        public ICommand EditCategoryCommand
        {
            get
            {
                // Unlike the other commands, a new RelayCommand is built on every read instead of
                // being reused from the field.
                c_editCommand = new RelayCommand(
                    arg =>
                        {
                            // The dialog edits CurrentCategory itself; on cancel, the detail
                            // view-model's ClosedCommand reloads the stored values into it.
                            CategoryDetailViewModel categoryViewModel = new CategoryDetailViewModel(this.CurrentCategory);
                            CategoryView categoryDetailWindow = new CategoryView()
                            {
                                DataContext = categoryViewModel,
                                Owner = Application.Current.MainWindow
                            };
                            categoryDetailWindow.ShowDialog();
                            if (categoryViewModel.DialogResult)
                            {
                                // The store is updated with the object already changed in the
                                // dialog; Refresh makes the list show the new values.
                                FakturaModel.Current.Categories.Update(categoryViewModel.Category,true);
                                CollectionViewSource.GetDefaultView(Categories).Refresh();
                            }//end if
                        },
                        param => (this.CurrentCategory != null)
                    );
                return c_editCommand;
            }
        }
        /// <summary>
        /// Handle delete actions for categories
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
                            // Uses the WPF MessageBox; only Yes goes on to delete.
                            if (MessageBox.Show(MessageResources.DeleteSelectedCategory, Resources.Message,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                // A parameter that is not a Category becomes null here; the delete
                                // uses the parameter, not CurrentCategory.
                                Category category = param as Category;
                                //Update the database and refersh showed Categories
                                FakturaModel.Current.Categories.Remove(category, true);
                                Categories.Remove(category);
                                CollectionViewSource.GetDefaultView(Categories).Refresh();
                            }
                        }, null);
                        
                }
                return c_deleteCommand;
            }
        }
        #endregion
        
        #region Constructor

        public CategoryViewModel()
        {
            // In design mode Categories stays null and the store is not touched.
            if (!IsInDesignMode)
                Categories = FakturaModel.Current.Categories.Load().ToObservableCollection();
        }
        #endregion

    }
}
