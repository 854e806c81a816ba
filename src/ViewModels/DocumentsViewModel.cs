/*
 * Backs a WPF list of invoices, proformas and corrections by loading the stored documents into an
 * ObservableCollection, exposing them through a CollectionViewSource and narrowing that view with
 * a predicate built from the filter properties. Every filter setter stores its value, raises
 * change notification and reinstalls the predicate, which reads the properties live each time it
 * runs. Commands open DocumentDetailView as a modal dialog around a DocumentDetailViewModel. When
 * that dialog returns true, they write the result through FakturaModel.Current and then either add
 * to DocumentCollection or refresh the view. saveNewDocument is the shared path for every new
 * document and makes it CurrentDocument, which the print step after it depends on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using System.Collections.ObjectModel;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using FakturaMVVM.Views;
using FakturaMVVM.Models.Components;
using System.Windows.Input;

namespace FakturaMVVM.ViewModels
{
    public class DocumentsViewModel : Core.BaseViewModel
    {
        #region Constructor

        public DocumentsViewModel()
        {
            // Design mode skips the store, so DocumentCollection stays null there and the lazy
            // CollectionView getter builds a view over null.
            if (!IsInDesignMode)
            {
                DocumentCollection = FakturaModel.Current.Documents.LoadDocuments();
                // Assigning through the property raises CollectionView change notification. The
                // source is the same collection instance the commands later insert into and remove
                // from, so those edits show in the view.
                CollectionView = new CollectionViewSource();
                CollectionView.Source = DocumentCollection;
            }
        }

        #endregion Constructor

        #region Prperties

        /// <summary>
        /// Backing field for CollectionView; it stays null until the constructor or the getter's
        /// lazy path fills it.
        /// </summary>
        CollectionViewSource collectionView;

        string contractorNameFilter;
        /// <summary>
        /// Case-insensitive substring match on ContractorName; a null or empty value turns this
        /// check off.
        /// </summary>
        public string ContractorNameFilter
        {
            get { return contractorNameFilter; }
            set
            {
                contractorNameFilter = value;
                OnPropertyChanged("ContractorNameFilter");
                // Filter assigns a new predicate to View.Filter, and assigning it makes WPF re-run
                // the predicate over every item, so the list narrows as the user types.
                Filter();
            }
        }

        /// <summary>
        /// Inclusive lower bound on IssueDate, compared as full DateTime values; null disables it.
        /// </summary>
        DateTime? dateFromFilter;
        public DateTime? DateFromFilter
        {
            get { return dateFromFilter; }
            set
            {
                dateFromFilter = value;
                OnPropertyChanged("DateFromFilter");
                Filter();
            }
        }

        /// <summary>
        /// Inclusive upper bound on IssueDate, compared as full DateTime values; null disables it.
        /// </summary>
        DateTime? dateToFilter;
        public DateTime? DateToFilter
        {
            get { return dateToFilter; }
            set
            {
                dateToFilter = value;
                OnPropertyChanged("DateToFilter");
                Filter();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on UserName; a null or empty value turns this check
        /// off.
        /// </summary>
        string userNameFilter;
        public string UserNameFilter
        {
            get { return userNameFilter; }
            set
            {
                userNameFilter = value;
                OnPropertyChanged("UserNameFilter");
                Filter();
            }
        }

        /// <summary>
        /// Type switches, all on by default; a document shows only if the switch for its
        /// DocumentType is on.
        /// </summary>
        bool displayInvoice = true;
        public bool DisplayInvoice
        {
            get { return displayInvoice; }
            set
            {
                displayInvoice = value;
                OnPropertyChanged("DisplayInvoice");
                Filter();
            }
        }

        bool displayProforma = true;
        public bool DisplayProforma
        {
            get { return displayProforma; }
            set
            {
                displayProforma = value;
                OnPropertyChanged("DisplayProforma");
                Filter();
            }
        }

        bool displayCorrection = true;
        public bool DisplayCorrection
        {
            get { return displayCorrection; }
            set
            {
                displayCorrection = value;
                OnPropertyChanged("DisplayCorrection");
                Filter();
            }
        }

        /// <summary>
        /// When true, paid documents are hidden; unpaid ones show either way.
        /// </summary>
        bool displayOnlyUnpaid;
        public bool DisplayOnlyUnpaid
        {
            get { return displayOnlyUnpaid; }
            set
            {
                displayOnlyUnpaid = value;
                OnPropertyChanged("DisplayOnlyUnpaid");
                Filter();
            }
        }

        /// <summary>
        /// Commands are created on first read and cached here, so each getter returns the same
        /// instance on every later read.
        /// </summary>
        ICommand c_newProformaCommand;
        ICommand c_editDocumentCommand;
        ICommand c_deleteDocumentCommand;
        ICommand c_printInvoiceCommand;
        ICommand c_isPaidCommand;
        ICommand c_clearDateFromFilter;
        ICommand c_clearDateToFilter;
        ICommand c_newInvoiceCommand;
        ICommand c_newCorrectionCommand;

        #endregion

        #region Binding Property

        Document currentDocument;
        /// <summary>
        /// This is the selected row. Edit, Print, CreateSimilar and the print after saving all act
        /// on it, and saveNewDocument overwrites it with the newly saved document.
        /// </summary>
        public Document CurrentDocument
        {
            get { return currentDocument; }
            set
            {
                currentDocument = value;
                OnPropertyChanged("CurrentDocument");
            }
        }

        ObservableCollection<Document> documentCollection;
        /// <summary>
        /// The setter raises no notification and does not reach CollectionView, which keeps the
        /// collection it was created over.
        /// </summary>
        public ObservableCollection<Document> DocumentCollection
        {
            get { return documentCollection; }
            set
            {
                documentCollection = value;
            }
        }

        /// <summary>
        /// Built fresh from CurrentDocument on every read, so each binding read gets a new
        /// collection; it needs CurrentDocument to be set.
        /// </summary>
        public ObservableCollection<DocumentItemViewModel> DocumentItems
        {
            get { return CurrentDocument.LoadDocumentItemsCollection().ToObservableCollection(); }
        }

        public CollectionViewSource CollectionView
        {
            get
            {
                // Reached only when the constructor skipped its store branch (design mode) or
                // after CollectionView was set to null.
                if (collectionView == null)
                {
                    collectionView = new CollectionViewSource();
                    collectionView.Source = DocumentCollection;
                }

                return collectionView;
            }
            set
            {
                collectionView = value;
                OnPropertyChanged("CollectionView");
            }
        }

        #endregion

        #region Binding Commands
        ICommand createSimiliarCommand;
        /// <summary>
        /// Makes a new Invoice pre-filled with copies of the selected invoice's items; only the
        /// items carry over, and the header starts from a fresh Invoice.
        /// </summary>
        public ICommand CreateSimilarCommand
        {
            get
            {
                if (createSimiliarCommand == null)
                {
                    createSimiliarCommand = new RelayCommand(
                        param =>
                        {
                            // Trial gate shared with createInvoice; when CanRun is false the
                            // message is shown and no dialog opens.
                            if (!FakturaSettings.CanRun)
                            {
                                MessageBox.Show("Sorry. Trial version expired and you can't create new Invoices. Please register if you still want use program.",
                                                Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                            // CanExecute enables this only while CurrentDocument is an Invoice.
                            var document = CurrentDocument as Invoice;
                            // Only Yes proceeds; No and Cancel both leave without opening the
                            // dialog.
                            if (MessageBox.Show(string.Format("{0} {1} {2}", MessageResources.CreateAnInvoiceBasedOnDocument, document.Name, document.Number),
                               Resources.Message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                DocumentDetailViewModel model = new DocumentDetailViewModel(new Invoice(), document.CloneDocumentItems());
                                var documentDetailView = new DocumentDetailView()
                                {
                                    DataContext = model,
                                    Owner = Application.Current.MainWindow
                                };
                                documentDetailView.ShowDialog();

                                // Only a true dialog result stores the draft.
                                if (documentDetailView.DialogResult.Value)
                                {
                                    saveNewDocument(model);
                                    if (FakturaSettings.GlobalSettings.PrintDocumentAfterWrite)
                                    {
                                        UiServices.WaitCursor();
                                        // saveNewDocument has just made the new invoice
                                        // CurrentDocument, so this prints the copy, not the
                                        // invoice it was based on.
                                        PrintDialogView printDialogView = new PrintDialogView(CurrentDocument);
                                        printDialogView.ShowDialog();
                                    }
                                }
                            }
                        },
                        param =>
                        {
                            return CurrentDocument is Invoice;
                        });
                }

                return createSimiliarCommand;
            }
        }

        public ICommand EditDocumentCommand
        {
            get
            {
                if (c_editDocumentCommand == null)
                {
                    // Edits CurrentDocument in place: the detail model gets the document object
                    // itself, plus its items loaded fresh from the store.
                    c_editDocumentCommand = new RelayCommand(
                        arg =>
                        {
                            DocumentDetailViewModel detailModel = new
                                DocumentDetailViewModel(CurrentDocument, CurrentDocument.LoadDocumentItemsCollection().ToObservableCollection());
                            var documentDetailView = new DocumentDetailView()
                            {
                                DataContext = detailModel,
                                Owner = Application.Current.MainWindow
                            };

                            documentDetailView.ShowDialog();
                            if (documentDetailView.DialogResult.Value)
                            {
                                // Save-as-new stores the edited data as a separate document and
                                // returns before the original is updated or any item changes are
                                // written.
                                if (detailModel.saveAsNewDocument)
                                {
                                    saveNewDocument(detailModel);
                                    return;
                                }

                                FakturaModel.Current.Documents.Update(CurrentDocument, false);

                                // Items in any other state are left as they are, so only Added and
                                // Changed rows hit the store.
                                foreach (var item in detailModel.DocumentItems)
                                {
                                    if (item.State == DocumentItemViewModel.DocumentItemState.Added)
                                    {
                                        FakturaModel.Current.DocumentItems.Add(item);
                                        continue;
                                    }
                                    if (item.State == DocumentItemViewModel.DocumentItemState.Changed)
                                    {
                                        FakturaModel.Current.DocumentItems.Update(item);
                                        continue;
                                    }
                                }

                                // RemovedItems holds the rows taken out in the dialog; only those
                                // still marked Removed are deleted.
                                foreach (var item in detailModel.RemovedItems)
                                {
                                    if (item.State == DocumentItemViewModel.DocumentItemState.Removed)
                                        FakturaModel.Current.DocumentItems.Remove(item, false);
                                }

                                // Both stores are saved once, after all changes are queued, with
                                // documents first.
                                FakturaModel.Current.Documents.SaveChanges();
                                FakturaModel.Current.DocumentItems.SaveChanges();

                                // Refresh re-runs the filter over the edited values, since editing
                                // a document in place does not re-filter the view by itself; a row
                                // that no longer matches drops out here.
                                CollectionView.View.Refresh();
                            }
                        },
                        arg =>
                        {
                            // Enabled whenever a document is selected.
                            return CurrentDocument != null;
                        }
                        );
                }
                return c_editDocumentCommand;
            }
        }

        /// <summary>
        /// Acts on the command parameter, not CurrentDocument; CanExecute requires the parameter to
        /// be a Document.
        /// </summary>
        public ICommand DeleteDocumentCommand
        {
            get
            {
                if (c_deleteDocumentCommand == null)
                {
                    c_deleteDocumentCommand = new RelayCommand(
                        param =>
                        {

                            if (MessageBox.Show(MessageResources.DeleteSelectedDocument,
                                Resources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                // The document is removed from the store first and then from
                                // DocumentCollection, so the list stops showing it.
                                FakturaModel.Current.Documents.Remove((Document)param, true);
                                DocumentCollection.Remove((Document)param);
                                CollectionView.View.Refresh();
                            }
                        },
                        param => param is Document
                        );
                }
                return c_deleteDocumentCommand;
            }
        }

        /// <summary>
        /// Prints CurrentDocument whatever the parameter is; the wait cursor is set before the
        /// print dialog is built.
        /// </summary>
        public ICommand PrintInvoiceCommand
        {
            get
            {
                if (c_printInvoiceCommand == null)
                {
                    c_printInvoiceCommand = new RelayCommand(
                        param =>
                        {
                            UiServices.WaitCursor();
                            PrintDialogView printDialogView = new PrintDialogView(CurrentDocument);
                            printDialogView.ShowDialog();
                        }
                        );
                }
                return c_printInvoiceCommand;
            }
        }

        public ICommand IsPaidCommand
        {
            get
            {
                if (c_isPaidCommand == null)
                {
                    c_isPaidCommand = new RelayCommand(
                        param =>
                        {
                            // param is the row whose paid box was clicked; its binding has already
                            // set Paid to the box's new state.
                            FakturaModel.Current.Documents.Update((Document)param, "Paid", ((Document)param).Paid);
                        }
                        );
                }
                return c_isPaidCommand;
            }
        }

        public ICommand ClearDateFromFilter
        {
            get
            {
                if (c_clearDateFromFilter == null)
                {
                    c_clearDateFromFilter = new RelayCommand(
                        param =>
                        {
                            // Going through the property rather than the field reinstalls the
                            // filter and notifies the bound date picker.
                            DateFromFilter = null;
                        }
                        );
                }

                return c_clearDateFromFilter;
            }
        }

        public ICommand ClearDateToFilter
        {
            get
            {
                if (c_clearDateToFilter == null)
                {
                    c_clearDateToFilter = new RelayCommand(
                        param =>
                        {
                            // Going through the property rather than the field reinstalls the
                            // filter and notifies the bound date picker.
                            DateToFilter = null;
                        }
                        );
                }

                return c_clearDateToFilter;
            }
        }

        /// <summary>
        /// The two new-document commands share createInvoice; only the Document subtype passed in
        /// differs.
        /// </summary>
        public ICommand NewInvoiceCommand
        {
            get
            {
                if (c_newInvoiceCommand == null)
                {
                    c_newInvoiceCommand = new RelayCommand(
                        param =>
                        {
                            createInvoice(new Invoice());
                        }
                        );
                }

                return c_newInvoiceCommand;
            }
        }

        public ICommand NewProformaCommand
        {
            get
            {
                if (c_newProformaCommand == null)
                {
                    c_newProformaCommand = new RelayCommand(
                        param =>
                        {
                            createInvoice(new Proforma());
                        }
                        );
                }

                return c_newProformaCommand;
            }
        }

        /// <summary>
        /// The correction header comes from the invoice's CreateCorrection, and its items are
        /// copies of the invoice's own.
        /// </summary>
        public ICommand NewCorrectionCommand
        {
            get
            {
                if (c_newCorrectionCommand == null)
                {
                    c_newCorrectionCommand = new RelayCommand(
                        param =>
                        {
                            // The invoice comes from the command parameter, which CanExecute
                            // requires to be an Invoice.
                            var document = param as Invoice;
                            if (MessageBox.Show(string.Format("{0} {1} {2}", MessageResources.CreateCorrectionBasedOnInvoice, document.Name, document.Number),
                               Resources.Message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                DocumentDetailViewModel model = new DocumentDetailViewModel(document.CreateCorrection(), document.CloneDocumentItems());
                                var documentDetailView = new DocumentDetailView()
                                {
                                    DataContext = model,
                                    Owner = Application.Current.MainWindow
                                };
                                documentDetailView.ShowDialog();

                                if (documentDetailView.DialogResult.Value)
                                {
                                    saveNewDocument(model);
                                    if (FakturaSettings.GlobalSettings.PrintDocumentAfterWrite)
                                    {
                                        UiServices.WaitCursor();
                                        // Prints the saved correction, because saveNewDocument has
                                        // made it CurrentDocument.
                                        PrintDialogView printDialogView = new PrintDialogView(CurrentDocument);
                                        printDialogView.ShowDialog();
                                    }
                                }
                            }
                        },
                        param =>
                        {
                            return param is Invoice;
                        });
                }

                return c_newCorrectionCommand;
            }
        }
        #endregion Binding Commands

        #region Command-Methods

        /// <summary>
        /// Installs a predicate that reads the filter properties when it runs, so later changes
        /// apply on the next refresh. A row passes only when all four text and date checks pass,
        /// its type is switched on, and the paid rule holds.
        /// </summary>
        private void Filter()
        {

            CollectionView.View.Filter = e =>
            {
                bool userName = true;
                bool contractorName = true;
                bool dateFromCheck = true;
                bool dateToCheck = true;
                Document document = e as Document;

                if (!string.IsNullOrEmpty(ContractorNameFilter))
                {
                    // Invariant-culture, case-insensitive substring test; for example, the filter
                    // "sup" matches a contractor named "Office Supplies".
                    contractorName = document.ContractorName.IndexOf(ContractorNameFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                }

                if (!string.IsNullOrEmpty(UserNameFilter))
                {
                    userName = document.UserName.IndexOf(UserNameFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                }

                if (DateFromFilter.HasValue)
                {
                    dateFromCheck = document.IssueDate >= DateFromFilter.Value;
                }

                if (DateToFilter.HasValue)
                {
                    dateToCheck = document.IssueDate <= DateToFilter.Value;
                }

                if (userName && contractorName && dateFromCheck && dateToCheck)
                {
                    // A document whose type is none of these three never shows.
                    if ((DisplayCorrection && document.DocumentType == DocumentTypes.Correction) ||
                       (DisplayInvoice && document.DocumentType == DocumentTypes.Invoice) ||
                       (DisplayProforma && document.DocumentType == DocumentTypes.Proforma))
                    {
                        // Because && binds tighter than ||, this reduces to !Paid ||
                        // !DisplayOnlyUnpaid. An unpaid row always passes; a paid row passes only
                        // when DisplayOnlyUnpaid is false.
                        return ((DisplayOnlyUnpaid && !document.Paid) || (!DisplayOnlyUnpaid) && document.Paid) || !document.Paid;
                    }
                }

                return false;
            };
        }

        /// <summary>
        /// Shared by the new invoice and new proforma commands; the blank document's own item list
        /// seeds the dialog.
        /// </summary>
        private void createInvoice(Document document)
        {
            if (!FakturaSettings.CanRun)
            {
                MessageBox.Show("Sorry. Trial version expired and you can't create new Invoices. Please register if you still want use program.",
                                Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            DocumentDetailViewModel model = new DocumentDetailViewModel(document, document.LoadDocumentItemsCollection().ToObservableCollection());
            var documentDetailView = new DocumentDetailView()
            {
                DataContext = model,
                Owner = Application.Current.MainWindow
            };
            documentDetailView.ShowDialog();

            if (documentDetailView.DialogResult.Value)
            {
                saveNewDocument(model);
                if (FakturaSettings.GlobalSettings.PrintDocumentAfterWrite)
                {
                    UiServices.WaitCursor();
                    // CurrentDocument here is the document that saveNewDocument just stored.
                    PrintDialogView printDialogView = new PrintDialogView(CurrentDocument);
                    printDialogView.ShowDialog();
                }
            }

        }

        /// <summary>
        /// Stores model.Document and its items, makes it CurrentDocument and inserts it into
        /// DocumentCollection, which the bound view picks up.
        /// </summary>
        private void saveNewDocument(DocumentDetailViewModel model)
        {
            CurrentDocument = model.Document;
            // The document is added before its items so that each item copies the document's ID as
            // it stands after Add.
            FakturaModel.Current.Documents.Add(CurrentDocument, true);

            foreach (var item in model.DocumentItems)
            {
                item.DocumentID = CurrentDocument.ID;
                FakturaModel.Current.DocumentItems.Add(item);
            }
            // Item additions are saved once, after the loop, rather than one item at a time.
            FakturaModel.Current.DocumentItems.SaveChanges();

            // Index 0 puts the new document first in the source collection.
            DocumentCollection.Insert(0, model.Document);
        }

        #endregion
    }
}
