/*
 * Feeds the correction-invoice view. Alongside the corrected items it inherits, it holds the
 * parent invoice's items and builds before, after and difference summaries from both. The
 * constructor reads the parent through the document's ParentDocuemt and numbers its items. The
 * summary getters recompute on every read, and reading SummaryItems also rewrites AmountCurrency
 * and Outstanding with the signed gross difference.
 */
using System.Collections.Generic;
using System.Linq;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System.Windows;

namespace FakturaMVVM.ViewModels
{
    public class InvoiceCorrectionViewModel : InvoiceViewModel
    {
        #region Constructor

        public InvoiceCorrectionViewModel(Document document)
            : base(document)
        {
            ParentProductItems = document.ParentDocuemt.LoadDocumentItemsCollection().ToList();
            CorrectedDocumentString = string.Format("{0}: {1} {2} {3} ",
                                                     InvoiceResources.ToDocument,
                                                     document.ParentDocuemt.Number,
                                                     InvoiceResources.OfDate,
                                                     document.ParentDocuemt.IssueDate.ToShortDateString());
        }

        #endregion Constructor

        #region Properties

        public IList<DocumentItemViewModel> parentProductItems;
        /// <summary>
        /// Setting this renumbers the given items in list order, overwriting their Number, so three
        /// items get 1, 2 and 3.
        /// </summary>
        public IList<DocumentItemViewModel> ParentProductItems
        {
            get { return parentProductItems; }
            set
            {
                parentProductItems = value;
                int cnt = 0;
                foreach (var item in value)
                {
                    item.Number = ++cnt;
                }
                OnPropertyChanged("ParentProductItems");
            }
        }

        IList<InvoiceSummaryRow> parentSummaryRow;
        /// <summary>
        /// Recomputed from ParentProductItems through the inherited fillSummaryRow on each read; a
        /// value set here is returned only while ParentProductItems is null.
        /// </summary>
        public IList<InvoiceSummaryRow> ParentSummaryItems
        {
            get
            {
                if (ParentProductItems != null)
                {
                    parentSummaryRow = fillSummaryRow(ParentProductItems);
                }
                return parentSummaryRow;
            }
            set
            {
                parentSummaryRow = value;
                OnPropertyChanged("SummaryItems");
            }
        }

        /// <summary>
        /// Returns one "Total:" row holding the gross sum of the corrected items, rebuilt on each
        /// read; gross amounts of 100 and 23 give 123. Net and tax amounts are left unset.
        /// </summary>
        public IList<InvoiceSummaryRow> AfterSummaryItems
        {
            get
            {
                var total = new InvoiceSummaryRow()
                {
                    Description = "Total:",
                    GrossAmount = ProductItems.Sum(s => s.GrossAmount)

                };
                return
                    new List<InvoiceSummaryRow>()
                    {
                        total
                    };
            }
        }
        IList<InvoiceSummaryRow> correctedSummaryItems;
        /// <summary>
        /// Each read rebuilds the rows from ProductItems and, as a side effect, sets AmountCurrency
        /// and Outstanding.
        /// </summary>
        public override IList<InvoiceSummaryRow> SummaryItems
        {
            get
            {
                if (ProductItems != null)
                {
                    correctedSummaryItems = fillCorrectedSummaryRow(ProductItems);
                }
                return correctedSummaryItems;
            }
            set
            {
                correctedSummaryItems = value;
                OnPropertyChanged("SummaryItems");
            }
        }

        decimal difference;
        public decimal Difference
        {
            get { return difference; }
            set
            {
                difference = value;
                OnPropertyChanged("Difference");
            }
        }

        string amountCurrency;
        public override string AmountCurrency
        {
            get
            {
                return amountCurrency;
            }
            set
            {
                amountCurrency = value;
                OnPropertyChanged("AmountCurrency");
            }
        }
        public string correctedDocumentString;
        public string CorrectedDocumentString
        {
            get
            {
                return correctedDocumentString;
            }
            set
            {
                correctedDocumentString = value;
                OnPropertyChanged("CorrectedDocumentString");
            }
        }
        string amountInWord;
        /// <summary>
        /// The setter stores the value without raising change notification.
        /// </summary>
        public override string AmountInWord
        {
            get { return amountInWord; }
            set
            {
                amountInWord = value;
            }
        }

        /// <summary>
        /// Star width for the summary table: 37 when VAT is shown, 60 otherwise.
        /// </summary>
        public System.Windows.GridLength SummaryTableWidth
        {
            get
            {
                if (FakturaSettings.DocumentSettings.DisplayVAT) { return new System.Windows.GridLength(37, System.Windows.GridUnitType.Star); }
                else { return new System.Windows.GridLength(60, System.Windows.GridUnitType.Star); }
            }
        }

        public override string Outstanding { get; set; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Grouping by an empty key puts every item into one group, which gives a single row of
        /// sums. The before row comes from ParentProductItems and the after row from ProductItems;
        /// only the per-rate rows use the productItems argument.
        /// </summary>
        private IList<InvoiceSummaryRow> fillCorrectedSummaryRow(IList<DocumentItemViewModel> productItems)
        {
            IList<InvoiceSummaryRow> rows = new List<InvoiceSummaryRow>();

            InvoiceSummaryRow beforeCorrection = new InvoiceSummaryRow();
            InvoiceSummaryRow afterCorrection = new InvoiceSummaryRow();
            InvoiceSummaryRow total = new InvoiceSummaryRow();

            beforeCorrection = (from items in ParentProductItems
                                group items by new { } into g
                                select new InvoiceSummaryRow()
                                {
                                    Description = string.Format("{0}:", InvoiceResources.BeforeCorrection),
                                    NettAmount = g.Sum(c => c.NettAmount),
                                    TaxRate = "x",
                                    TaxAmount = g.Sum(c => c.TaxAmount),
                                    GrossAmount = g.Sum(c => c.GrossAmount)
                                }).FirstOrDefault();

            afterCorrection = (from items in ProductItems
                               group items by new { } into g
                               select new InvoiceSummaryRow()
                               {
                                   Description = string.Format("{0}:", InvoiceResources.AfterCorrection),
                                   NettAmount = g.Sum(c => c.NettAmount),
                                   TaxRate = "x",
                                   TaxAmount = g.Sum(c => c.TaxAmount),
                                   GrossAmount = g.Sum(c => c.GrossAmount)
                               }).FirstOrDefault();

            total.Description = string.Format("{0}:", InvoiceResources.Total);
            // The difference is after minus before, so a lowered invoice gives negative amounts: a
            // before gross of 1230 and an after gross of 984 give -246.
            total.NettAmount = afterCorrection.NettAmount - beforeCorrection.NettAmount;
            total.TaxAmount = afterCorrection.TaxAmount - beforeCorrection.TaxAmount;
            total.GrossAmount = afterCorrection.GrossAmount - beforeCorrection.GrossAmount;
            // The amount is formatted with N2 under the app's culture and followed by the currency
            // setting, so -246 becomes -246.00 with that culture's separators, then the currency.
            AmountCurrency = string.Format("{0} {1}", total.GrossAmount.ToString("N2", FakturaSettings.GetCultureInfo), FakturaSettings.GlobalSettings.CurrencyCulture.Currency);
            Outstanding = AmountCurrency;
            // With VAT the total comes first, then before and after, then one Including row per
            // tax rate; without VAT there are only the three rows, with the total last.
            if (FakturaSettings.DocumentSettings.DisplayVAT)
            {
                rows.Add(total);
                rows.Add(beforeCorrection);
                rows.Add(afterCorrection);
                // Corrected items are grouped by their Rate, giving one summed row per distinct
                // rate in the order each rate first appears.
                foreach (var row in (from items in productItems
                                     group items by new { TaxRate = items.Rate } into g
                                     select new InvoiceSummaryRow()
                                     {
                                         Description = string.Format("{0}", InvoiceResources.Including),
                                         TaxRate = g.Key.TaxRate,
                                         NettAmount = g.Sum(c => c.NettAmount),
                                         TaxAmount = g.Sum(c => c.TaxAmount),
                                         GrossAmount = g.Sum(c => c.GrossAmount)
                                     }).ToList())
                {
                    rows.Add(row);
                }
            }
            else
            {
                rows.Add(beforeCorrection);
                rows.Add(afterCorrection);
                rows.Add(total);
            }
            return rows;

        }

        #endregion
    }
}
