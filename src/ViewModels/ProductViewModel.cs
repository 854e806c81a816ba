/*
 * Lists products with filtering plus create, edit and delete actions. Outside design mode, the
 * constructor loads all products into an observable collection wrapped by a CollectionViewSource;
 * in the designer, Products and CollectionView stay null. Each change to the name, type or
 * category filter installs a fresh predicate on that view, and the predicate reads the current
 * filter values when it runs. New and edited products go through a modal ProductDetailView owned
 * by the window passed to LoadedCommand. Each change is written to the model before the in-memory
 * list is updated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using FakturaMVVM.Properties;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Views;
using System.Linq;

namespace FakturaMVVM.ViewModels
{   
    public class ProductViewModel : BaseViewModel
    {
        #region Properties

        public ObservableCollection<Product> Products { get; set; }

        /// <summary>
        /// Reloaded from the model on every read rather than cached.
        /// </summary>
        public List<Category> Categories
        {
            get
            {
                categories = FakturaModel.Current.Categories.Load().ToList();
               
                return categories;
            }
        }

        private CollectionViewSource collectionView;

        public CollectionViewSource CollectionView
        {
            get { return collectionView; }
            set
            {
                collectionView = value;
                OnPropertyChanged("CollectionView");
            }
        }
          
        private string productNameFilter;

        public int? CategoryID  //ustawiam nullowe zeby bylo mozliwe zostawienie pustego pola w comboboxie
        {
            get { return categoryID; }
            set
            {
                categoryID = value;
                OnPropertyChanged("CategoryID");
                // Every filter setter re-installs the predicate, which makes the view re-evaluate
                // all products against the new values.
                Filter();
            }
        }

        public string ProductNameFilter
        {
            get { return productNameFilter; }
            set
            {
                productNameFilter = value;
                OnPropertyChanged("ProductNameFilter");
                Filter();
            }
        }

        /// <summary>
        /// Type stores the position in this list. The filter compares that index plus one with the
        /// product's Type string.
        /// </summary>
        public List<string> Types
        {
            get
            {
                return new List<string>() { "Service", "Product" };
            }
        }

        private int type = -1; //zeby w comboboxie wartość była "pusta"

        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("Type");
                Filter();
            }
        }
        #endregion

        #region Private fields
        protected Window ownerWindow;
        List<Category> categories;
        int? categoryID;
        #endregion

        #region Commands

        private ICommand removeFilterCommand;
        public ICommand RemoveFilterCommand
        {
            get
            {
                // "Type" and "Category" reset their filters to -1, the value Filter treats as no
                // restriction. Any other parameter does nothing.
                return removeFilterCommand ?? (removeFilterCommand = new RelayCommand(
                  param =>
                   {
                        string property = param as string;
                       if ( property == "Type")
                       {
                           Type = -1;
                       }
                       else if (property == "Category")
                       {
                           CategoryID = -1;
                       }

                   }));
            }
        }
        
        private ICommand newProductCommand;
        public ICommand NewProductCommand
        {
            get
            {
                if (newProductCommand == null)
                {
                    newProductCommand = new RelayCommand(
                    arg =>
                        {
                            ProductDetailViewModel vm =  new ProductDetailViewModel();
                            ProductDetailView detailView = new ProductDetailView { DataContext = vm, Owner = ownerWindow };
                            detailView.ShowDialog();
                            // Only a saved dialog adds the product: first to the model, then at
                            // the top of the list.
                            if (vm.DialogResult == true)
                            {
                                FakturaModel.Current.Products.Add(vm.Product, true);
                                Products.Insert(0, vm.Product);
                            }
                        }
                );
                }
                return newProductCommand;
            }
        }

        private ICommand editProdutCommand;
        public ICommand EditProductCommand
        {
            get
            {
                if (editProdutCommand == null)
                {
                    editProdutCommand = new RelayCommand(
                        param =>
                        {
                            Product product = param as Product;

                            editProduct(product);
                        },
                        param => param != null
                        );
                }
                return editProdutCommand;
            }
        }

        private ICommand loadedCommand;
        public ICommand LoadedCommand
        {
            get
            {
                if (loadedCommand == null)
                {
                    loadedCommand = new RelayCommand(
                        param =>
                        {
                            // The window passed as the parameter becomes the owner of every dialog
                            // opened from this list.
                            ownerWindow = param as Window;
                        }
                        );
                }
                return loadedCommand;
            }
        }

        protected ICommand mouseDoubleClickCommand;
        /// <summary>
        /// Komenda zwierająca logikę otwarcia okna edycji obiektu Product
        /// </summary>
        public virtual ICommand MouseDoubleClickCommand
        {
            get
            {
                if (mouseDoubleClickCommand == null)
                {
                    mouseDoubleClickCommand = new RelayCommand(
                    param =>
                        {
                            Product product = param as Product;

                            editProduct(product);
                        },
                    param => param != null
                    );
                }
                return mouseDoubleClickCommand;
            }
        }

        private ICommand deleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(
                        param =>
                        {
                            MessageBoxResult result = MessageBox.Show(MessageResources.DeleteSelectedProduct,
                                Resources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            // If the model's Remove returns false, the product stays in the list
                            // and the user is told it is linked to documents. Only on success is
                            // it removed from the collection and the view refreshed.
                            if (result == MessageBoxResult.Yes)
                            {
                                Product product = param as Product;
                                if (!FakturaModel.Current.Products.Remove(product, true))
                                {
                                    MessageBox.Show(MessageResources.CanNotDeleteProductBecauseItIsConnectedWithExistingDocuments,
                                        Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    Products.Remove(product);

                                    CollectionViewSource.GetDefaultView(Products).Refresh(); //odświeżam kolekcje
                                }
                            }
                        });
                }
                return deleteCommand;
            }
        }
        #endregion

        public ProductViewModel()
        {
            if (!IsInDesignMode)
            {
                Products = FakturaModel.Current.Products.Load().ToObservableCollection();
                CollectionView = new CollectionViewSource();
                CollectionView.Source = Products;
            }
        }

        #region Private Method

        /// <summary>
        /// The detail dialog edits this same instance, so on save the model update persists those
        /// edits. When the dialog is not saved, nothing is written here.
        /// </summary>
        private void editProduct(Product product)
        {
            ProductDetailViewModel vm = new ProductDetailViewModel(product);
            ProductDetailView detailView = new ProductDetailView { DataContext = vm, Owner = ownerWindow };
            detailView.ShowDialog();
            if (vm.DialogResult == true)
            {
                FakturaModel.Current.Products.Update(product, true);
                
                // The refresh re-runs the filter and sort, so the edited product is shown as they say.
                CollectionView.View.Refresh();
                
                CollectionViewSource.GetDefaultView(Products).Refresh();
            }
        }

        private void Filter()
        {
            // A product is shown only if it passes all three checks. The name text matches
            // case-insensitively anywhere in Name or, failing that, in Index, where a null Index
            // counts as empty. Example: Type 0 keeps products whose Type contains "1", the value
            // the detail dialog sets for a service. A CategoryID of null or -1 keeps every
            // category.
            CollectionView.View.Filter = e =>
            {
                bool nameFilter = true;
                bool productType = true;
                bool productCategory = true;

                Product model = e as Product;
                if (!string.IsNullOrEmpty(ProductNameFilter))
                {
                    nameFilter = model.Name.IndexOf(ProductNameFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    if (!nameFilter)
                    {
                        nameFilter = (model.Index ?? string.Empty).IndexOf(ProductNameFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    }
                }
                if (Type > -1)
                {
                    productType = model.Type.IndexOf((Type + 1).ToString(), StringComparison.InvariantCultureIgnoreCase) >= 0;
                }
                if (CategoryID > -1 && CategoryID != null)
                {
                    productCategory = CategoryID == model.CategoryID;
                }

                return nameFilter && productType && productCategory;

            };
        }

        #endregion

    }
}
