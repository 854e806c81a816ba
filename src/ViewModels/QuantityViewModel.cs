/*
 * Supplies the quantity dialog shown when a product is picked: it offers the product's defined
 * prices as choices and holds the entered quantity. The constructor lists only the price slots
 * that have values, in slot order, and preselects the first. The OK command closes the window
 * passed as its parameter with a positive result. The caller then reads Quantity and
 * SelectedPrice.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class QuantityViewModel : BaseNotifyErrorViewModel
    {
        #region Pola

        private Price m_price;
        private ICommand c_OKCommand;
        #endregion

        #region Properties

        private List<Price> priceList;
        public List<Price> PriceList
        {
            get { return priceList; }
            set
            {
                priceList = value;
                OnPropertyChanged("PriceList");
            }
        }

        private Nullable<int> quantity;

        public Nullable<int> Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        public Price SelectedPrice
        {
            get { return m_price; }
            set
            {
                m_price = value;
                OnPropertyChanged("SelectedPrice");
            }
        }

        #endregion

        public ICommand OK_Command
        {
            get
            {
                if (c_OKCommand == null)
                {
                    // Setting DialogResult on a modal window already closes it. Quantity is not
                    // checked here, so an empty quantity is accepted and callers must handle null.
                    c_OKCommand = new RelayCommand(
                    param =>
                        {
                            (param as Window).DialogResult = true;
                            (param as Window).Close();
                        });
                }
                return c_OKCommand;
            }
        }

        public QuantityViewModel(Product product)  //konstruktor tworzący liste z cenami
        {
            PriceList = new List<Price>();

            if (product.Price1 != null)
            {
                // Each label shows the slot number and the amount as currency with two decimals in
                // the app culture. Value keeps the stored decimal, which is what the caller uses.
                PriceList.Add(new Price { Name = string.Format("({0} 1): {1}", Resources.Price, product.Price1.Value.ToString("C2", FakturaSettings.GetCultureInfo)), Value = product.Price1.Value });
            }
            if (product.Price2 != null)
            {
                PriceList.Add(new Price { Name = string.Format("({0} 2): {1}", Resources.Price, product.Price2.Value.ToString("C2", FakturaSettings.GetCultureInfo)), Value = product.Price2.Value });
            }
            if (product.Price3 != null)
            {
                PriceList.Add(new Price { Name = string.Format("({0} 3): {1}", Resources.Price, product.Price3.Value.ToString("C2", FakturaSettings.GetCultureInfo)), Value = product.Price3.Value });
            }
            if (product.Price4 != null)
            {
                PriceList.Add(new Price { Name = string.Format("({0} 4): {1}", Resources.Price, product.Price4.Value.ToString("C2", FakturaSettings.GetCultureInfo)), Value = product.Price4.Value });
            }

            // With no prices set, SelectedPrice keeps its default struct value, whose Value is 0.
            if (PriceList.Any())
            {
                SelectedPrice = priceList.First();
            }
        }

        public struct Price
        {
            public string Name { get; set; }
            public decimal Value { get; set; }
        }
    }
}
