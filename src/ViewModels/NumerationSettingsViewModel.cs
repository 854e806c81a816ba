/*
 * Backs the numeration settings dialog with one numeration view model per document type: invoice,
 * correction and proforma. Each is built on first read from the stored format ID, today's date and
 * a new empty document of that type, with the number text left editable. Saving writes the three
 * selected format IDs back to the document settings, persists them and closes the window.
 */
using System;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Utils;
using System.Windows.Input;
using FakturaMVVM.Properties;
using FakturaMVVM.Models.Components;

namespace FakturaMVVM.ViewModels
{
    public class NumerationSettingsViewModel : BaseViewModel
    {
        private DocumentNumerationViewModel dataContextInvoice;
        private DocumentNumerationViewModel dataContextCorrection;
        private DocumentNumerationViewModel dataContextProforma;

        public NumerationSettingsViewModel() { }

        /// <summary>
        /// Exposed as object; the view model is built on first read and cached, so every later read
        /// returns the same instance.
        /// </summary>
        public object DataContextInvoice
        {
            get
            {
                if (dataContextInvoice == null)
                {
                    Numeration numeration = Numeration.GetNumeration(FakturaSettings.DocumentSettings.InvoiceNumerationFormat, DateTime.Today, new Invoice());
                    dataContextInvoice = new DocumentNumerationViewModel(numeration, DocumentTypes.Invoice) { NumberTextReadOnly = false };
                }
                return dataContextInvoice;
            }
        }

        public object DataContextCorrection
        {
            get
            {
                if (dataContextCorrection == null)
                {
                    Numeration numeration = Numeration.GetNumeration(FakturaSettings.DocumentSettings.CorrectionNumerationFormat, DateTime.Today, new Correction());
                    dataContextCorrection = new DocumentNumerationViewModel(numeration, DocumentTypes.Correction) { NumberTextReadOnly = false };
                }
                return dataContextCorrection;
            }
        }

        public object DataContextProforma
        {
            get
            {
                if (dataContextProforma == null)
                {
                    Numeration numeration = Numeration.GetNumeration(FakturaSettings.DocumentSettings.ProformaNumerationFormat, DateTime.Today, new Proforma());
                    dataContextProforma = new DocumentNumerationViewModel(numeration, DocumentTypes.Proforma) { NumberTextReadOnly = false };
                }
                return dataContextProforma;
            }
        }

        private ICommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new RelayCommand(
                                    new Action<object>((param) =>
                                    {
                                        // Reads the backing fields directly, so all three
                                        // DataContext properties must already have been read,
                                        // normally by the bindings, before this runs.
                                        FakturaSettings.DocumentSettings.InvoiceNumerationFormat = dataContextInvoice.SelectedNumeration.FormatID;
                                        FakturaSettings.DocumentSettings.CorrectionNumerationFormat = dataContextCorrection.SelectedNumeration.FormatID;
                                        FakturaSettings.DocumentSettings.ProformaNumerationFormat = dataContextProforma.SelectedNumeration.FormatID;
                                        // Persists the settings before closing the window passed
                                        // as the parameter, which must be a Window.
                                        FakturaSettings.DocumentSettings.Save();
                                        ((System.Windows.Window)param).Close();

                                    }), null);
                }
                return saveCommand;
            }
        }
    }
}
