/*
 * Represents one stored invoice, correction or proforma document and reaches into the application
 * model to resolve its names, parent document and line items. TypeID, PaymentType and UserID are
 * plain numbers, turned into names on demand through the enum, resources, settings and user list.
 * Only ContractorName and IsPaid raise change notifications, so a bound view refreshes just those
 * two. Line items are built by joining the item XML with the product XML. The numbering methods,
 * ActionName and Name return empty text or null here and can be overridden.
 */
using FakturaMVVM.Properties;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Linq;

namespace FakturaMVVM.Models
{
    public class Document : INotifyPropertyChanged
    {
        private string contractorName = null;

        public int ID { get; set; }

        public int TypeID { get; set; }

        public int UserID { get; set; }

        public int ContractorID { get; set; }

        public string Number { get; set; }

        public decimal Amount { get; set; }

        public int? ParentID { get; set; }

        public string Person { get; set; }

        public int PaymentType { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime SellDate { get; set; }

        public DateTime DueDate { get; set; }

        public bool Paid { get; set; }

        public int? CorrectionID { get; set; }

        /// <summary>
        /// Any TypeID other than the three known values maps to Undefined.
        /// </summary>
        public virtual DocumentTypes DocumentType
        {
            get
            {
                if (this.TypeID == (int)DocumentTypes.Invoice)
                {
                    return DocumentTypes.Invoice;
                }
                else if (this.TypeID == (int)DocumentTypes.Correction)
                {
                    return DocumentTypes.Correction;
                }
                else if (this.TypeID == (int)DocumentTypes.Proforma)
                {
                    return DocumentTypes.Proforma;
                }
                else
                {
                    return DocumentTypes.Undefined;
                }
            }
        }

        /// <summary>
        /// Empty text for Undefined documents.
        /// </summary>
        public string DocumentTypeName
        {
            get
            {
                if (this.DocumentType == DocumentTypes.Invoice)
                {
                    return Properties.Resources.Invoice;
                }
                else 
                    if (this.DocumentType == DocumentTypes.Correction)
                    {
                        return Properties.Resources.Correction;
                    }
                else 
                if (this.DocumentType == DocumentTypes.Proforma)
                {
                    return Properties.Resources.Proforma;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Null in the base class; this and Name are virtual getter-only properties.
        /// </summary>
        public virtual string ActionName { get; }

        public string ContractorName
        {
            get { return contractorName; }
            set
            {
                this.contractorName = value;
                OnPropertyChanged("ContractorName");
            }
        }

        /// <summary>
        /// Wraps Paid so that changes made through it notify bindings; setting Paid directly does
        /// not.
        /// </summary>
        public bool IsPaid
        {
            get
            {
                return this.Paid;
            }
            set
            {
                this.Paid = value;
                OnPropertyChanged("IsPaid");
            }
        }

        public virtual string Name { get; }

        public string PaymentMethod
        {
            get
            {
                // Single throws unless exactly one payment type has this ID.
                return FakturaSettings.PaymentTypes.Where(s => s.ID == this.PaymentType).Single().Name;
            }
        }       
        public string UserName
        {
            get
            {
                // Looked up on each read, so it follows later edits to the user list.
                return FakturaModel.Current.Users.GetUsers.Where(s => s.ID == this.UserID).SingleOrDefault().Name;
            }
        }

        /// <summary>
        /// The base versions of both numbering methods return empty text.
        /// </summary>
        public virtual string GetNextDocumentNumberYear(DateTime date, bool invert = false)
        {
            return string.Empty;
        }

        public virtual string GetDocumentNumberMonthYear(DateTime date, bool invert = false)
        {
            return string.Empty;

        }

        /// <summary>
        /// Binds a new InvoiceViewModel to the view, takes the view's FlowDocument, then closes the
        /// view before returning, so the caller gets only the filled document.
        /// </summary>
        public virtual FlowDocument GetFlowDocument(IFlowDocument iFlowDocument)
        {
            var viewModel = new InvoiceViewModel(this);
            iFlowDocument.View.DataContext = viewModel;

            FlowDocument flowDocument = iFlowDocument.FlowDocument;
            
            iFlowDocument.View.Close();

            return flowDocument;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when there is a subscriber.
        /// </summary>
        public void OnPropertyChanged(string propertName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertName));
            }
        }

        // Support

        private Document parentDocuemnt = null;

        /// <summary>
        /// Loads the parent on first read and caches it. ParentID must have a value, since reading
        /// Value on an empty nullable throws.
        /// </summary>
        public Document ParentDocuemt
        {
            get
            {
                if (this.parentDocuemnt == null)
                {
                    parentDocuemnt = FakturaModel.Current.Documents.Load(ParentID.Value);
                }
                return this.parentDocuemnt;
            }
        }

        /// <summary>
        /// Materializes the items, then zeroes ID and DocumentID and marks each one Added, so the
        /// copies hold no link to this document's stored rows.
        /// </summary>
        public ObservableCollection<DocumentItemViewModel> CloneDocumentItems()
        {
            var items = LoadDocumentItemsCollection().ToObservableCollection();
            foreach (DocumentItemViewModel item in items)
            {
                item.ID = 0;
                item.DocumentID = 0;
                item.State = DocumentItemViewModel.DocumentItemState.Added;
            }

            return items;
        }

        /// <summary>
        /// Inner join, so an item whose ProductID matches no product is left out. The result is
        /// lazy, so the XML is read again on each enumeration.
        /// </summary>
        public IEnumerable<DocumentItemViewModel> LoadDocumentItemsCollection()
        {
            // Decimals are parsed with the invariant culture, so a value stored as 12.50 reads the
            // same under any system locale. The NetAmount element feeds NettAmount.
            return FakturaModel.Current.DocumentItems.DocumentItemXML.Root.Elements("DocumentItem")
                                        .Join(
                                            FakturaModel.Current.Products.ProductXML.Root.Elements("Product"),
                                            c => c.Element("ProductID").Value,
                                            p => p.Element("ID").Value,
                    (c, p) => new { c = c, p = p }).Where(c => c.c.Element("DocumentID").Value == ID.ToString())
                                        .Select(c => new DocumentItemViewModel
                                        {
                                            ID = int.Parse(c.c.Element("ID").Value),
                                            DocumentID = int.Parse(c.c.Element("DocumentID").Value),
                                            ProductID = int.Parse(c.c.Element("ProductID").Value),
                                            Amount = decimal.Parse(c.c.Element("Amount").Value, System.Globalization.CultureInfo.InvariantCulture),
                                            Units = c.c.Element("Units").Value,
                                            Quantity = int.Parse(c.c.Element("Quantity").Value),
                                            Rate = c.c.Element("Rate").Value,
                                            NettAmount = decimal.Parse(c.c.Element("NetAmount").Value, System.Globalization.CultureInfo.InvariantCulture),
                                            GrossAmount = decimal.Parse(c.c.Element("GrossAmount").Value, System.Globalization.CultureInfo.InvariantCulture),
                                            TaxAmount = decimal.Parse(c.c.Element("TaxAmount").Value, System.Globalization.CultureInfo.InvariantCulture),
                                            ProductName = c.p.Element("Name").Value,
                                            ProductDescription = c.p.Element("Description").Value,
                                            Document = this,
                                            State = DocumentItemViewModel.DocumentItemState.Unchanged
                                        });
        }

    }
}
