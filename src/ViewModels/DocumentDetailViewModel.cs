/*
 * Drives the edit window for one sales document. The constructor copies the Document's fields into
 * notifying properties, and for a new document it first fills in dates, number and payment type.
 * Commands open dialogs to add products, pick a contractor or change the numbering. SaveCommand
 * writes the properties back onto Document and closes the window with a true dialog result. Each
 * item is a DocumentItemViewModel whose CalculateSummary callback points at calculateSummary, so
 * every gross change re-totals Amount. Validation errors on ContractorID and CorrectionType feed
 * HasErrors, which, like an empty item list, disables saving.
 */
using FakturaMVVM.Core;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Properties;
using FakturaMVVM.Utils;
using FakturaMVVM.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    /// <summary>
    /// Every command that opens a dialog or closes the window casts its command parameter to
    /// Window, so the view has to pass the owning window as the parameter.
    /// </summary>
    public class DocumentDetailViewModel : BaseNotifyErrorViewModel
    {
        string m_person = string.Empty;

        /// <summary>
        /// Chains to the single-argument constructor first, so Document and the copied fields are
        /// set before the items arrive. The items are then hooked to calculateSummary and totalled
        /// once, which replaces the Amount copied from the document with the sum of the items.
        /// </summary>
        public DocumentDetailViewModel(Document document, ObservableCollection<DocumentItemViewModel> documentItems) : this(document)
        {
            this.documentItems = documentItems;
            foreach (DocumentItemViewModel item in DocumentItems)
            {
                item.CalculateSummary = calculateSummary;
            }
            calculateSummary();
        }

        /// <summary>
        /// SaveAsInvoiceCommand replaces this with the created invoice, so after the window closes
        /// it may not be the object passed to the constructor.
        /// </summary>
        public Document Document { get; set; }

        /// <summary>
        /// An ID of 0 means a document not yet stored: it gets today's dates, a fresh number and
        /// the default payment type if it has none, before the fields below are copied from it.
        /// </summary>
        public DocumentDetailViewModel(Document document)
        {
            Document = document;

            if (document.ID == 0)
            {
                CreateDocument();
            }
            else if (document.DocumentType == DocumentTypes.Proforma)
            {
                // Only a stored proforma shows the save-as-invoice button; a new proforma keeps it
                // collapsed.
                SaveAsInvoiceButtonVisibility = Visibility.Visible;
            }

            // The correction panel is shown for any Correction instance, new or stored.
            if (Document is Correction)
            {
                if (document.ID != 0)
                {
                    // Assigned to the field, not the property, so a stored correction gets no
                    // validation error even when no cause matches its CorrectionID and
                    // SingleOrDefault yields null.
                    m_correctionType = FakturaSettings.CorrectionTypes.SingleOrDefault(s => s.ID == document.CorrectionID);
                }
                else
                {
                    // Goes through the setter, so a new correction under the pl-PL culture starts
                    // with the SelectCorrectionCause error and cannot be saved until a cause is
                    // chosen.
                    CorrectionType = null;
                }
                CorrectionVisibility = Visibility.Visible;
            }

            // These go through the setters for validation and notification; a ContractorID of 0
            // registers the ChooseCustomer error here.
            ContractorID = document.ContractorID;
            UserID = document.UserID;
            Amount = document.Amount;
            Number = document.Number;
            // Single throws unless exactly one configured payment type has the document's ID. For
            // a new document, CreateDocument has already replaced a 0 with the default.
            PaymentType = FakturaSettings.PaymentTypes.Single(s => s.ID == document.PaymentType);
            Person = document.Person;
            SellDate = document.SellDate;
            DueDate = document.DueDate;
            m_issueDate = document.IssueDate;
        }

        private void CreateDocument()
        {
            // Written onto Document itself, because the constructor copies the dates from there
            // afterwards.
            Document.IssueDate = DateTime.Today;
            Document.SellDate = DateTime.Today;
            // PaymentTerm is a settings string parsed as a day count in the current culture: "14"
            // gives a due date fourteen days from today. Text that does not parse throws.
            Document.DueDate = DateTime.Today.AddDays(double.Parse(FakturaSettings.GlobalSettings.PaymentTerm));
            // Setting 0 registers the ChooseCustomer error and lets the UserID getter fall back to
            // the current user; the constructor then assigns both again from the document.
            ContractorID = 0;
            UserID = 0;

            // Assigned to the backing field so the lazy Numeration getter reuses it; the number is
            // taken for today's issue date.
            numeration = Numeration.GetNumeration(Document, Document.IssueDate);
            Document.Number = numeration.GetNumber;
            // A payment type already on the document is kept; only 0 is replaced by the configured
            // default.
            if (Document.PaymentType == 0)
            {
                Document.PaymentType = FakturaSettings.GlobalSettings.PaymentType.ID;
            }
        }

        /// <summary>
        /// Created empty on first read when the single-argument constructor was used; the other
        /// constructor supplies the caller's collection, which the commands then change in place.
        /// </summary>
        public ObservableCollection<DocumentItemViewModel> DocumentItems
        {
            get
            {
                if (documentItems == null)
                    documentItems = new ObservableCollection<DocumentItemViewModel>();
                return documentItems;
            }
        }

        /// <summary>
        /// Holds stored items deleted in this window, marked Removed. Items added here and then
        /// deleted again never enter it.
        /// </summary>
        public ObservableCollection<DocumentItemViewModel> RemovedItems
        {
            get
            {
                if (removedItems == null)
                    removedItems = new ObservableCollection<DocumentItemViewModel>();
                return removedItems;
            }
        }

        /// <summary>
        /// Loaded from the model once, on first read. AddContractorCommand inserts into this copy,
        /// and SaveCommand looks the contractor name up here.
        /// </summary>
        public ObservableCollection<Contractor> Contractors
        {
            get
            {
                if (m_contractors == null)
                {
                    m_contractors = (FakturaModel.Current.Contractors.Load()).ToObservableCollection();
                }
                return m_contractors;
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                return FakturaModel.Current.Users.GetUsers;
            }
        }

        public string[] TaxRates
        {
            get
            {
                return FakturaSettings.GlobalSettings.TaxRates;
            }
        }

        /// <summary>
        /// A value of 0 means no contractor is chosen. It records an error under this property
        /// name, which makes HasErrors true and disables SaveCommand; any other value clears the
        /// error. The value is stored even when it is invalid.
        /// </summary>
        public int ContractorID
        {
            get
            {
                return m_contractorID;
            }
            set
            {
                if (value == 0)
                {
                    AddError(@"ContractorID", MessageResources.ChooseCustomer);
                }
                else
                {
                    RemoveError(@"ContractorID");
                }
                m_contractorID = value;

                OnPropertyChanged(@"ContractorID");
            }
        }

        /// <summary>
        /// A cause is required only for correction documents under the pl-PL culture. Elsewhere
        /// null is accepted and any earlier error is removed.
        /// </summary>
        public CorrectionType CorrectionType
        {
            get
            {
                return m_correctionType;
            }
            set
            {
                if (Document.DocumentType == DocumentTypes.Correction
                    && FakturaSettings.GlobalSettings.CurrentCultureName == "pl-PL"
                    && value == null)
                {
                    AddError(@"CorrectionType", MessageResources.SelectCorrectionCause);
                }
                else
                {
                    RemoveError(@"CorrectionType");
                }

                m_correctionType = value;
                OnPropertyChanged(@"CorrectionType");
            }
        }

        /// <summary>
        /// A 0 is replaced by the current user's ID on the next read and kept, so a new document
        /// defaults to the logged-in user.
        /// </summary>
        public int UserID
        {
            get
            {
                if (m_userID == 0)
                {
                    m_userID = FakturaSettings.CurrentUser.ID;
                }
                return m_userID;
            }
            set
            {
                m_userID = value;
                OnPropertyChanged(@"UserID");
            }
        }

        /// <summary>
        /// Falls back to the configured default payment type when none has been set.
        /// </summary>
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
                OnPropertyChanged(@"PaymentType");
            }
        }

        public string Number
        {
            get
            {
                return m_number;
            }
            set
            {
                m_number = value;
                OnPropertyChanged(@"Number");
            }
        }

        public decimal Amount
        {
            get
            {
                return m_amount;
            }
            set
            {
                m_amount = value;
                OnPropertyChanged(@"Amount");
            }
        }

        public string Person
        {
            get
            {
                return m_person;
            }
            set
            {
                m_person = value;
                OnPropertyChanged(@"Person");
            }
        }

        private DateTime m_issueDate;
        /// <summary>
        /// For an unsaved document (ID 0), a new issue date switches to the numeration for that
        /// date and takes its next number. A stored document keeps its number.
        /// </summary>
        public DateTime IssueDate
        {
            get
            {
                return m_issueDate;
            }
            set
            {
                m_issueDate = value;
                if (Document.ID == 0)
                {
                    Numeration = Numeration.ChangeDate(value);
                    Number = Numeration.GetNumber;
                }
                OnPropertyChanged(@"IssueDate");
            }
        }

        private DateTime m_sellDate;
        public DateTime SellDate
        {
            get
            {
                return m_sellDate;
            }
            set
            {
                m_sellDate = value;
                OnPropertyChanged(@"SellDate");
            }
        }

        private DateTime m_dueDate;
        public DateTime DueDate
        {
            get
            {
                return m_dueDate;
            }
            set
            {
                m_dueDate = value;
                OnPropertyChanged(@"DueDate");
            }
        }

        /// <summary>
        /// Gives the parent's name, a space, then its number: a parent named "Invoice" numbered
        /// "12/A" yields "Invoice 12/A". Other document types get an empty string.
        /// </summary>
        public string ParentDocument
        {
            get
            {
                if (Document is Correction)
                {
                    return string.Format("{0} {1}", Document.ParentDocuemt.Name, Document.ParentDocuemt.Number);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Only administrators may change the issuing user.
        /// </summary>
        public bool UsersIsEnabled
        {
            get
            {
                // Sprawdzam czy user ma uprawnienia
                if (FakturaSettings.CurrentUser.Admin)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This setter and the next raise no change notification; both values are set in the
        /// constructor, before the view reads them.
        /// </summary>
        public Visibility CorrectionVisibility
        {
            get
            {
                return correctionVisibility;
            }
            set
            {
                correctionVisibility = value;
            }
        }

        public Visibility SaveAsInvoiceButtonVisibility
        {
            get
            {
                return saveAsInvoiceButtonVisibility;
            }
            set
            {
                saveAsInvoiceButtonVisibility = value;
            }
        }

        /// <summary>
        /// Under the pl-PL culture the getter forces Visible and stores it, overriding anything
        /// set. Otherwise it returns the stored value, which is Collapsed by default.
        /// </summary>
        public Visibility CorrctionCauseVisibility
        {
            get
            {
                if (FakturaSettings.GlobalSettings.CurrentCultureName == "pl-PL")
                {
                    correctionCauseVisibility = Visibility.Visible;
                }

                return correctionCauseVisibility;
            }
            set
            {
                correctionCauseVisibility = value;
                OnPropertyChanged(@"CorrctionCauseVisibility");
            }
        }

        /// <summary>
        /// Opens the product picker as a modal dialog owned by the passed window. On OK it appends
        /// a new item in the Added state, built from the chosen product, price and quantity.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (c_addCommand == null)
                {
                    c_addCommand = new RelayCommand(param =>
                    {
                        var productListView = new ProductListView();
                        var productListViewModel = new ProductListViewModel();

                        productListView.DataContext = productListViewModel;
                        productListView.Owner = (Window)param;
                        productListView.ShowDialog();

                        if (productListView.DialogResult.Value)
                        {
                            // The initializer order matters. Amount and Quantity each recompute
                            // NettAmount, but Rate is still null, so no gross is computed yet.
                            // Setting Rate then computes gross while CalculateSummary is still
                            // null, because it is assigned last. A price of 50 and quantity 2 at
                            // rate "23" end with net 100 and gross 123.
                            DocumentItemViewModel item = new DocumentItemViewModel
                            {
                                ProductID = productListViewModel.Product.ID,
                                Amount = productListViewModel.Price,
                                DocumentID = Document.ID,
                                Units = productListViewModel.Product.Units,
                                Quantity = productListViewModel.Quantity,
                                Document = Document,
                                ProductName = productListViewModel.Product.Name,
                                Rate = productListViewModel.Product.Rate,
                                State = DocumentItemViewModel.DocumentItemState.Added,
                                CalculateSummary = calculateSummary
                            };
                            DocumentItems.Add(item);
                            // Needed because the initializer ran before the callback was attached,
                            // so the document total does not yet include this item.
                            item.CalculateSummary();
                            // Refreshes the default collection view so bound grids redraw the
                            // list.
                            CollectionViewSource.GetDefaultView(DocumentItems).Refresh();
                        }
                    });
                }
                return c_addCommand;
            }
        }

        /// <summary>
        /// Lets the user pick a contractor from the customer list. A contractor not yet in
        /// Contractors is inserted at the top so the selector can show it. Setting ContractorID
        /// then clears the missing-customer error.
        /// </summary>
        public ICommand AddContractorCommand
        {
            get
            {
                return c_addContractorCommand ?? (c_addContractorCommand = new RelayCommand(param =>
                                {
                                    var customerListView = new CustomersListView();
                                    customerListView.Owner = (Window)param;
                                    customerListView.ShowDialog();

                                    if (customerListView.DialogResult.Value)
                                    {
                                        var contractor = customerListView._listView.SelectedItem as Contractor;
                                        if (Contractors.Where(s => s.ID == contractor.ID).FirstOrDefault() == null)
                                        {
                                            Contractors.Insert(0, contractor);
                                        }

                                        ContractorID = contractor.ID;
                                    }

                                }));
            }
        }

        /// <summary>
        /// Runs only when the parameter is a DocumentItemViewModel. Items added in this window are
        /// simply dropped, while stored ones are marked Removed and kept in RemovedItems. The total
        /// is then recomputed without the item.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (c_deleteCommand == null)
                {
                    c_deleteCommand = new RelayCommand(param =>
                    {
                        var item = (DocumentItemViewModel)param;
                        if (item.State != DocumentItemViewModel.DocumentItemState.Added)
                        {
                            item.State = DocumentItemViewModel.DocumentItemState.Removed;
                            RemovedItems.Add(item);
                        }
                        DocumentItems.Remove(item);
                        calculateSummary();
                    },
                    param => param is DocumentItemViewModel);
                }
                return c_deleteCommand;
            }
        }

        private Numeration numeration;
        /// <summary>
        /// Built lazily from the document and the current IssueDate when CreateDocument has not set
        /// it. The IssueDate setter and the numeration dialog replace it.
        /// </summary>
        public Numeration Numeration
        {
            get
            {
                if (numeration == null)
                {
                    numeration = Numeration.GetNumeration(Document, IssueDate);
                }
                return numeration;
            }
            set
            {
                numeration = value;
            }
        }

        /// <summary>
        /// Set to true only by SaveAsInvoiceCommand, marking that Document now holds a newly
        /// created invoice.
        /// </summary>
        public bool saveAsNewDocument;

        /// <summary>
        /// Opens the numbering dialog on the current numeration with the prefix hidden. On OK the
        /// number entered there is always taken; the numeration is taken only when one was
        /// selected.
        /// </summary>
        public ICommand NumerationCommand
        {
            get
            {
                if (c_numerationCommand == null)
                {
                    c_numerationCommand = new RelayCommand(param =>
                    {
                        var win = (Window)param;
                        var numerationView = new DocumentNumerationView();
                        var numerationViewModel = new DocumentNumerationViewModel(Numeration, Document.DocumentType);
                        numerationViewModel.PrefixVisibility = Visibility.Collapsed;
                        numerationView.numerationUC.DataContext = numerationViewModel;
                        numerationView.Owner = win;
                        numerationView.ShowDialog();

                        if (numerationView.DialogResult.Value)
                        {
                            Number = numerationViewModel.Number;
                            if (numerationViewModel.SelectedNumeration != null)
                            {
                                Numeration = numerationViewModel.SelectedNumeration;
                            }
                        }
                    });
                }
                return c_numerationCommand;
            }
        }

        /// <summary>
        /// Copies every edited property onto Document, fills in ContractorName, then closes the
        /// window with a true result. It can run only when there are no validation errors and at
        /// least one item exists.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (c_saveCommand == null)
                {
                    c_saveCommand = new RelayCommand(param =>
                    {
                        Document.Amount = Amount;
                        Document.ContractorID = ContractorID;
                        Document.Number = Number;
                        Document.PaymentType = PaymentType.ID;
                        Document.Person = Person;
                        Document.UserID = UserID;
                        Document.IssueDate = IssueDate;
                        Document.SellDate = SellDate;
                        Document.DueDate = DueDate;
                        // Single requires the chosen contractor to appear exactly once in the
                        // loaded Contractors list; with no errors present, ContractorID is not 0.
                        Document.ContractorName = Contractors.Single(s => s.ID == ContractorID).FullName;

                        // A correction without a chosen cause leaves any CorrectionID already on
                        // the document unchanged.
                        if (Document.DocumentType == DocumentTypes.Correction && CorrectionType != null)
                        {
                            Document.CorrectionID = CorrectionType.ID;
                        }

                        // With this setting on, cash and card documents count as paid on save.
                        if (FakturaSettings.GlobalSettings.PaidWhenMoneyOrCard
                            && (Document.PaymentType == (int)PaymentTypes.Cash || Document.PaymentType == (int)PaymentTypes.Card))
                        {
                            // IsPaid is only ever set to true here; other payment types leave the
                            // existing flag as it was.
                            Document.IsPaid = true;
                        }

                        (param as Window).DialogResult = true;
                        (param as Window).Close();
                    },
                    param => !HasErrors && DocumentItems.Count > 0);
                }
                return c_saveCommand;
            }
        }

        /// <summary>
        /// After a Yes confirmation, swaps Document for an invoice created from the proforma, sets
        /// saveAsNewDocument and closes with a true result; No and Cancel do nothing. It needs at
        /// least one item but does not check validation errors, and the edited fields are not
        /// copied onto the proforma first.
        /// </summary>
        public ICommand SaveAsInvoiceCommand
        {
            get
            {
                if (c_saveAsInvoiceCommand == null)
                {
                    c_saveAsInvoiceCommand = new RelayCommand(param =>
                    {
                        if (MessageBox.Show(string.Format("{0} {1} {2}", MessageResources.CreateAnInvoiceBasedOnDocument, Document.Name, Document.Number), Resources.Message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question)
                            == MessageBoxResult.Yes)
                        {
                            saveAsNewDocument = true;
                            Document = (Document as Proforma).CreateInvoice();
                            (param as Window).DialogResult = true;
                            (param as Window).Close();
                        }

                    },
                    param => DocumentItems.Count > 0);
                }
                return c_saveAsInvoiceCommand;
            }
        }

        /// <summary>
        /// Remembers the window's height, width and state in the application settings. A minimized
        /// window is skipped so its size and state do not replace the stored ones.
        /// </summary>
        public ICommand WindowClosedCommand
        {
            get
            {
                if (c_closedWindowCommand == null)
                {
                    c_closedWindowCommand = new RelayCommand(param =>
                    {
                        var win = (Window)param;
                        if (win.WindowState != WindowState.Minimized)
                        {
                            Properties.Settings.Default.DocumentDetailWindow_Height = win.ActualHeight;
                            Properties.Settings.Default.DocumentDetailWindow_Width = win.ActualWidth;
                            Properties.Settings.Default.DocumentDetailWindow_WindowState = (int)win.WindowState;
                        }
                    });
                }
                return c_closedWindowCommand;
            }
        }

        #region private

        private int m_userID;
        private int m_contractorID;
        private string m_number;
        private decimal m_amount;
        private PaymentType m_paymentType;
        private CorrectionType m_correctionType;
        private ObservableCollection<DocumentItemViewModel> documentItems;
        private ObservableCollection<DocumentItemViewModel> removedItems;
        private ObservableCollection<Contractor> m_contractors;
        private Visibility correctionVisibility = Visibility.Collapsed;
        private Visibility saveAsInvoiceButtonVisibility = Visibility.Collapsed;
        private Visibility correctionCauseVisibility = Visibility.Collapsed;

        private ICommand c_addCommand;
        private ICommand c_addContractorCommand;
        private ICommand c_deleteCommand;
        private ICommand c_numerationCommand;
        private ICommand c_saveCommand;
        private ICommand c_saveAsInvoiceCommand;
        private ICommand c_closedWindowCommand;

        #endregion

        public DocumentItemViewModel CurrentDocumentItem { get; set; }

        /// <summary>
        /// Sums the items' gross amounts after rounding each to two decimals, with halves rounded
        /// away from zero, then sets Amount. Gross amounts of 10.005 and 2.125 give 10.01 + 2.13 =
        /// 12.14, whereas rounding the raw sum would give 12.13. With no items the total is 0.00.
        /// </summary>
        private void calculateSummary()
        {
            decimal amount = 0.00m;

            foreach (var item in DocumentItems)
            {
                amount += Math.Round(item.GrossAmount, 2, MidpointRounding.AwayFromZero);
            }

            Amount = amount;
        }
    }

}
