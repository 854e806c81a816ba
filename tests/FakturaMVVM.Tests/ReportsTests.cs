/*
 * Checks the four report kinds by reading the rows each one builds in its private ReportItems
 * query, without rendering them. The constructor seeds a fixed set of customers, products and
 * documents once per run, guarded by the static alpha, and the expected rows are totalled by hand
 * from that data. Row formats the numbers invariantly, so they compare the same under any culture.
 * Month names and dates in the expected rows are formatted in the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Reports;
using FakturaMVVM.ViewModels;
using Xunit;
using static System.FormattableString;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// The reports' rows and totals (their ReportItems; rendering needs WPF). Documents lie in
    /// 2041-2043, which other tests leave alone: 2041 two months, two customers, two VAT rates;
    /// 2043 a pro-forma and a corrected invoice.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// Static, so the seeded data outlives the per-test instances xUnit creates; alpha also
        /// serves as the already-seeded flag.
        /// </summary>
        static Contractor alpha, beta;
        static Product p23, p8;

        public ReportsTests()
        {
            TestData.Use();
            if (alpha != null)
            {
                // Returning early keeps a later test from adding the same documents again and
                // doubling every total.
                return;
            }
            var model = FakturaModel.Current;
            alpha = TestData.AddCustomer("Alpha Reports", "Aville");
            beta = TestData.AddCustomer("Beta Reports", "Bville");
            model.Products.Add(p23 = new Product { Name = "Report product 23", Index = "RPT-23", Type = "2", Units = "pcs", Rate = "23", Description = "", Price1 = 100m });
            model.Products.Add(p8 = new Product { Name = "Report product 8", Index = "RPT-8", Type = "2", Units = "pcs", Rate = "8", Description = "", Price1 = 100m });

            // Alpha, 10 March, paid: net 200 + 100 = 300, gross 246 + 108 = 354, tax 54.
            Add(new Invoice(), alpha, new DateTime(2041, 3, 10), true, (p23, 2, 200m, 246m), (p8, 1, 100m, 108m));
            // Beta, 25 March, unpaid: net 100, tax 23, gross 123. March therefore has 400 net, 477
            // gross, 354 paid and 123 owed.
            Add(new Invoice(), beta, new DateTime(2041, 3, 25), false, (p23, 1, 100m, 123m));
            // Beta, 5 April, paid: net 300, tax 24, gross 324. With the 20 April invoice (50,
            // 11.5, 61.5), April has 350, 35.5, 385.5 with 324 paid.
            Add(new Invoice(), beta, new DateTime(2041, 4, 5), true, (p8, 3, 300m, 324m));
            Add(new Invoice(), alpha, new DateTime(2041, 4, 20), false, (p23, 1, 50m, 61.5m));

            Add(new Invoice(), alpha, new DateTime(2043, 5, 10), true, (p23, 1, 100m, 123m));
            // The pro-forma's 615 must not appear in any 2043 total.
            Add(new Proforma(), alpha, new DateTime(2043, 5, 11), false, (p23, 5, 500m, 615m));
            // Kept so the correction can point at it. The 2043 totals then count 123 from May and
            // 216 from the correction, not this invoice's 108.
            var corrected = Add(new Invoice(), beta, new DateTime(2043, 6, 12), false, (p8, 2, 100m, 108m));
            Add(new Correction { ParentID = corrected.ID }, beta, new DateTime(2043, 6, 20), false, (p8, 4, 200m, 216m));
            // Saved once, after every document has been added.
            model.Documents.SaveChanges();
            model.DocumentItems.SaveChanges();
        }

        static Document Add(Document d, Contractor customer, DateTime issued, bool paid, params (Product product, int quantity, decimal net, decimal gross)[] items)
        {
            d.UserID = 1;
            d.ContractorID = customer.ID;
            d.Number = "RPT";
            d.Person = "";
            d.PaymentType = 1;
            d.IssueDate = d.SellDate = d.DueDate = issued;
            d.Paid = paid;
            FakturaModel.Current.Documents.Add(d);
            foreach (var i in items)
            {
                // The unit price is net over quantity: 200 for 2 gives 100.
                FakturaModel.Current.DocumentItems.Add(new DocumentItem { DocumentID = d.ID, ProductID = i.product.ID, Amount = i.net / i.quantity, Units = "pcs", Quantity = i.quantity,
                    Rate = i.product.Rate, NettAmount = i.net, TaxAmount = i.gross - i.net, GrossAmount = i.gross });
            }
            return d;
        }

        static ReportsViewModel Range(int fromYear, int toYear)
        {
            // Whole calendar years, from 1 January of the first year to 31 December of the last.
            return new ReportsViewModel { DateFrom = new DateTime(fromYear, 1, 1), DateTo = new DateTime(toYear, 12, 31) };
        }

        /// <summary>
        /// The report's rows: the deferred query in its private ReportItems field, nothing public
        /// gives them.
        /// </summary>
        static List<ReportItem> Items(ReportBase report)
        {
            var field = report.GetType().GetField("ReportItems", BindingFlags.NonPublic | BindingFlags.Instance);
            // ToList runs the deferred query once, so the rows reflect the store at the moment of
            // the call.
            return ((IEnumerable<ReportItem>)field.GetValue(report)).ToList();
        }

        /// <summary>
        /// One row as "name: invoices quantity net tax gross paid balance".
        /// </summary>
        static string Row(ReportItem r)
        {
            // Detail rows of the customers report show the customer name; every other row shows
            // its RowName. Invariant gives a dot separator, so 77 prints as 77.00.
            return Invariant($"{(r as DetailItem)?.CustomerName ?? r.RowName}: {r.InvoicesCount} {r.Quantinty} {r.SubTotal:0.00} {r.Tax:0.00} {r.Total:0.00} {r.Payments:0.00} {r.Balance:0.00}");
        }

        static string[] Rows(ReportBase report)
        {
            // Each row is followed directly by its own detail rows, in report order.
            return Items(report).SelectMany(i => new[] { Row(i) }.Concat(i.Details.Select(Row))).ToArray();
        }

        static string Month(int month)
        {
            // The month name in the current UI culture, so the expected rows match under any
            // language.
            return new DateTime(2041, month, 1).ToString("MMMM", CultureInfo.CurrentUICulture);
        }

        static string Day(int month, int day)
        {
            // The date in the current culture's short date format.
            return new DateTime(2041, month, day).ToShortDateString();
        }

        [Fact]
        public void MonthlyReportGivesTheYearAndItsMonths()
        {
            // The year row sums both months: 400 + 350 net, 77 + 35.5 tax, 477 + 385.5 gross, 354
            // + 324 paid, 123 + 61.5 owed. Quantity stays 0 in this report.
            Assert.Equal(new[]
            {
                "2041: 4 0 750.00 112.50 862.50 678.00 184.50",
                Month(3) + ": 2 0 400.00 77.00 477.00 354.00 123.00",
                Month(4) + ": 2 0 350.00 35.50 385.50 324.00 61.50",
            }, Rows(new MonthlyReport(Range(2041, 2041))));
        }

        [Fact]
        public void DailyReportGivesMonthsAndTheirDays()
        {
            Assert.Equal(new[]
            {
                Month(3) + " 2041: 2 0 400.00 77.00 477.00 354.00 123.00",
                Day(3, 10) + ": 1 0 300.00 54.00 354.00 354.00 0.00",
                Day(3, 25) + ": 1 0 100.00 23.00 123.00 0.00 123.00",
                Month(4) + " 2041: 2 0 350.00 35.50 385.50 324.00 61.50",
                Day(4, 5) + ": 1 0 300.00 24.00 324.00 324.00 0.00",
                Day(4, 20) + ": 1 0 50.00 11.50 61.50 0.00 61.50",
            }, Rows(new DailyReport(Range(2041, 2041))));
        }

        [Fact]
        public void SalesReportGivesMonthsAndTheirProductsByQuantity()
        {
            // Each month row has quantity 4 (2 + 1 + 1 in March, 3 + 1 in April). Products come in
            // order of quantity: in March RPT-23 with 3 comes before RPT-8 with 1, and in April
            // RPT-8 with 3 comes first. Payments and balance stay 0.
            Assert.Equal(new[]
            {
                "2041 " + Month(3) + ": 2 4 400.00 77.00 477.00 0.00 0.00",
                "RPT-23: 2 3 300.00 69.00 369.00 0.00 0.00",
                "RPT-8: 1 1 100.00 8.00 108.00 0.00 0.00",
                "2041 " + Month(4) + ": 2 4 350.00 35.50 385.50 0.00 0.00",
                "RPT-8: 1 3 300.00 24.00 324.00 0.00 0.00",
                "RPT-23: 1 1 50.00 11.50 61.50 0.00 0.00",
            }, Rows(new SalesReport(Range(2041, 2041))));
        }

        [Fact]
        public void CustomersReportGivesMonthsAndTheirCustomers()
        {
            // In each month the larger sale comes first: Alpha's 300 before Beta's 100 in March,
            // Beta's 300 before Alpha's 50 in April.
            Assert.Equal(new[]
            {
                "2041 " + Month(3) + ": 2 0 400.00 77.00 477.00 354.00 123.00",
                "Alpha Reports (Aville): 1 0 300.00 54.00 354.00 354.00 0.00",
                "Beta Reports (Bville): 1 0 100.00 23.00 123.00 0.00 123.00",
                "2041 " + Month(4) + ": 2 0 350.00 35.50 385.50 324.00 61.50",
                "Beta Reports (Bville): 1 0 300.00 24.00 324.00 324.00 0.00",
                "Alpha Reports (Aville): 1 0 50.00 11.50 61.50 0.00 61.50",
            }, Rows(new CustomersReport(Range(2041, 2041))));
        }

        /// <summary>
        /// Pro-formas never count; of an invoice and its correction only the correction does, in
        /// the month rows and in their detail rows alike.
        /// </summary>
        [Theory]
        [InlineData(typeof(MonthlyReport))]
        [InlineData(typeof(DailyReport))]
        [InlineData(typeof(SalesReport))]
        [InlineData(typeof(CustomersReport))]
        public void ProFormaIsLeftOutAndCorrectedInvoiceCountsOnce(Type type)
        {
            // Every report type is built with a constructor that takes a ReportsViewModel.
            var items = Items((ReportBase)Activator.CreateInstance(type, Range(2043, 2043)));

            // Two documents: the May invoice (100 net, 123 gross) and the correction (200, 216),
            // together 300 net and 339 gross.
            Assert.Equal((2, 300m, 339m), (items.Sum(i => i.InvoicesCount), items.Sum(i => i.SubTotal), items.Sum(i => i.Total)));
            var details = items.SelectMany(i => i.Details).ToList();
            // The detail rows must add up to the same figures as their month rows.
            Assert.Equal((300m, 339m), (details.Sum(i => i.SubTotal), details.Sum(i => i.Total)));
        }

        /// <summary>
        /// Under a day-first culture the range keeps both end days and nothing outside them. The
        /// store holds only this test's documents meanwhile; they go again with the culture.
        /// </summary>
        [Fact]
        public void DateRangeKeepsBothEndDaysUnderDayFirstCulture()
        {
            TestData.UnderCultureAlone("pl-PL", () =>
            {
                // The month's first and last days, one day in between, and the day just outside
                // each end.
                var days = new[] { new DateTime(2042, 1, 31), new DateTime(2042, 2, 1), new DateTime(2042, 2, 12), new DateTime(2042, 2, 28), new DateTime(2042, 3, 1) };
                var ids = days.Select(d => Add(new Invoice(), alpha, d, false, (p23, 1, 10m, 12.3m)).ID).ToArray();

                var report = new MonthlyReport(new ReportsViewModel { DateFrom = new DateTime(2042, 2, 1), DateTo = new DateTime(2042, 2, 28) });

                // Only the three February documents, in the order they were added: 1, 12 and 28
                // February. 31 January and 1 March fall outside the range.
                Assert.Equal(ids.Skip(1).Take(3), report.BaseQuerry.Select(r => r.ID));
            });
        }
    }
}
