/*
 * Checks that the print view models and helpers hand the layouts the right values: VAT summary
 * rows and totals for invoices and corrections, the PDF file name a template proposes, the column
 * widths layout 2 binds, the printer name notification and the place of issue. Each test seeds its
 * own documents into the shared FakturaModel store through AddDocument. Tests that change global
 * settings save the old values first and put them back in a finally block, because every test
 * shares FakturaSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.PrintComponents;
using FakturaMVVM.ViewModels;
using Xunit;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// The data that the printed layouts bind: InvoiceViewModel and InvoiceCorrectionViewModel, the
    /// templates' PDF file names, the print dialog's printer and the place of issue.
    /// </summary>
    public class PrintTests
    {
        public PrintTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test.
            TestData.Use();
        }

        /// <summary>
        /// Saves a document with one item per (net, rate) pair; gross and VAT follow from the rate.
        /// </summary>
        static T AddDocument<T>(T document, params (decimal net, string rate)[] items) where T : Document
        {
            var model = FakturaModel.Current;
            // A fresh GUID in the name keeps this customer distinct from the ones other tests and
            // theory cases add.
            var customer = TestData.AddCustomer("Print Customer " + Guid.NewGuid().ToString("N"), "Kraków");
            // Every item uses this product, but the figures come from each item's own Rate, not
            // the product's 23.
            var product = new Product { Name = "Print Product", Index = "PP", Type = "2", Units = "pcs", Rate = "23", Description = "", Price1 = 10m };
            model.Products.Add(product);

            document.UserID = 1;
            document.ContractorID = customer.ID;
            document.ContractorName = customer.FullName;
            document.Number = "FV/7/2024";
            document.Person = "";
            document.PaymentType = 1;
            document.IssueDate = document.SellDate = document.DueDate = new DateTime(2024, 5, 6);
            // The stored Amount is the gross sum: (100, "23") and (50, "8") give 123 + 54 = 177.
            document.Amount = items.Sum(i => i.net * (1 + decimal.Parse(i.rate) / 100));
            // The items read document.ID, so they are built only after the document has been
            // added.
            model.Documents.Add(document, true);
            foreach (var (net, rate) in items)
            {
                // Gross comes from net and rate, and tax is what is left: 100 at "23" gives gross
                // 123 and tax 23. Each item's gross therefore always equals net plus tax.
                decimal gross = net * (1 + decimal.Parse(rate) / 100);
                model.DocumentItems.Add(new DocumentItem { DocumentID = document.ID, ProductID = product.ID, Amount = net, Units = "pcs", Quantity = 1, Rate = rate, NettAmount = net, TaxAmount = gross - net, GrossAmount = gross });
            }
            model.DocumentItems.SaveChanges();
            return document;
        }

        /// <summary>
        /// Runs the test with DisplayVAT set as given and puts the setting back afterwards.
        /// </summary>
        static void WithVat(bool displayVat, Action test)
        {
            // Every test shares this setting; restoring it in finally keeps a failing assertion
            // from leaving the changed value behind.
            bool saved = FakturaSettings.DocumentSettings.DisplayVAT;
            FakturaSettings.DocumentSettings.DisplayVAT = displayVat;
            try
            {
                test();
            }
            finally
            {
                FakturaSettings.DocumentSettings.DisplayVAT = saved;
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InvoiceSummaryHasOneRowPerVatRateAndATotal(bool displayVat)
        {
            // The two 23% lines share one row: net 100 + 20 = 120, tax 27.6, gross 147.6. The 8%
            // line gives 50, 4, 54, and the total row is 170, 31.6, 201.6.
            var invoice = AddDocument(new Invoice { TypeID = 1 }, (100m, "23"), (50m, "8"), (20m, "23"));

            WithVat(displayVat, () =>
            {
                var viewModel = new InvoiceViewModel(invoice);
                IList<InvoiceSummaryRow> rows = viewModel.SummaryItems;

                var expected = new List<(string, decimal, decimal, decimal)> { ("23", 120m, 27.6m, 147.6m), ("8", 50m, 4m, 54m) };
                expected.Add((string.Format("{0}:", Properties.InvoiceResources.Total), 170m, 31.6m, 201.6m));
                // Without VAT only the total row stays.
                Assert.Equal(displayVat ? expected : expected.Skip(2).ToList(),
                    rows.Select(r => (r.TaxRate, r.NettAmount, r.TaxAmount, r.GrossAmount)).ToList());
                // This holds for the per-rate rows and the total row alike.
                Assert.All(rows, r => Assert.Equal(r.GrossAmount, r.NettAmount + r.TaxAmount));
                // The gross total 201.6 is formatted N2 in the program's culture and followed by
                // the configured currency culture's Currency.
                Assert.Equal(string.Format("{0} {1}", 201.6m.ToString("N2", FakturaSettings.GetCultureInfo), FakturaSettings.GlobalSettings.CurrencyCulture.Currency),
                    viewModel.AmountCurrency);
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CorrectionSummaryGivesBeforeAfterAndDifference(bool displayVat)
        {
            // The parent's totals: 100 at 23% and 50 at 8% give net 150, tax 23 + 4 = 27, gross
            // 177.
            var invoice = AddDocument(new Invoice { TypeID = 1 }, (100m, "23"), (50m, "8"));
            // The correction lowers the 23% line to 80 (tax 18.4). After it the figures are net
            // 130, tax 22.4, gross 152.4, a difference of -20, -4.6, -24.6.
            var correction = AddDocument(new Correction { ParentID = invoice.ID }, (80m, "23"), (50m, "8"));

            WithVat(displayVat, () =>
            {
                var viewModel = new InvoiceCorrectionViewModel(correction);
                var rows = viewModel.SummaryItems.Select(r => (r.Description, r.NettAmount, r.TaxAmount, r.GrossAmount)).ToList();

                // The total row carries the difference, after minus before.
                var difference = (string.Format("{0}:", Properties.InvoiceResources.Total), -20m, -4.6m, -24.6m);
                var before = (string.Format("{0}:", Properties.InvoiceResources.BeforeCorrection), 150m, 27m, 177m);
                var after = (string.Format("{0}:", Properties.InvoiceResources.AfterCorrection), 130m, 22.4m, 152.4m);
                if (displayVat)
                {
                    // The difference first, then before and after, then the corrected items by rate.
                    Assert.Equal(new[] { difference, before, after }, rows.Take(3));
                    Assert.Equal(new[] { ("23", 80m, 18.4m, 98.4m), ("8", 50m, 4m, 54m) },
                        viewModel.SummaryItems.Skip(3).Select(r => (r.TaxRate, r.NettAmount, r.TaxAmount, r.GrossAmount)));
                }
                else
                {
                    // Without VAT the same three rows come in another order, and no per-rate rows
                    // follow.
                    Assert.Equal(new[] { before, after, difference }, rows);
                }
                // The amount shown is the difference, -24.6, not the 152.4 that AddDocument stored
                // as the correction's Amount.
                Assert.Equal(string.Format("{0} {1}", (-24.6m).ToString("N2", FakturaSettings.GetCultureInfo), FakturaSettings.GlobalSettings.CurrencyCulture.Currency),
                    viewModel.AmountCurrency);
                Assert.Equal(viewModel.AmountCurrency, viewModel.Outstanding);
                // The parent's summary ends with its total row, whose gross is 177.
                Assert.Equal(177m, viewModel.ParentSummaryItems.Last().GrossAmount);
            });
        }

        /// <summary>
        /// The templates take their document in GetIPrintFlowDocument, which builds a window; the
        /// test hands it the document directly.
        /// </summary>
        [Theory]
        [InlineData(typeof(PrintTemplate1))]
        [InlineData(typeof(PrintTemplate2))]
        public void TemplateNamesThePdfAfterTheDocument(Type templateType)
        {
            var invoice = new Invoice { TypeID = 1, Number = "FV/12/2024", ContractorName = "Acme" };
            var template = (IPrintFlowDocument)Activator.CreateInstance(templateType);
            // Writes the private field named document directly, so no window is needed. If that
            // field is renamed, GetField returns null and the test throws.
            templateType.GetField("document", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(template, invoice);

            // Name, contractor and number are joined by underscores, and the slashes of FV/12/2024
            // become underscores.
            Assert.Equal(invoice.Name + "_Acme_FV_12_2024.pdf", template.FileDialogFileName);
        }

        /// <summary>
        /// Layout 2 binds GridViewColumn.Width, a double, to these widths; WPF refuses a boxed int.
        /// </summary>
        [Theory]
        [InlineData(true, 232.0, 40.0)]
        [InlineData(false, 272.0, 0.0)]
        public void UnitsColumnWidthsAreDoubles(bool unitsVisible, double name, double units)
        {
            var converter = new Converters.BooleanToWidthConverter();

            // The parameter "Name" asks for the name column's width and null asks for the units
            // column's. The two always add up to 272: when units are hidden, their 40 goes to the
            // name column.
            Assert.Equal(name, Assert.IsType<double>(converter.Convert(unitsVisible, typeof(double), "Name", null)));
            Assert.Equal(units, Assert.IsType<double>(converter.Convert(unitsVisible, typeof(double), null, null)));
        }

        [Fact]
        public void SelectedPrinterNameNotifiesItsOwnName()
        {
            var viewModel = new PrintDialogViewModel();
            var raised = new List<string>();
            viewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            viewModel.SelectedPrinterName = "Office printer";

            // Exactly one notification, under the property's own name, so a binding to
            // SelectedPrinterName updates.
            Assert.Equal(new[] { "SelectedPrinterName" }, raised);
        }

        /// <summary>
        /// The document settings dialog stores the place of issue and whether to show it; the
        /// invoice printout takes the company's city or the other place.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PlaceOfIssueReachesTheInvoice(bool placeFromCompany)
        {
            var invoice = AddDocument(new Invoice { TypeID = 1 }, (10m, "23"));
            var stored = FakturaSettings.DocumentSettings;
            // Kept before the dialog's SaveCommand writes, so finally can restore them.
            var saved = (stored.PlaceFromCompany, stored.OtherPlaceName, stored.DisplayPlaceOfIssue);
            string city = FakturaModel.CompanyData.City;
            FakturaModel.CompanyData.City = "Company Town";
            try
            {
                // OtherPlaceName and DisplayPlaceOfIssue are set first, and then exactly one of
                // the two place choices is switched on.
                var settings = new DocumentSettingsViewModel { OtherPlaceName = "Other Town", DisplayPlaceOfIssue = true };
                if (placeFromCompany)
                    settings.PlaceFromCompany = true;
                else
                    settings.OtherPlace = true;
                // SaveCommand stores the choice in the shared FakturaSettings.DocumentSettings,
                // which the new InvoiceViewModel below reads.
                settings.SaveCommand.Execute(null);

                Assert.True(FakturaSettings.DocumentSettings.DisplayPlaceOfIssue);
                // PlaceFromCompany gives the company city set above; OtherPlace gives
                // OtherPlaceName.
                Assert.Equal(placeFromCompany ? "Company Town" : "Other Town", new InvoiceViewModel(invoice).PlaceOfIssue);
            }
            finally
            {
                FakturaModel.CompanyData.City = city;
                (stored.PlaceFromCompany, stored.OtherPlaceName, stored.DisplayPlaceOfIssue) = saved;
                // Save writes the restored values back to disk, because SaveCommand had already
                // saved the test's values.
                stored.Save();
            }
        }
    }
}
