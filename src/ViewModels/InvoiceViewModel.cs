/*
 * Builds the printable view of one saved document. The constructor loads the document's contractor
 * and line items, picks a bank account for transfer payments, and builds the seller and buyer
 * address blocks from company data and document settings. Line items are numbered as they are
 * assigned. The summary table is rebuilt from them on every read, grouped by tax rate and closed
 * by a total row. Most visibility flags read the document settings at each read, so they reflect
 * settings at binding time rather than at construction.
 */
using System;
using System.Linq;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using System.Collections.Generic;
using FakturaMVVM.Utils;
using System.Windows;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Models.Settings;

namespace FakturaMVVM.ViewModels
{
    public class InvoiceViewModel : BaseViewModel
    {
        public Contractor Contractor { get; set; }

        /// <summary>
        /// Set once by the constructor; the setter raises no change notification.
        /// </summary>
        private Document document;
        public Document Document
        {
            get { return document; }
            set
            {
                document = value;
            }
        }

        public string PaymentType
        {
            get
            {
                if (Document != null)
                {
                    // PaymentType is stored one-based: a value of 1 reads entry 0 of the
                    // configured payment types.
                    return FakturaSettings.PaymentTypes[Document.PaymentType - 1].Name; 
                }
                return string.Empty;
            }
        }

        private IList<DocumentItemViewModel> productItems;
        public IList<DocumentItemViewModel> ProductItems
        {
            get { return productItems; }
            set
            {
                productItems = value;
                // Numbering starts at 1 in list order, so three items get 1, 2 and 3; the list
                // must not be null because every item is visited.
                int licznik = 0;
                foreach (var item in value)
                {
                    item.Number = ++licznik;
                }
                OnPropertyChanged("ProductItems");
            }
        }

        private IList<InvoiceSummaryRow> summaryItems;
        public virtual IList<InvoiceSummaryRow> SummaryItems
        {
            get
            {
                // Rebuilt from ProductItems on every read whenever items exist, so a value given
                // to the setter is only returned while ProductItems is null.
                if (ProductItems != null)
                    summaryItems = fillSummaryRow(ProductItems);

                return summaryItems;
            }
            set
            {
                summaryItems = value;
                OnPropertyChanged("SummaryItems");
            }
        }

        private string amountCurrency;
        public virtual string AmountCurrency
        {
            get
            {
                // Formats the amount with two decimals in the configured culture, followed by a
                // space and the currency text; 1234.5 becomes that culture's rendering of 1234.50
                // and then the currency.
                if (Document != null)
                    return string.Format("{0} {1}", Document.Amount.ToString("N2", FakturaSettings.GetCultureInfo), FakturaSettings.GlobalSettings.CurrencyCulture.Currency);
                return string.Empty;
            }

            set
            {
                amountCurrency = value;
            }
        }

        public virtual string AmountInWord
        {
            get; 
            set;
        }

        public string NameString
        {
            get; 
            set;
        }

        public string BankNameString
        {
            get;
            set;
        }

        public string SortCode
        {
            get;
            set;
        }

        public string BankAccoutString
        {
            get;
            set;
        }

        public string Buyer
        {
            get;
            set;
        }

        public string LogoSource
        {
            get
            {
                return FakturaSettings.GlobalSettings.LogoPath;
            }
        }

        public virtual string Outstanding
        {
            get; set;
        }

        public String Seller
        {
            get; set;
        }

        public String SpecialText
        {
            get; set;
        }

        public String PaymentForm
        {
            get; set;
        }

        public String PlaceOfIssue
        {
            get; set;
        }

        public String UserName
        {
            get; set;
        }

        public bool UnitsVisible
        {
            get { return FakturaSettings.DocumentSettings.DisplayUnits; }
        }

        public bool VatVisible
        {
            get { return FakturaSettings.DocumentSettings.DisplayVAT; }
        }

        public Visibility BankVisibility
        {
            get
            {
                 // Bank details appear only for transfer payments; OutstandingVisibility follows
                 // the same rule.
                 if (Document != null && Document.PaymentType == (int)PaymentTypes.Transfer)
                     return Visibility.Visible;
                 return Visibility.Collapsed;
            }
        }

        public Visibility DescriptionVisibility
        {
            get
            {
                if (FakturaSettings.DocumentSettings.DisplayProductDesription)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility DisplayPlaceOfIssue
        {
            get
            {
                if (FakturaSettings.DocumentSettings.DisplayPlaceOfIssue)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility LogoVisibility
        {
            get
            {
                if (FakturaSettings.GlobalSettings.DisplayLogo)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility OutstandingVisibility
        {
            get
            {
                // The outstanding amount is shown exactly when bank details are.
                if (BankVisibility == Visibility.Visible)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility SpecialTextVisibility
        {
            get
            {
                if (FakturaSettings.DocumentSettings.DisplaySpecialText)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public InvoiceViewModel() { }

        /// <summary>
        /// Expects a saved document: the contractor lookup uses Single, so it throws unless exactly
        /// one contractor matches ContractorID.
        /// </summary>
        public InvoiceViewModel(Document document)
        {
            Document = document;
            Contractor = FakturaModel.Current.Contractors.Load(document.ContractorID).Single();
            ProductItems = document.LoadDocumentItemsCollection().ToList();
            SpecialText = FakturaSettings.DocumentSettings.SpecialText;
            PlaceOfIssue = FakturaSettings.DocumentSettings.PlaceFromCompany ? FakturaModel.CompanyData.City : FakturaSettings.DocumentSettings.OtherPlaceName;
            // Takes the formatted amount once; this must come after the Document assignment, since
            // AmountCurrency is empty while Document is null.
            Outstanding = AmountCurrency;

            if (Document.PaymentType == (int)PaymentTypes.Transfer)
            {
                // Prefers the account marked default and falls back to the first account; if the
                // company has none, the four bank strings stay null.
                BankAccount account = FakturaModel.CompanyData.BankAccounts.FirstOrDefault(s => s.IsDefault);
                if (account == null)
                    account = FakturaModel.CompanyData.BankAccounts.FirstOrDefault();
                if (account != null)
                {
                    NameString = account.Name;
                    BankNameString = account.BankName;
                    SortCode = account.SortCode;
                    BankAccoutString = account.AccountNumber;
                }
            }

            // Name and street each end with a space and a line break. The optional tax number,
            // phone, email and web lines each start with a line break, so a disabled line leaves
            // no blank row.
            Seller = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                                            string.Format("{0} {1}", FakturaModel.CompanyData.Name, Environment.NewLine),
                                            string.Format("{0} {1}", FakturaModel.CompanyData.Street, Environment.NewLine),
                                            string.Format("{0} {1}", FakturaModel.CompanyData.ZipCode, FakturaModel.CompanyData.City),
                                            FakturaSettings.DocumentSettings.DisplayTaxNumber ? string.Format("{0}{1}: {2}", Environment.NewLine, Properties.InvoiceResources.TaxNumber, FakturaModel.CompanyData.Nip) : string.Empty,
                                            FakturaSettings.DocumentSettings.DisplayPhone ? string.Format("{0}Phone: {1}", Environment.NewLine, FakturaModel.CompanyData.Phone) : string.Empty,
                                            FakturaSettings.DocumentSettings.DisplayEmail ? string.Format("{0}Email: {1}", Environment.NewLine, FakturaModel.CompanyData.Email) : string.Empty,
                                            FakturaSettings.DocumentSettings.DisplayWWW ? string.Format("{0}Web Page: {1}", Environment.NewLine, FakturaModel.CompanyData.WWW) : string.Empty);

            // The buyer block ends with a trailing line break, and the country follows the city
            // after a comma only when DisplayCountry is set.
            Buyer = string.Format("{0}{1}{2}{3}",
                                            string.Format("{0} {1}", Contractor.FullName, Environment.NewLine),
                                            string.Format("{0} {1}", Contractor.Street, Environment.NewLine),
                                            string.Format("{0} {1}{2}", Contractor.ZipCode, Contractor.City, FakturaSettings.DocumentSettings.DisplayCountry ? string.Format(", {0}", Contractor.Country) : string.Empty),
                                            Environment.NewLine
                                            );
        }


        /// <summary>
        /// Produces one row per distinct tax rate, summing net, tax and gross amounts, then a total
        /// row whose TaxRate holds the localized total label. Example: items at rate A with net
        /// 100, tax 23, gross 123 and at rate B with net 50, tax 4, gross 54 give two rate rows and
        /// a total row of 150, 27 and 177. Empty input yields only a zero total row.
        /// </summary>
        protected IList<InvoiceSummaryRow> fillSummaryRow(IList<DocumentItemViewModel> productItems)
        {
            //grupowanie wg stawek vat - dla aktualnej przekazanej listy produtków
            var colection = productItems.ToList().GroupBy(c => new { TaxRate = c.Rate }).ToList();

            var list = colection.Select(g => new InvoiceSummaryRow
            {
                TaxRate = g.Key.TaxRate,
                NettAmount = g.Sum(c => c.NettAmount),
                TaxAmount = g.Sum(c => c.TaxAmount),
                GrossAmount = g.Sum(c => c.GrossAmount)
            }).ToList();

            //dodanie sumy wartości dla powyższych grup
            list.Add(new InvoiceSummaryRow { NettAmount = list.Select(s => s.NettAmount).Sum(),
                                                      GrossAmount = list.Select(s => s.GrossAmount).Sum(),
                                                      TaxAmount = list.Select(s => s.TaxAmount).Sum(),
                                                      TaxRate = string.Format("{0}:", Properties.InvoiceResources.Total)});

            

            //gdy nie wyświetlamy VAT usuwamy poprzednie rekordy i wyświetlamy tylko wartość końcową
            if (!FakturaSettings.DocumentSettings.DisplayVAT)
            {
                // Keeps only the final total row by removing the first Count - 1 rows from the
                // front: with three rows, size is 2 and index 0 is removed twice.
                int size = list.Count - 1;
                for (int i = 0; i < size; i++)
                    list.RemoveAt(0);
            }
            return list;
        }
        
    }

    /// <summary>
    /// One line of the invoice summary table; on the total row, TaxRate carries a label instead of
    /// a rate.
    /// </summary>
    public class InvoiceSummaryRow
    {
        public decimal NettAmount
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public String TaxRate
        {
            get;
            set;
        }

        public decimal TaxAmount
        {
            get;
            set;
        }

        public decimal GrossAmount
        {
            get;
            set;
        }
    }
}
