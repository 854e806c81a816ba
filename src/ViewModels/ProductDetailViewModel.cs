/*
 * Backs the add/edit dialog for one product. It writes each edited field straight into the bound
 * Product and validates the name and the four net prices. Price text is checked against a pattern
 * built from the app culture's decimal separator and rounded to two places on the product. The
 * matching gross value is then recomputed from that price and the tax rate, and changing the rate
 * recomputes all four. Any PropertyChanged raised after construction sets a flag that, with no
 * errors present, enables Save. Closing without saving reloads a changed existing product from the
 * model, undoing the direct edits.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class ProductDetailViewModel : BaseNotifyErrorViewModel
    {
        #region Fields
        /// <summary>
        /// Set by the handler attached at the end of each constructor, so values assigned while a
        /// constructor runs do not count as user changes.
        /// </summary>
        bool propertyChanged;
        /// <summary>
        /// Filled only when Categories is read. The CategoryID setter looks names up here, so the
        /// category list must have been bound before a category is chosen.
        /// </summary>
        List<Category> categories;
        bool service;
        bool commodity;
        private string price1;
        private string price2;
        private string price3;
        private string price4;
        private decimal? gross1;
        private decimal? gross2;
        private decimal? gross3;
        private decimal? gross4;
        #endregion
        public List<Category> Categories
        {
            get
            {
                categories = FakturaModel.Current.Categories.Load().ToList();

                return categories;
            }
        }

        public int? CategoryID
        {
            get { return Product.CategoryID; }
            set
            {
                Product.CategoryID = value;
                if (value != null)
                {
                    // Single requires exactly one loaded category with this ID. Its name is copied
                    // onto the product next to the ID, so both stay in step.
                    Product.CategoryName = categories.Where(s => s.ID == value).Single().Name;
                }

                OnPropertyChanged("CategoryID");
            }

        }

        public Product Product { get; set; }

        public string Name
        {
            get { return Product.Name; }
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
                Product.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return Product.Description; }
            set
            {
                Product.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Rate
        {
            get { return Product.Rate; }
            set
            {
                Product.Rate = value;
                OnPropertyChanged("Rate");

                // Gross prices depend on the rate, so all four are recomputed here. Slots without
                // a net price stay null.
                Gross1 = priceChanged(Product.Price1);
                Gross2 = priceChanged(Product.Price2);
                Gross3 = priceChanged(Product.Price3);
                Gross4 = priceChanged(Product.Price4);
            }
        }

        public string Units
        {
            get { return Product.Units; }
            set
            {
                Product.Units = value;
                OnPropertyChanged("Units");
            }
        }

        public string Indeks
        {
            get { return Product.Index; }
            set
            {
                Product.Index = value;
                OnPropertyChanged("Indeks");
            }
        }

        /// <summary>
        /// The assigned value is not used. Any assignment selects service, clears commodity and
        /// sets Type to "1". Both properties are announced so paired radio buttons update together.
        /// </summary>
        public bool Service
        {
            get { return service; }
            set
            {
                service = true;
                commodity = false;
                Product.Type = "1";

                OnPropertyChanged("Service");
                OnPropertyChanged("Commodity");
            }
        }

        /// <summary>
        /// Mirror of Service: any assignment selects commodity, clears service and sets Type to
        /// "2".
        /// </summary>
        public bool Commodity
        {
            get { return commodity; }
            set
            {
                commodity = true;
                service = false;

                Product.Type = "2";
                OnPropertyChanged("Commodity");
                OnPropertyChanged("Service");

            }
        }

        /// <summary>
        /// Text that fails the format check is dropped by returning early, leaving the old text,
        /// price and gross unchanged. Empty text is the one non-matching value let through, and it
        /// clears the price to null. Example with a comma separator: "12,5" is accepted and stored
        /// as 12.5, which at rate "23" gives gross 15.375. "12,555" and "-3" are rejected.
        /// </summary>
        public string Price1
        {
            get { return price1; }
            set
            {
                decimal netPrice = new decimal(0.0);
                if (!checkIfAllowed(value, out netPrice))
                {
                    if (value != "")
                    {
                        return;
                    }
                }

                if (value == "")
                {
                    Product.Price1 = null;
                }
                else
                {
                    Product.Price1 = Math.Round(netPrice, 2);
                }

                Gross1 = priceChanged(Product.Price1);

                price1 = value.Trim();
                OnPropertyChanged("Price1");
            }
        }

        /// <summary>
        /// Same rules as Price1, applied to the second price slot and its gross.
        /// </summary>
        public string Price2
        {
            get { return price2; }
            set
            {
                decimal netPrice = new decimal(0.0);
                if (!checkIfAllowed(value, out netPrice))
                {
                    if (value != "")
                    {
                        return;
                    }
                }

                if (value == "")
                {
                    Product.Price2 = null;
                }
                else
                {
                    Product.Price2 = Math.Round(netPrice, 2);
                }

                Gross2 = priceChanged(Product.Price2);

                price2 = value.Trim();
                OnPropertyChanged("Price2");
            }
        }

        public string Price3
        {
            get { return price3; }
            set
            {
                decimal netPrice = new decimal(0.0);
                if (!checkIfAllowed(value, out netPrice))
                {
                    if (value != "")
                    {
                        return ;
                    }                    
                }

                if (value == "")
                {
                    Product.Price3 = null;
                }
                else
                {
                    Product.Price3 = Math.Round(netPrice, 2);
                }

                Gross3 = priceChanged(Product.Price3);

                price3 = value.Trim();
                OnPropertyChanged("Price3");
            }
        }

        public string Price4
        {
            get { return price4; }
            set
            {

                decimal netPrice = new decimal(0.0);
                if (!checkIfAllowed(value, out netPrice))
                {
                    if (value != "")
                    {
                        
                        return ;
                    }                    
                }

                if (value == "")
                {
                    Product.Price4 = null;
                }
                else
                {
                    Product.Price4 = Math.Round(netPrice, 2);
                }

                Gross4 = priceChanged(Product.Price4);

                price4 = value.Trim();
                OnPropertyChanged("Price4");
            }
        }

        /// <summary>
        /// When no gross is cached, it is computed on read from the net price and rate. A null net
        /// price keeps it null, so it is recomputed on every read until a price is set.
        /// </summary>
        public decimal? Gross1
        {
            get
            {
                if (!gross1.HasValue)
                {
                    gross1 = priceChanged(Product.Price1);
                }

                return gross1;
            }
            set
            {
                gross1 = value;

                OnPropertyChanged("Gross1");
            }
        }

        public decimal? Gross2
        {
            get
            {
                if (!gross2.HasValue)
                {
                    gross2 = priceChanged(Product.Price2);
                }

                return gross2;
            }
            set
            {
                gross2 = value;

                OnPropertyChanged("Gross2");
            }
        }

        public decimal? Gross3
        {
            get
            {
                if (!gross3.HasValue)
                {
                    gross3 = priceChanged(Product.Price3);
                }

                return gross3;
            }
            set
            {
                gross3 = value;

                OnPropertyChanged("Gross3");
            }
        }

        public decimal? Gross4
        {
            get
            {
                if (!gross4.HasValue)
                {
                    gross4 = priceChanged(Product.Price4);
                }

                return gross4;
            }
            set
            {
                gross4 = value;

                OnPropertyChanged("Gross4");
            }
        }

        public bool DialogResult { get; set; }

        private ICommand c_close;
        /// <summary>
        /// DialogResult is false unless Save ran, so closing any other way restores the product.
        /// The change-tracking handler is then detached from this instance.
        /// </summary>
        public ICommand Close
        {
            get
            {
                if (c_close == null)
                {
                    c_close = new RelayCommand(
                        arg =>
                    {
                        if (!DialogResult)
                        {
                            Reset();
                        }

                        PropertyChanged -= ProductDetailViewModel_PropertyChanged; //odpinanie delegata
                    });
                }
                return c_close;
            }
        }

        private ICommand c_clearCommand;

        public ICommand ClearCommand
        {
            get
            {
                if (c_clearCommand == null)
                {
                    c_clearCommand = new RelayCommand(
                        param =>
                        {
                            // The command parameter names which price to clear. Setting that price
                            // to empty text nulls the stored price and its gross; any other
                            // parameter does nothing.
                            string value = param as string;

                            if (value == "Price1")
                            {
                                Price1 = "";
                            } else if (value == "Price2")
                            {
                                Price2 = "";
                            }
                            else if (value == "Price3")
                            {
                                Price3 = "";
                            }
                            else if (value == "Price4")
                            {
                                Price4 = "";
                            }

                        }
                    );
                }
                return c_clearCommand;
            }
        }

        private ICommand c_saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    // Save is enabled only when there are no validation errors and some property
                    // changed after construction. For a new product, the empty Name set in the
                    // constructor leaves an error, so a name must be typed first. The command
                    // parameter must be the dialog window, which is closed after DialogResult is
                    // set.
                    c_saveCommand = new RelayCommand(
                        arg =>
                        {
                            DialogResult = true;
                            (arg as Window).Close();
                        },
                        arg => !HasErrors && propertyChanged == true 
                        );
                }
                return c_saveCommand;
            }

        }

        public ProductDetailViewModel()
        {
            // A new product starts as a service using the global tax rate. Assigning an empty Name
            // registers the required-field error immediately.
            Product = new Product() { Type = "1", Rate = FakturaSettings.GlobalSettings.TaxRate};           
            Name = string.Empty;
            Service = true;                   

            // Attached last so that the initial assignments above do not mark the dialog as
            // changed.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ProductDetailViewModel_PropertyChanged);
        }

        public ProductDetailViewModel(Product product)
        {
            Product = product;
            // Any Type other than "1" is shown as a commodity.
            if (Product.Type == "1")
            {
                Service = true;
            }
            else
            {
                Commodity = true;
            }

            //wyswietlanie ceny z tabeli
            if (product.Price1.HasValue)
            {
                // Stored prices are formatted with the app culture so they pass the same separator
                // check when routed through the setter. That pass also fills the price text and
                // the gross values.
                Price1 = product.Price1.Value.ToString(FakturaSettings.GetCultureInfo);
            }
            if (product.Price2.HasValue)
            {
                Price2 = product.Price2.Value.ToString(FakturaSettings.GetCultureInfo);
            }
            if (product.Price3.HasValue)
            {
                Price3 = product.Price3.Value.ToString(FakturaSettings.GetCultureInfo);
            }
            if (product.Price4.HasValue)
            {
                Price4 = product.Price4.Value.ToString(FakturaSettings.GetCultureInfo);
            }

            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ProductDetailViewModel_PropertyChanged);
        }

        #region Private method

        private void ProductDetailViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            propertyChanged = true;
        }

        /// <summary>
        /// Builds the allowed pattern from the culture's decimal separator, read as the second
        /// character of 2.2 formatted in that culture. The pattern needs one or more digits,
        /// optionally followed by the separator and up to two digits. With a comma separator, "5",
        /// "5," and "5,25" match, while empty, signed, grouped or three-decimal text does not. The
        /// out value comes from a separate lenient parse and is only used by callers when the
        /// pattern matched; a failed parse leaves it 0.
        /// </summary>
        private bool checkIfAllowed(string value, out decimal price)
        {
            decimal sampleDecimal = 2.2m;

            string decimalSeparator = sampleDecimal.ToString(FakturaSettings.GetCultureInfo).Substring(1, 1);

            decimal.TryParse(value, System.Globalization.NumberStyles.Any, FakturaSettings.GetCultureInfo, out price);
            Regex regex = new Regex(@"^[0-9]+(\" + decimalSeparator + "([0-9]{1,2})?)?$");

            return regex.IsMatch(value);
        }

        /// <summary>
        /// Only an existing product (non-zero ID) that was changed is restored. A fresh copy is
        /// loaded from the model and its fields are copied back into the same Product instance,
        /// because the dialog's edits were written into it directly.
        /// </summary>
        private void Reset()
        {
            if (propertyChanged && Product.ID != 0)
            {
                Product product = FakturaModel.Current.Products.Load(Product.ID).FirstOrDefault();

                Product.Name = product.Name;
                Product.CategoryID = product.CategoryID;
                Product.CategoryName = product.CategoryName;
                Product.Index = product.Index;
                Product.Units = product.Units;
                Product.Rate = product.Rate;
                Product.Type = product.Type;
                Product.Price1 = product.Price1;
                Product.Price2 = product.Price2;
                Product.Price3 = product.Price3;
                Product.Price4 = product.Price4;
                Product.Description = product.Description;
            }
        }

        /// <summary>
        /// Gross is net plus net times the rate percent. For example, net 100 with Rate "23" gives
        /// 100 + 100 × 0.23 = 123. Rate is parsed with decimal.Parse under the current culture, and
        /// a null net produces a null gross.
        /// </summary>
        private decimal? priceChanged(decimal? value)
        {
            decimal rate = decimal.Parse(Rate);
            return value + (value * (rate * 0.01m));
        }

        #endregion

    }
}
