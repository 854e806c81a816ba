/*
 * Edits the list of tax rates, which global settings store as strings. On first access the list is
 * parsed into integers, each wrapped in a TaxRate item that rejects values outside 0 to 100.
 * WindowClosedCommand writes the list back as strings and saves the settings.
 */
using FakturaMVVM.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class TaxRatesViewModel : BaseViewModel
    {
        public class TaxRate : BaseViewModel
        {
            private int rate;

            public int Rate
            {
                get
                {
                    return rate;
                }
                set
                {
                    // An out-of-range value is swapped for the current one. For example, with rate
                    // 23, setting 150 keeps 23 but still raises Rate, so a binding shows 23 again.
                    // A new item starts at 0.
                    if (value > 100)
                    {
                        value = rate;
                    }
                    else if (value < 0)
                    {
                        value = rate;
                    }
                    rate = value;
                    OnPropertyChanged("Rate");
                }
            }

        }

        private ObservableCollection<TaxRate> taxRates;
        public ObservableCollection<TaxRate> TaxRates
        {
            get
            {
                if (taxRates == null)
                {
                    taxRates = new ObservableCollection<TaxRate>();
                    foreach (string tRate in FakturaSettings.GlobalSettings.TaxRates)
                    {
                        // Int32.Parse throws FormatException if a stored rate is not a whole
                        // number.
                        taxRates.Add(new TaxRate() { Rate = Int32.Parse(tRate) });
                    }
                }
                return taxRates;
            }
            set
            {
                taxRates = value;
                OnPropertyChanged("TaxRates");
            }
        }

        ICommand windowClosedCommand;
        public ICommand WindowClosedCommand
        {
            get
            {
                return windowClosedCommand ?? (windowClosedCommand = new RelayCommand(param =>
                {
                    // Items are written back in their current list order.
                    FakturaSettings.GlobalSettings.TaxRates = TaxRates.Select(s => s.Rate.ToString()).ToArray();
                    FakturaSettings.GlobalSettings.Save();
                }));
            }
        }
    }
}
