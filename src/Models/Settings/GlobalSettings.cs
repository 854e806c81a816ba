/*
 * Holds application-wide options for a company: printing, default payment term and type, tax
 * rates, UI culture, currency and logo. Most properties fill themselves on first read, either from
 * lists inherited from FakturaSettings or from fixed defaults, so values left unset still read as
 * a usable default. Save writes the shared FakturaSettings.GlobalSettings instance into the
 * company folder.
 */
using FakturaMVVM.Properties;
using System;
using System.Linq;
using System.Threading;

namespace FakturaMVVM.Models.Settings
{
    public class GlobalSettings : FakturaSettings
    {
        public bool PaidWhenMoneyOrCard { get; set; } = true;
        public bool PrintDocumentAfterWrite { get; set; } = true;
        public int PrintTemplateID { get; set; } = 1;

        private DateTime? point;
        string paymentTerm;
        public DateTime Point
        {
            get
            {
                if (point == null)
                {
                    point = Trial.GetTrialStratDate();
                }
                return point.Value;
            }
            set
            {
                point = value;
            }
        }

        public string PaymentTerm {
            get {
                // First throws if PaymentTerms is empty; otherwise the first term becomes the
                // stored choice.
                if (paymentTerm == null)
                    paymentTerm = PaymentTerms.First();
                return paymentTerm;
            }
            set {
                paymentTerm = value;
            }
        }

        PaymentType paymentType;
        public PaymentType PaymentType {
            get {
                if (paymentType == null)
                    paymentType = PaymentTypes.First();
                return paymentType;
            }
            set {
                paymentType = value;
            }
        }

        string taxRate = "20";
        public string TaxRate
        {
            get
            {
                // An empty rate falls back to the first of TaxRates, which is the lowest because
                // that list is sorted ascending; with the built-in list this is 0.
                if(string.IsNullOrEmpty(taxRate))
                {
                    taxRate = TaxRates.First();
                }
                return taxRate;
            }
            set
            {
                taxRate = value;
            }
        }

        string[] taxRates;
        public string[] TaxRates {
            get {
                if (taxRates == null)
                    taxRates = new string[]{ "20", "5", "0" };
                // Sorted numerically on every read and returned as a new array, so 20, 5, 0 comes
                // back as 0, 5, 20. int.Parse throws for any rate that is not a whole number.
                return taxRates.OrderBy(s => int.Parse(s)).ToArray();
            }
            set {
                taxRates = value;
            }
        }

        public string CurrentCultureName
        {
            get
            {
                if(string.IsNullOrEmpty(cultureInfoName))
                {
                    cultureInfoName = "en-GB";
                }
                return cultureInfoName;
            }
            set
            {
                cultureInfoName = value;
                // Setting the name also switches the calling thread's UI culture, so resource
                // lookups on that thread follow it.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureInfoName);
            }
        }

        /// <summary>
        /// Gets or sets cultureInfo
        /// </summary>
        public CurrencyCultureType CurrencyCulture
        {
            get
            {
                if (currencyCulture == null)
                {
                    // On first read the entry whose culture equals CurrentCultureName is chosen;
                    // if none matches, currencyCulture stays null and reading its Currency below
                    // throws.
                    currencyCulture = CultureInfoTypes.Where(s => s.Culture == CurrentCultureName).FirstOrDefault();
                }
                // Always returns the CultureInfoTypes entry with the stored currency, so a
                // separately created object with the same Currency maps back to the list's own
                // instance; Single needs exactly one entry per currency.
                return CultureInfoTypes.Single(s => s.Currency == currencyCulture.Currency);
            }
            set
            {
                currencyCulture = value;
            }
        }

        public bool DisplayLogo
        {
            get
            {
                return displayLogo;
            }
            set
            {
                displayLogo = value;
            }
        }

        public string LogoPath
        {
            get
            {
                // An unset path, or one whose file no longer exists, reads as the default logo
                // while the stored value stays unchanged.
                if(string.IsNullOrEmpty(logoPath) || !System.IO.File.Exists(logoPath))
                {
                    return FakturaMVVM.Properties.Settings.Default.DefaultLogoPath;
                }
                return logoPath;
            }
            set
            {
                logoPath = value;
            }
        }

        public void Save()
        {
            FakturaModel.Serialization.Serialize<GlobalSettings>(System.IO.Path.Combine(FakturaSettings.AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.GlobalSettingsName), FakturaSettings.GlobalSettings);
        }

        bool displayLogo = true;
        string logoPath;
        string cultureInfoName;
        CurrencyCultureType currencyCulture;

        public class CurrencyCultureType
        {
            public string Currency { get; set; }
            public string Culture { get; set; }
        }

        public class LanguageType
        {
            public string Language { get; set; }
            public string Culture { get; set; }
        }
    }

    public class PaymentType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Returns Name so a PaymentType shows as its name wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
