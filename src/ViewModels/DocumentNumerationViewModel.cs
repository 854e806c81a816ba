/*
 * Backs a dialog where the user picks one of four numbering layouts for a document type and edits
 * its prefix. The constructor receives the current Numeration and ticks the FormatN flag that
 * matches its runtime class. For corrections and proformas it loads the prefix from the document
 * settings, and for invoices it hides the prefix. Setting any FormatN to true asks the original
 * Numeration for a converted copy, stores that copy as SelectedNumeration and refreshes Number, so
 * Number previews the latest choice. Prefix edits are written straight into the shared
 * FakturaSettings.DocumentSettings before Number is rebuilt.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class DocumentNumerationViewModel : BaseNotifyErrorViewModel
    {
        /// <summary>
        /// Decides which prefix setting is read and written, and which label layout the FormatNText
        /// properties return.
        /// </summary>
        DocumentTypes documentType;
        /// <summary>
        /// The numeration passed in. Every format conversion starts from this object, never from an
        /// earlier converted copy.
        /// </summary>
        Numeration _numeration;
        public DocumentNumerationViewModel(Numeration numeration, DocumentTypes documentType)
        {
            _numeration = numeration;
            this.documentType = documentType;
            // Number is taken from the given numeration before any format flag is set, so the
            // first preview shows the existing layout.
            Number = numeration.GetNumber;
            if (_numeration is Format1)
            {
                // Writes the backing field, not Format1, so no conversion runs here.
                // SelectedNumeration stays null and its getter falls back to _numeration.
                format1 = true;
            }
            else if (_numeration is Format2)
            {
                format2 = true;
            }
            else if (_numeration is Format3)
            {
                format3 = true;
            }
            else
            {
                // Any Numeration that is not one of the first three classes is treated as Format4.
                format4 = true;
            }
            if (documentType == DocumentTypes.Correction)
            {
                // Assigns the field directly, which skips the Prefix setter's validation, its
                // settings write-back and its Number refresh.
                prefix = FakturaSettings.DocumentSettings.GetPrefixByID((int)DocumentTypes.Correction);
            }
            else if (documentType == DocumentTypes.Proforma)
            { 
                prefix = FakturaSettings.DocumentSettings.GetPrefixByID((int)DocumentTypes.Proforma);
            }
            else if (documentType == DocumentTypes.Invoice)
            {
                // Invoices have no prefix. For any document type other than these three, prefix
                // stays null and the prefix stays visible.
                PrefixVisibility = Visibility.Collapsed;
            }
        }

        #region Fields

        /// <summary>
        /// Stays null until a format flag is set to true; the getter then returns _numeration
        /// instead.
        /// </summary>
        private Numeration selectedNumeration;
        private bool format1;
        private bool format2;
        private bool format3;
        private bool format4;

        /// <summary>
        /// These are public fields. Writing them directly bypasses OnPropertyChanged and the Prefix
        /// validation.
        /// </summary>
        public string number;
        public string prefix;
        /// <summary>
        /// Starts as true. Its setter raises no change notification, so a bound view only sees the
        /// value it reads first.
        /// </summary>
        private bool numberTextReadOnly = true;

        #endregion

        #region Properties
        public Numeration SelectedNumeration
        {
            get
            {
                if (selectedNumeration == null)
                {
                    return _numeration;
                }
                else
                {
                    return selectedNumeration;
                }
            }
            set
            {
                selectedNumeration = value;
                // Each new selection immediately replaces the Number preview with that
                // numeration's GetNumber.
                Number = selectedNumeration.GetNumber;
            }
        }
        public string Number {
            get
            {
                return number;
            }
            set
            {
                number = value;
                OnPropertyChanged("Number");
            }
        }

        public string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                // An empty or null prefix is still stored and written to settings below; only a
                // validation error is recorded under the key "Prefix".
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Prefix", MessageResources.ThisFieldCanNotBeEmpty);
                }
                else
                {
                    RemoveError("Prefix");
                }
                prefix = value;
                // For invoices the new prefix stays on this view model and is not written to any
                // setting.
                if (documentType == DocumentTypes.Correction)
                {
                    FakturaSettings.DocumentSettings.CorrectionPrefix = value;
                }
                else if (documentType == DocumentTypes.Proforma)
                {
                    FakturaSettings.DocumentSettings.ProformaPrefix = value;
                }
                // Number is rebuilt only after the new prefix has been stored in settings.
                Number = SelectedNumeration.GetNumber;
                OnPropertyChanged("Prefix");
            }
        }
        public bool Format1
        {
            get
            {
                return format1;
            }
            set
            {
                format1 = value;
                // Setting a flag to false only stores it. When radio buttons switch, the flag that
                // becomes true does the conversion.
                if (value==true)
                {
                    // For example, choosing Format2 and then Format3 converts the original
                    // numeration to format 3, not the format-2 copy.
                    SelectedNumeration = _numeration.ConvertToFormat(1);
                }
                OnPropertyChanged("Format1");
            }
        }
        public bool Format2
        {
            get
            {
                return format2;
            }
            set
            {
                format2 = value;
                if (value == true)
                {
                    SelectedNumeration = _numeration.ConvertToFormat(2);
                }
                OnPropertyChanged("Format2");
            }
        }
        public bool Format3
        {
            get
            {
                return format3;
            }
            set
            {
                format3 = value;
                if (value == true)
                {
                    SelectedNumeration = _numeration.ConvertToFormat(3);
                }
                OnPropertyChanged("Format3");
            }
        }
        public bool Format4
        {
            get
            {
                return format4;
            }
            set
            {
                format4 = value;
                if (value == true)
                {
                    SelectedNumeration = _numeration.ConvertToFormat(4);
                }
                OnPropertyChanged("Format4");
            }
        }
        /// <summary>
        /// The parts are joined with " / ". Invoices leave out the Type part, so Format1 reads Year
        /// / InvoiceNumber for invoices and Type / Year / InvoiceNumber otherwise.
        /// </summary>
        public string Format1Text
        {
            get
            {
                if (documentType == DocumentTypes.Invoice)
                {
                    return string.Format("{0} / {1}", Resources.Year, Resources.InvoiceNumber);
                }
                else
                {
                    return string.Format("{0} / {1} / {2}", Resources.Type, Resources.Year, Resources.InvoiceNumber);
                }
            }
        }
        public string Format2Text
        {
            get
            {
                if (documentType == DocumentTypes.Invoice)
                {
                    return string.Format("{0} / {1}", Resources.InvoiceNumber, Resources.Year);
                }
                else
                {
                    return string.Format("{0} / {1} / {2}", Resources.InvoiceNumber, Resources.Year, Resources.Type);
                }
            }
        }
        public string Format3Text
        {
            get
            {
                if (documentType == DocumentTypes.Invoice)
                {
                    return string.Format("{0} / {1} / {2}", Resources.Year, Resources.Month, Resources.InvoiceNumber);
                }
                else
                {
                    return string.Format("{0} / {1} / {2} / {3}", Resources.Type, Resources.Year, Resources.Month, Resources.InvoiceNumber);
                }
            }
        }
        public string Format4Text
        {
            get
            {
                if (documentType == DocumentTypes.Invoice)
                {
                    return string.Format("{0} / {1} / {2}", Resources.InvoiceNumber, Resources.Month, Resources.Year);
                }
                else
                {
                    return string.Format("{0} / {1} / {2} / {3}", Resources.InvoiceNumber, Resources.Type, Resources.Month, Resources.Year);
                }
            }
        }

        public bool NumberTextReadOnly
        {
            get
            {
                    return numberTextReadOnly;
            }
            set
            {
                numberTextReadOnly = value;
            
            }
        }
        public Visibility PrefixVisibility { get; set; }
        #endregion

        #region Commands
        private ICommand c_saveCommand;
        /// <summary>
        /// Expects the dialog window as its parameter. Setting DialogResult to true on a modal
        /// window ends ShowDialog with true; the command has no can-execute check.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    c_saveCommand = new RelayCommand(param =>
                    {
                        (param as Window).DialogResult = true;
                        (param as Window).Close();
                    }, null);
                }
                return c_saveCommand;
            }
        }
        #endregion

    }
}
