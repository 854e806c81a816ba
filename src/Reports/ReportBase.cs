/*
 * Base view model for reports that joins document items with their document, product and
 * contractor XML records into BaseQuerryItem rows. The rows are limited to the filter's issue-date
 * range and leave out proforma documents. Each read of BaseQuerry also refills correctedIDs with
 * the parent IDs of corrections. Derived reports get fresh flow documents with fixed print or
 * display formatting from the two protected properties.
 */
using static FakturaMVVM.Converters.Common;
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace FakturaMVVM.Reports
{
    public abstract class ReportBase : BaseViewModel
    { 
        #region Members
        
        IFilter filter;
        /// <summary>
        /// Null until BaseQuerry is first read; after that it holds the parent ID of every
        /// correction in the filtered range.
        /// </summary>
        public int[] correctedIDs;        
        #endregion

        #region Properties

        string gridColumn1Name;
        public virtual string GridColumn1Name
        {
            get { return gridColumn1Name; }
            set { gridColumn1Name = value; OnPropertyChanged("GridColumn1Name"); }
        }

        protected FlowDocument FlowDocumentForPrinting
        {
            get 
            {
                // A new document on each read. The very wide column width keeps the text in one
                // column, with padding of 40 left, 0 top, 20 right and 40 bottom.
                return new FlowDocument()
                {
                    FontFamily = new FontFamily("Arial"),
                    FontSize = 12,
                    ColumnWidth = 99999,
                    PageHeight = 1024,
                    PageWidth = 778,
                    PagePadding = new Thickness(40, 0, 20, 40)
                };
            }
        }

        protected FlowDocument FlowDocuemntForDisplay
        {
            get
            {
                return new FlowDocument()
                {
                    FontFamily = new FontFamily("Arial"),
                    FontSize = 12
                };
            }
        }

        public string ListViewColumn1Name { get; set; }

        public IEnumerable<BaseQuerryItem> BaseQuerry
        {
            get
            {
                // Inner joins: an item whose document, product or contractor element is missing
                // yields no row, and each document item gives its own row. Date bounds are cut to
                // midnight, and both ends are inclusive. The filter must be set, since the where
                // clause reads it on every row; the parameterless constructor leaves it null.
                var query = from d in FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                            join t in FakturaModel.Current.DocumentItems.DocumentItemXML.Root.Elements("DocumentItem") on d.Element("ID").Value equals t.Element("DocumentID").Value
                            join p in FakturaModel.Current.Products.ProductXML.Root.Elements("Product") on t.Element("ProductID").Value equals p.Element("ID").Value
                            join c in FakturaModel.Current.Contractors.ContractorXml.Root.Elements("Contractor") on d.Element("ContractorID").Value equals c.Element("ID").Value
                            where int.Parse(d.Element("TypeID").Value) != (int)DocumentTypes.Proforma &&
                            (filter.DateFrom.HasValue == false || DateTime.Parse(d.Element("IssueDate").Value) >= filter.DateFrom.Value.Date) &&
                                (filter.DateTo.HasValue == false || DateTime.Parse(d.Element("IssueDate").Value) <= filter.DateTo.Value.Date)
                            select new BaseQuerryItem
                            {
                                // Amounts parse with the invariant culture, so a value like 12.50
                                // is read the same under any system locale. Only GrossAmount is
                                // rounded, to two places away from zero, so 10.125 becomes 10.13.
                                ID = int.Parse(d.Element("ID").Value),
                                TypeID = int.Parse(d.Element("TypeID").Value),
                                ParentID = Int32Converter.Invoke(d.Element(@"ParentID").Value),
                                IssueDate = DateTime.Parse(d.Element("IssueDate").Value),
                                NetAmount = Convert.ToDecimal(t.Element("NetAmount").Value, CultureInfo.InvariantCulture),
                                GrossAmount = Math.Round(Convert.ToDecimal(t.Element("GrossAmount").Value, CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero),
                                Paid = bool.Parse(d.Element("Paid").Value),
                                ProductCode = p.Element("Index").Value,
                                ProductName = p.Element("Name").Value,
                                ProductsQuantity = int.Parse(t.Element("Quantity").Value),
                                CustomerName = string.Format("{0} ({1})", c.Element("FullName").Value, c.Element("City").Value),
                            };

                // ToArray runs the query at once to fill correctedIDs, while the returned query
                // stays lazy and reruns on every enumeration.
                correctedIDs = (from s in query where s.TypeID == (int)DocumentTypes.Correction && s.ParentID != default(int?) select s.ParentID.Value).ToArray();

                return query;

            }
        }

        #endregion

        #region Functions

        public ReportBase(IFilter filter) { this.filter = filter; }

        public ReportBase() { }

        #endregion
    }
}
