/*
 * Holds an editable copy of the global settings for the settings window. Each property loads from
 * FakturaSettings.GlobalSettings on its first read and then keeps the edited value locally.
 * Nothing reaches the global settings until SaveCommand copies every value back, copies the chosen
 * logo into the company folder and saves. The logo flow is split: UploadLogoCommand only records
 * the chosen file's path and name, and SaveLogo performs the copy during save. AddTaxRateCommand
 * opens the tax rate editor as a modal child of the window passed in.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Utils;
using FakturaMVVM.Views;
using Microsoft.Win32;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Ctor
        public SettingsViewModel()
        {
        }
        #endregion
        /// <summary>
        /// Runs only if a file was picked in this session. The destination is AppPath, then the
        /// company folder, then the original file name; for example, picking C:\img\logo.png copies
        /// it to AppPath\CompanyPath\logo.png. The copy overwrites any file of the same name, and
        /// the stored LogoPath then points to the copy.
        /// </summary>
        private void SaveLogo()
        {
            if (!string.IsNullOrEmpty(m_logoSourcePath))
            {
                string imagePath = Path.Combine(FakturaSettings.AppPath, FakturaModel.CompanyData.CompanyPath, m_logoFileName);
                File.Copy(m_logoSourcePath, imagePath, true);
                FakturaSettings.GlobalSettings.LogoPath = imagePath;
            }
        }
      
        #region Properties
        /// <summary>
        /// The file name only, without its folder, as given by the dialog's SafeFileName.
        /// </summary>
        private string m_logoFileName;
        /// <summary>
        /// Empty until a file is picked; the LogoPath getter falls back to the saved path while it
        /// is empty.
        /// </summary>
        private string m_logoSourcePath;
        private string m_paymentTerm;
        private PaymentType m_paymentType;
        private string m_taxRate;
        private bool? m_displayLogo;
        private bool? m_paidWhenMoneyOrCard;
        private GlobalSettings.CurrencyCultureType m_currency;

        private ICommand c_saveCommand;
        private ICommand c_uploadLogoCommand;


        /// <summary>
        /// Loaded from CurrentCultureName. CultureInfo.GetCultureInfo throws
        /// CultureNotFoundException for a name it does not know.
        /// </summary>
        private CultureInfo cultureInfo;
        public CultureInfo SelectedLanguage
        {
            get
            {
                if (cultureInfo == null)
                {
                    cultureInfo = CultureInfo.GetCultureInfo(FakturaSettings.GlobalSettings.CurrentCultureName);
                }
                return cultureInfo;
            }
            set
            {
                cultureInfo = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }
        public string PaymentTerm
        {
            get
            {
                // A null check is the "not loaded yet" marker, so assigning null makes the next
                // read reload the saved value.
                if (m_paymentTerm == null)
                {
                    m_paymentTerm = FakturaSettings.GlobalSettings.PaymentTerm;
                }
                return m_paymentTerm;
            }
            set
            {
                m_paymentTerm = value;
                OnPropertyChanged("PaymentTerm");
            }
        }

        public PaymentType PaymentType
        {
            get
            {
                if (m_paymentType == null)
                {
                    m_paymentType = FakturaSettings.GlobalSettings.PaymentType;
                }
                return m_paymentType;
            }
            set
            {
                m_paymentType = value;
                OnPropertyChanged("PaymentType");
            }
        }
        public string TaxRate
        {
            get
            {
                if (m_taxRate == null)
                {
                    m_taxRate = FakturaSettings.GlobalSettings.TaxRate;
                }
                return m_taxRate;
            }
            set
            {
                m_taxRate = value;
                OnPropertyChanged("TaxRate");
            }
        }
        public GlobalSettings.CurrencyCultureType CurrencyCulture
        {
            get
            {
                if (m_currency == null)
                {
                    m_currency = FakturaSettings.GlobalSettings.CurrencyCulture;
                }
                return m_currency;
            }
            set
            {
                m_currency = value;
                OnPropertyChanged("CurrencyCulture");
            }
        }
        public bool? DisplayLogo
        {
            get
            {
                if (m_displayLogo == null)
                {
                    // Assigns through the property rather than the field, so the first read also
                    // raises a change notification.
                    DisplayLogo = FakturaSettings.GlobalSettings.DisplayLogo;
                }
                return m_displayLogo;
            }
            set
            {
                m_displayLogo = value;
                OnPropertyChanged("DisplayLogo");
            }
        }
        public string LogoPath
        {
            get
            {
                if (string.IsNullOrEmpty(m_logoSourcePath))
                {
                    // Before a pick this shows the saved copy's path; after a pick it shows the
                    // source file's path, not a copy.
                    return FakturaSettings.GlobalSettings.LogoPath;
                }
                else
                {
                    return m_logoSourcePath;
                }
            }
            set
            {
                m_logoSourcePath = value;
                OnPropertyChanged("LogoPath");
            }
        }
        public bool? PaidWhenMoneyOrCard
        {
            get
            {
                if (m_paidWhenMoneyOrCard == null)
                {
                    m_paidWhenMoneyOrCard = FakturaSettings.GlobalSettings.PaidWhenMoneyOrCard;
                }
                return m_paidWhenMoneyOrCard;
            }
            set
            {
                m_paidWhenMoneyOrCard = value;
                OnPropertyChanged("PaidWhenMoneyOrCard");
            }
        }
        private bool? printDocumentAfterWrite;
        /// <summary>
        /// Exposed as a plain bool; the nullable backing field only marks whether the value has
        /// been loaded yet.
        /// </summary>
        public bool PrintDocumentAfterWrite
        {
            get
            {
                if (printDocumentAfterWrite == null)
                {
                    printDocumentAfterWrite = FakturaSettings.GlobalSettings.PrintDocumentAfterWrite;
                }
                return (bool)printDocumentAfterWrite;
            }
            set
            {
                printDocumentAfterWrite = value;
                OnPropertyChanged("PrintDocumentAfterWrite");
            }
        }
        #endregion

        #region Commands
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    c_saveCommand = new RelayCommand(param =>
                    {
                        // Each getter loads its value on demand, so properties never opened in the
                        // window are written back unchanged.
                        FakturaSettings.GlobalSettings.PaymentTerm = PaymentTerm;
                        FakturaSettings.GlobalSettings.PaymentType = PaymentType;
                        FakturaSettings.GlobalSettings.TaxRate = TaxRate;
                        FakturaSettings.GlobalSettings.PrintDocumentAfterWrite = PrintDocumentAfterWrite;
                        FakturaSettings.GlobalSettings.CurrencyCulture = CurrencyCulture;
                        FakturaSettings.GlobalSettings.DisplayLogo = DisplayLogo.Value;
                        FakturaSettings.GlobalSettings.PaidWhenMoneyOrCard = PaidWhenMoneyOrCard.Value;
                        FakturaSettings.GlobalSettings.CurrentCultureName = SelectedLanguage.Name;
                        // SaveLogo runs before Save, so the updated LogoPath is persisted in the
                        // same save.
                        SaveLogo();
                        FakturaSettings.GlobalSettings.Save();
                        
                        ((Window)param).Close();
                    }, null);
                }
                return c_saveCommand;
            }
            set
            {
                c_saveCommand = value;
            }
        }

        public ICommand UploadLogoCommand
        {
            get
            {
                if (c_uploadLogoCommand == null)
                {
                    c_uploadLogoCommand = new RelayCommand(param =>
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        // Six filter entries. FilterIndex is 1-based, so 6 preselects the last,
                        // combined entry that lists all the image types.
                        openFileDialog.Filter = "BMP|*.bmp|GIF|*.gif|JPG|*.jpg;*.jpeg|PNG|*.png|TIFF|*.tif;*.tiff|Pliki obrazów|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff";
                        openFileDialog.FilterIndex = 6;

                        if (openFileDialog.ShowDialog() == true)
                        {
                            // Assigned through LogoPath so the view's preview updates; the file
                            // itself is only copied later by SaveLogo.
                            LogoPath = openFileDialog.FileName;
                            m_logoFileName = openFileDialog.SafeFileName;
                        }
                    }, null);
                }
                return c_uploadLogoCommand;
            }
        }

        ICommand addTaxRateCommand;
        public ICommand AddTaxRateCommand
        {
            get
            {
                return addTaxRateCommand ?? (addTaxRateCommand = new RelayCommand(param =>
                {
                    Window owner = param as Window;
                    // Setting Owner makes the editor a child of the settings window while it is
                    // shown modally.
                    TaxRatesView taxRatesView = new TaxRatesView() { Owner = owner };
                    taxRatesView.ShowDialog();
                }));
            }
        }
        #endregion
    }
}
