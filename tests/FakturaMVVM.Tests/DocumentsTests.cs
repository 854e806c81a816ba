/*
 * Each test makes its own customer with a GUID in the name and saves documents and items for it in
 * the shared test store. It then replays what the Documents tab and editor commands do: it builds
 * a DocumentDetailViewModel over an item collection, runs SaveCommand with a bare Window standing
 * for the dialog, and saves through DocumentsViewModel or the stores. The constructor signs in a
 * test admin and stores one product; Dispose restores the previous user, so the tests can run in
 * any order. The checks read documents back through the stores to confirm totals, item states,
 * filters, numbering, payment status and deletes.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Utils;
using FakturaMVVM.ViewModels;
using Xunit;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// Documents tab and document editor. The dialogs never open here: each test drives the view
    /// models and stores that the commands join after their dialogs return.
    /// </summary>
    public class DocumentsTests : IDisposable
    {
        /// <summary>
        /// The user who was signed in before the test; Dispose puts it back so later tests see it
        /// unchanged.
        /// </summary>
        readonly User previousUser;
        /// <summary>
        /// One product per test instance, priced 10 at rate 23, which every NewItem refers to.
        /// </summary>
        readonly Product product;

        public DocumentsTests()
        {
            TestData.Use();
            previousUser = FakturaSettings.CurrentUser;
            // The editor falls back to the signed-in user.
            FakturaSettings.CurrentUser = new User { ID = 1, Admin = true };
            product = new Product { Name = "Docs Product", Index = "DP", Type = "1", Units = "pcs", Rate = "23", Description = "", Price1 = 10m };
            FakturaModel.Current.Products.Add(product, true);
        }

        public void Dispose()
        {
            FakturaSettings.CurrentUser = previousUser;
        }

        /// <summary>
        /// All these customers share a city; only the GUID in the name tells them apart.
        /// </summary>
        static Contractor AddCustomer(string name) => TestData.AddCustomer(name, "Gdynia");

        /// <summary>
        /// Saves a document with payment type 2 (transfer), due 14 days after issue and numbered
        /// T/1 by default; the type parameter lets one helper make invoices, pro formas and
        /// corrections.
        /// </summary>
        static T AddDocument<T>(Contractor customer, DateTime issueDate, bool paid = false, string number = "T/1") where T : Document, new()
        {
            var document = new T { UserID = 1, ContractorID = customer.ID, Number = number, Amount = 12.3m, Person = "", PaymentType = 2,
                IssueDate = issueDate, SellDate = issueDate, DueDate = issueDate.AddDays(14), Paid = paid };
            FakturaModel.Current.Documents.Add(document, true);
            return document;
        }

        /// <summary>
        /// An item as DocumentDetailViewModel.AddCommand builds it from the chosen product, price
        /// and quantity.
        /// </summary>
        DocumentItemViewModel NewItem(Document document, decimal price, int quantity)
        {
            return new DocumentItemViewModel { ProductID = product.ID, Amount = price, DocumentID = document.ID, Units = product.Units, Quantity = quantity,
                Document = document, ProductName = product.Name, Rate = product.Rate, State = DocumentItemViewModel.DocumentItemState.Added };
        }

        /// <summary>
        /// Calls the private saveNewDocument of DocumentsViewModel by reflection, because the
        /// command around it first shows a dialog; if the method is renamed, GetMethod returns null
        /// and Invoke throws.
        /// </summary>
        static void SaveNewDocument(DocumentsViewModel documents, DocumentDetailViewModel detail)
        {
            typeof(DocumentsViewModel).GetMethod("saveNewDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(documents, new object[] { detail });
        }

        [Fact]
        public void NewInvoiceWithTwoItemsIsSavedAndListedNewestFirst()
        {
            var customer = AddCustomer("Docs New " + Guid.NewGuid().ToString("N"));
            var older = AddDocument<Invoice>(customer, DateTime.Today.AddDays(-30));

            // As createInvoice opens the editor, with the two items AddCommand would add.
            var invoice = new Invoice();
            // The item collection of an unsaved invoice, wrapped so that the editor can add to it.
            var items = invoice.LoadDocumentItemsCollection().ToObservableCollection();
            items.Add(NewItem(invoice, 10m, 2));
            items.Add(NewItem(invoice, 2.5m, 3));
            var detail = new DocumentDetailViewModel(invoice, items);
            // Save stays disabled until a customer is chosen.
            Assert.False(detail.SaveCommand.CanExecute(null));
            detail.ContractorID = customer.ID;
            var window = new Window();
            // SaveCommand takes the dialog window and, on success, closes it with DialogResult
            // true.
            detail.SaveCommand.Execute(window);
            Assert.True(window.DialogResult);

            var documents = new DocumentsViewModel();
            SaveNewDocument(documents, detail);
            // The new document goes to the top of the tab's list as the same object, not as a
            // reloaded copy.
            Assert.Same(invoice, documents.DocumentCollection[0]);

            var listed = FakturaModel.Current.Documents.LoadDocuments().Where(d => d.ContractorID == customer.ID).ToList();
            // Listed newest first: today's invoice comes before the one issued 30 days earlier.
            Assert.Equal(new[] { invoice.ID, older.ID }, listed.Select(d => d.ID));
            var saved = listed[0];
            Assert.IsType<Invoice>(saved);
            Assert.Equal(customer.FullName, saved.ContractorName);
            Assert.Equal(detail.Number, saved.Number);
            // Gross lines 24.60 and 9.225, each rounded before summing.
            Assert.Equal(33.83m, saved.Amount);
            var savedItems = saved.LoadDocumentItemsCollection().ToList();
            Assert.Equal(new[] { 2, 3 }, savedItems.Select(i => i.Quantity));
            // Stored items keep the unrounded gross of 9.225; the rounding only shapes the
            // document total.
            Assert.Equal(new[] { 24.6m, 9.225m }, savedItems.Select(i => i.GrossAmount));
        }

        [Fact]
        public void DatesSavedUnderOneRegionalFormatAreReadUnderAnother()
        {
            // The body starts under en-US and switches to pl-PL before loading, so saving and
            // reading use different date formats.
            TestData.UnderCultureAlone("en-US", () =>
            {
                var invoice = AddDocument<Invoice>(AddCustomer("Docs Dates " + Guid.NewGuid().ToString("N")), new DateTime(2024, 12, 3));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
                Document loaded = FakturaModel.Current.Documents.Load(invoice.ID);
                // All three dates must come back unchanged, including the due date 14 days after
                // issue.
                Assert.Equal(new[] { new DateTime(2024, 12, 3), new DateTime(2024, 12, 3), new DateTime(2024, 12, 17) }, new[] { loaded.IssueDate, loaded.SellDate, loaded.DueDate });
            });
        }

        [Fact]
        public void EditAddsChangesAndRemovesItems()
        {
            var customer = AddCustomer("Docs Edit " + Guid.NewGuid().ToString("N"));
            var stored = AddDocument<Invoice>(customer, DateTime.Today);
            // Two stored items priced at 10, with quantities 1 and 2.
            foreach (var quantity in new[] { 1, 2 })
            {
                FakturaModel.Current.DocumentItems.Add(NewItem(stored, 10m, quantity));
            }
            // Add only queues the items; SaveChanges writes them to the store.
            FakturaModel.Current.DocumentItems.SaveChanges();

            // As EditDocumentCommand opens the editor on the listed document.
            var document = new DocumentsViewModel().DocumentCollection.Single(d => d.ID == stored.ID);
            var detail = new DocumentDetailViewModel(document, document.LoadDocumentItemsCollection().ToObservableCollection());
            var kept = detail.DocumentItems[0];
            var removed = detail.DocumentItems[1];
            // Changing the quantity of a loaded item marks it Changed.
            kept.Quantity = 5;
            var added = NewItem(document, 4m, 1);
            var dropped = NewItem(document, 1m, 1);
            detail.DocumentItems.Add(added);
            detail.DocumentItems.Add(dropped);
            // Deleting an item added in this session simply drops it, while deleting a stored item
            // records it in RemovedItems for the later delete.
            detail.DeleteCommand.Execute(dropped);
            detail.DeleteCommand.Execute(removed);
            Assert.Equal(DocumentItemViewModel.DocumentItemState.Changed, kept.State);
            Assert.Equal(new[] { removed }, detail.RemovedItems);
            detail.SaveCommand.Execute(new Window());

            // The writes EditDocumentCommand makes once the editor returns true.
            FakturaModel.Current.Documents.Update(document, false);
            foreach (var item in detail.DocumentItems)
            {
                // Only Added and Changed items are written; untouched items need no write.
                if (item.State == DocumentItemViewModel.DocumentItemState.Added)
                    FakturaModel.Current.DocumentItems.Add(item);
                else if (item.State == DocumentItemViewModel.DocumentItemState.Changed)
                    FakturaModel.Current.DocumentItems.Update(item);
            }
            foreach (var item in detail.RemovedItems)
            {
                FakturaModel.Current.DocumentItems.Remove(item, false);
            }
            FakturaModel.Current.Documents.SaveChanges();
            FakturaModel.Current.DocumentItems.SaveChanges();

            var saved = FakturaModel.Current.Documents.LoadDocuments().Single(d => d.ID == stored.ID);
            // The kept item is 5 times 10, so 50 net and 61.50 gross; the added item is 4 net and
            // 4.92 gross; together they make 66.42.
            Assert.Equal(66.42m, saved.Amount);
            var items = saved.LoadDocumentItemsCollection().ToList();
            // Only the kept and added items remain, in that order; the removed and dropped ones
            // are gone.
            Assert.Equal(new[] { kept.ID, added.ID }, items.Select(i => i.ID));
            Assert.Equal(new[] { 50m, 4m }, items.Select(i => i.NettAmount));
        }

        /// <summary>
        /// Rows A to D are an unpaid invoice, a paid invoice, a pro forma and a correction for the
        /// filtered customer; E is another customer's invoice, which the name filter always hides.
        /// The date case keeps B and C, which are dated on its two bounds, so both bounds are
        /// inclusive, and the unpaid-only case drops just the paid B.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, false, null, null, "ABCD")]
        [InlineData(true, false, false, false, null, null, "AB")]
        [InlineData(false, true, true, false, null, null, "CD")]
        [InlineData(true, true, true, true, null, null, "ACD")]
        [InlineData(true, true, true, false, "2024-03-10", "2024-03-20", "BC")]
        public void FiltersPickTypePaymentCustomerAndDates(bool invoice, bool proforma, bool correction, bool onlyUnpaid, string from, string to, string expected)
        {
            var token = Guid.NewGuid().ToString("N");
            // An upper-case name matched by the lower-case token shows that the customer filter
            // ignores case.
            var customer = AddCustomer("Docs Filter " + token.ToUpperInvariant());
            var documents = new Document[]
            {
                AddDocument<Invoice>(customer, new DateTime(2024, 3, 1)),
                AddDocument<Invoice>(customer, new DateTime(2024, 3, 10), paid: true),
                AddDocument<Proforma>(customer, new DateTime(2024, 3, 20)),
                AddDocument<Correction>(customer, new DateTime(2024, 3, 30)),
                AddDocument<Invoice>(AddCustomer("Docs Other " + Guid.NewGuid().ToString("N")), new DateTime(2024, 3, 15)),
            };
            // Maps each document ID to a letter from A to E by its position, so the shown set
            // reads as a short string.
            var names = documents.Select((d, i) => new { d.ID, Name = (char)('A' + i) }).ToDictionary(d => d.ID, d => d.Name);

            var vm = new DocumentsViewModel();
            vm.ContractorNameFilter = token;
            vm.DisplayInvoice = invoice;
            vm.DisplayProforma = proforma;
            vm.DisplayCorrection = correction;
            vm.DisplayOnlyUnpaid = onlyUnpaid;
            vm.DateFromFilter = from == null ? (DateTime?)null : DateTime.Parse(from);
            vm.DateToFilter = to == null ? (DateTime?)null : DateTime.Parse(to);

            // Documents from other tests in the shared store are ignored and the letters are
            // sorted, so only which rows show is compared, not their order.
            var shown = vm.CollectionView.View.Cast<Document>().Where(d => names.ContainsKey(d.ID)).OrderBy(d => names[d.ID]);
            Assert.Equal(expected, string.Concat(shown.Select(d => names[d.ID])));
        }

        [Fact]
        public void CorrectionIsCreatedFromInvoice()
        {
            var customer = AddCustomer("Docs Correction " + Guid.NewGuid().ToString("N"));
            var invoice = AddDocument<Invoice>(customer, DateTime.Today);

            // The correction takes the customer and amount from the invoice, links back to it
            // through ParentID and is numbered with today's correction numbering.
            var correction = invoice.CreateCorrection();

            Assert.Equal((int)DocumentTypes.Correction, correction.TypeID);
            Assert.Equal(invoice.ID, correction.ParentID);
            Assert.Equal(customer.ID, correction.ContractorID);
            Assert.Equal(invoice.Amount, correction.Amount);
            Assert.Equal(Numeration.GetNumeration(new Correction(), DateTime.Today).GetNumber, correction.Number);
            Assert.StartsWith(FakturaSettings.DocumentSettings.CorrectionPrefix + "/", correction.Number);
            // The editor shows the corrected invoice.
            var detail = new DocumentDetailViewModel(correction, invoice.CloneDocumentItems());
            // ParentDocument joins the invoice's Name with its number, here the helper's default
            // T/1.
            Assert.Equal(invoice.Name + " T/1", detail.ParentDocument);
            // It keeps the invoice's transfer payment, not the settings' default.
            Assert.Equal(invoice.PaymentType, detail.PaymentType.ID);
        }

        [Fact]
        public void ProformaIsSavedAsInvoice()
        {
            var customer = AddCustomer("Docs Proforma " + Guid.NewGuid().ToString("N"));
            // Issued 40 days ago with a number of its own, so the dates and number of the new
            // invoice can only come from the conversion.
            var proforma = AddDocument<Proforma>(customer, DateTime.Today.AddDays(-40), number: "P/2024/1");
            FakturaModel.Current.DocumentItems.Add(NewItem(proforma, 10m, 1));
            FakturaModel.Current.DocumentItems.SaveChanges();
            var detail = new DocumentDetailViewModel(proforma, proforma.LoadDocumentItemsCollection().ToObservableCollection());

            // What SaveAsInvoiceCommand does after its question, then EditDocumentCommand's
            // save-as-new path.
            detail.Document = proforma.CreateInvoice();
            detail.saveAsNewDocument = true;
            Assert.Equal(Numeration.GetNumeration(new Invoice(), DateTime.Today).GetNumber, detail.Document.Number);
            SaveNewDocument(new DocumentsViewModel(), detail);

            // The new invoice is found by its ParentID, which points back at the pro forma.
            var invoice = FakturaModel.Current.Documents.LoadDocuments().Single(d => d.ParentID == proforma.ID);
            Assert.IsType<Invoice>(invoice);
            Assert.Equal(customer.ID, invoice.ContractorID);
            Assert.Equal(proforma.Amount, invoice.Amount);
            Assert.Equal(detail.Document.Number, invoice.Number);
            Assert.DoesNotContain(FakturaSettings.DocumentSettings.ProformaPrefix, invoice.Number);
            // Issued today, with the pro forma's 14 days to pay.
            Assert.Equal(new[] { DateTime.Today, DateTime.Today, DateTime.Today.AddDays(14) }, new[] { invoice.IssueDate, invoice.SellDate, invoice.DueDate });
            // Each document ends up with one item, so the item is copied to the invoice rather
            // than moved.
            Assert.Single(invoice.LoadDocumentItemsCollection());
            Assert.Single(proforma.LoadDocumentItemsCollection());
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(3, true)]
        [InlineData(4, false)]
        [InlineData(5, false)]
        public void PaidWhenCashSetsOnlyCashAndCardPaid(int paymentType, bool paid)
        {
            // These cases only hold while PaidWhenMoneyOrCard is switched on in the test data.
            Assert.True(FakturaSettings.GlobalSettings.PaidWhenMoneyOrCard);
            var invoice = new Invoice();
            var detail = new DocumentDetailViewModel(invoice, new ObservableCollection<DocumentItemViewModel> { NewItem(invoice, 10m, 1) });
            detail.ContractorID = AddCustomer("Docs Paid " + Guid.NewGuid().ToString("N")).ID;
            detail.PaymentType = FakturaSettings.PaymentTypes.Single(t => t.ID == paymentType);
            // Paid is set during SaveCommand from the chosen payment type: types 1 and 3 mark the
            // invoice paid, types 4 and 5 do not.
            detail.SaveCommand.Execute(new Window());
            Assert.Equal(paid, invoice.Paid);
        }

        [Fact]
        public void DeleteRemovesTheDocumentsItems()
        {
            var customer = AddCustomer("Docs Delete " + Guid.NewGuid().ToString("N"));
            var deleted = AddDocument<Invoice>(customer, DateTime.Today);
            var kept = AddDocument<Invoice>(customer, DateTime.Today);
            // Two items sit on the deleted invoice and one on the kept invoice, so the delete has
            // to remove exactly its own items.
            foreach (var document in new[] { deleted, deleted, kept })
            {
                FakturaModel.Current.DocumentItems.Add(NewItem(document, 1m, 1));
            }
            FakturaModel.Current.DocumentItems.SaveChanges();

            // Removing a document with the save flag on also removes its items from the item
            // store.
            FakturaModel.Current.Documents.Remove(deleted, true);

            Assert.DoesNotContain(FakturaModel.Current.Documents.Load(), d => d.ID == deleted.ID);
            Assert.Empty(FakturaModel.Current.DocumentItems.Load(deleted.ID));
            Assert.Single(FakturaModel.Current.DocumentItems.Load(kept.ID));
        }

        /// <summary>
        /// Net is price times quantity, tax is net times the rate percent and gross is their sum,
        /// all unrounded: 12.50 times 3 is 37.50, 23% of that is 8.625, and the gross is 46.125.
        /// </summary>
        [Theory]
        [InlineData("12.50", 3, "23", "37.50", "8.625", "46.125")]
        [InlineData("10", 2, "0", "20", "0", "20")]
        public void ItemComputesNetTaxAndGross(string price, int quantity, string rate, string net, string tax, string gross)
        {
            // The expected values are parsed with the invariant culture, so the dot decimals read
            // the same under any regional format.
            var item = new DocumentItemViewModel { Rate = rate, Quantity = quantity, Amount = decimal.Parse(price, System.Globalization.CultureInfo.InvariantCulture) };

            Assert.Equal(decimal.Parse(net, System.Globalization.CultureInfo.InvariantCulture), item.NettAmount);
            Assert.Equal(decimal.Parse(tax, System.Globalization.CultureInfo.InvariantCulture), item.TaxAmount);
            Assert.Equal(decimal.Parse(gross, System.Globalization.CultureInfo.InvariantCulture), item.GrossAmount);
        }

        [Fact]
        public void CommandsActOnTheRowTheyAreGiven()
        {
            var customer = AddCustomer("Docs Row " + Guid.NewGuid().ToString("N"));
            var stored = AddDocument<Invoice>(customer, DateTime.Today);
            var vm = new DocumentsViewModel();
            var row = vm.DocumentCollection.Single(d => d.ID == stored.ID);

            // The paid box toggles its row's IsPaid, with no row selected.
            row.IsPaid = true;
            // IsPaidCommand saves whatever IsPaid value is already set on the row it is given.
            vm.IsPaidCommand.Execute(row);
            Assert.True(FakturaModel.Current.Documents.Load(stored.ID).Paid);

            // With a row selected but no parameter both commands are disabled, and with no
            // selection but the row passed in they are enabled, so they look only at their
            // parameter.
            vm.CurrentDocument = row;
            Assert.False(vm.NewCorrectionCommand.CanExecute(null));
            Assert.False(vm.DeleteDocumentCommand.CanExecute(null));
            vm.CurrentDocument = null;
            Assert.True(vm.NewCorrectionCommand.CanExecute(row));
            Assert.True(vm.DeleteDocumentCommand.CanExecute(row));
        }
    }
}
