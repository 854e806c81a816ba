/*
 * Reuses the product list as a picker. Choosing a product by double-click or by the select command
 * opens a quantity dialog. Confirming that dialog stores the quantity and chosen price, then
 * closes the owning list window with a positive result. Callers read Product, Quantity and Price
 * after that window closes. ownerWindow is set by the base class's LoadedCommand, so that command
 * must have run before a product is picked.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views;
using System.Collections.Generic;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class ProductListViewModel : ProductViewModel 
    {
        #region Properties
        public Product Product { get; set; }
            
        private int quantity;

        public int Quantity
        {
            get { return quantity; }
        }

        private decimal price;

        public decimal Price
        {
            get { return price; }
        }
        #endregion

        /// <summary>
        /// Replaces the base double-click behaviour of opening the edit dialog with picking the
        /// product. No can-execute check is applied here.
        /// </summary>
        public override ICommand MouseDoubleClickCommand
        {
            get
            {
                if (mouseDoubleClickCommand == null)
                {
                    mouseDoubleClickCommand = new RelayCommand(
                        param =>
                        {
                            Product = (Product)param;
                            openQuantityView();
                        });
                }

                return mouseDoubleClickCommand;
            }
        }

        public object SelectedItem { get; set; }

        private ICommand c_selectCommand;

        public ICommand SelectCommand
        {
            get
            {
                if (c_selectCommand == null)
                {
                    c_selectCommand = new RelayCommand(
                        param =>
                        {
                            Product = (Product)param;
                            openQuantityView();
                        });
                }
                return c_selectCommand;
            }
        }

        private void openQuantityView()
        {
            QuantityViewModel vm = new QuantityViewModel(Product);
            QuantityView quantityView = new QuantityView { DataContext = vm, Owner = ownerWindow };
            quantityView.ShowDialog();

            // A missing quantity becomes 0. SelectedPrice is a struct, so if the product has no
            // prices it holds its default and the stored price is 0.
            if (quantityView.DialogResult.Value == true)
            {
                quantity = vm.Quantity.GetValueOrDefault();
                price = vm.SelectedPrice.Value;
                ownerWindow.DialogResult = true;
                ownerWindow.Close();
            }
        }

        public ProductListViewModel() 
        { }

    }
}
