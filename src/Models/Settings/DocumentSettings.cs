/*
 * Holds per-company document options: which fields a printed document shows, the number prefix and
 * numbering format for invoices, corrections and proformas, and a closing text. Defaults come from
 * the property initialisers, and Save serialises the shared FakturaSettings.DocumentSettings
 * instance into the company folder.
 */
using System;

namespace FakturaMVVM.Models.Settings
{
    public class DocumentSettings : FakturaSettings
    {
        public bool DisplayUnits { get; set; } = true;
        public bool DisplayVAT { get; set; } = true;
        public bool DisplayEmail { get; set; }
        public bool DisplayPhone { get; set; }
        public bool DisplayPlaceOfIssue { get; set; }
        public bool DisplayProductDesription { get; set; }
        public bool DisplayRegon { get; set; }
        public bool DisplaySpecialText { get; set; }
        public bool DisplayWWW { get; set; }
        public bool DisplayCountry { get; set; }
        public bool DisplaySignatures { get; set; }
        public string OtherPlaceName { get; set; }
        public bool DisplayTaxNumber { get; set; } = true;
        public bool PlaceFromCompany { get; set; } = true;
        public string InvoicePrefix { get; set; } = "V";
        /// <summary>
        /// Correction numbering puts this prefix first, for example C/2024/1.
        /// </summary>
        public string CorrectionPrefix { get; set; } = "C";
        public string ProformaPrefix { get; set; } = "P";
        public string SpecialText { get; set; } = "Thank you for your order.";
        public int InvoiceNumerationFormat { get; set; } = 1;
        public int CorrectionNumerationFormat { get; set; } = 1;
        public int ProformaNumerationFormat { get; set; } = 1;
        private DateTime? point;

        /// <summary>
        /// Read lazily: the first get with no stored value fills it from Trial.GetTrialStratDate,
        /// and later gets return that cached value.
        /// </summary>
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

        /// <summary>
        /// Gets document prefix
        /// </summary>
        /// <param name="id">Document type ID</param>
        public string GetPrefixByID(int id)
        {
            // Any ID other than the three document types yields an empty prefix rather than an
            // error.
            if (id == (int)DocumentTypes.Invoice)
                return InvoicePrefix;
            if (id == (int)DocumentTypes.Correction)
                return CorrectionPrefix;
            if (id == (int)DocumentTypes.Proforma)
                return ProformaPrefix;
            return string.Empty;
        }

        public void Save()
        {
            // Serialises the static FakturaSettings.DocumentSettings, not necessarily this
            // instance, to the DocumentSettingsName file under AppPath and the company folder.
            FakturaModel.Serialization.Serialize<DocumentSettings>(System.IO.Path.Combine(FakturaSettings.AppPath, FakturaModel.CompanyData.CompanyPath, FakturaMVVM.Properties.Settings.Default.DocumentSettingsName), FakturaSettings.DocumentSettings);
        }
    }
}
