/*
 * Tests ask Numeration.GetNumeration for the next number of a document type on a given date, using
 * either an explicit format or the one stored in DocumentSettings. Before asking, they save
 * documents with chosen numbers into the shared store. Create maps a type to a fresh document,
 * Next reads GetNumber, and Save stores a document with all three dates on one day so that later
 * calls count it.
 */
using System;
using System.Globalization;
using System.Threading;
using FakturaMVVM.Models;
using FakturaMVVM.Models.Components;
using FakturaMVVM.Utils;
using Xunit;

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// Numbering of each document type and format. Every test uses years (2031-2039) of its own,
    /// since the numbering reads all documents of the shared store.
    /// </summary>
    public class NumerationTests
    {
        public NumerationTests()
        {
            TestData.Use();
        }

        static Document Create(DocumentTypes type) =>
            type == DocumentTypes.Invoice ? new Invoice() : type == DocumentTypes.Correction ? (Document)new Correction() : new Proforma();

        /// <summary>
        /// Uses the format passed in, not the one stored in the settings.
        /// </summary>
        static string Next(DocumentTypes type, int format, DateTime date) => Numeration.GetNumeration(format, date, Create(type)).GetNumber;

        /// <summary>
        /// Saves a bare document of the given type with that number and all three dates on one day,
        /// so that later numbering sees it.
        /// </summary>
        static void Save(DocumentTypes type, string number, DateTime date)
        {
            Document document = Create(type);
            document.Number = number;
            document.IssueDate = document.SellDate = document.DueDate = date;
            FakturaModel.Current.Documents.Add(document, true);
        }

        /// <summary>
        /// The first number of a period, the next after saving it, the next after a saved 100th,
        /// and the first of the following period (year for formats 1-2, month for 3-4).
        /// </summary>
        [Theory]
        [InlineData(DocumentTypes.Invoice, 1, 2031, "2031/1", "2031/2", "2031/100", "2031/101", "2032/1")]
        [InlineData(DocumentTypes.Invoice, 2, 2033, "1/2033", "2/2033", "100/2033", "101/2033", "1/2034")]
        [InlineData(DocumentTypes.Invoice, 3, 2035, "2035/3/1", "2035/3/2", "2035/3/100", "2035/3/101", "2035/4/1")]
        [InlineData(DocumentTypes.Invoice, 4, 2036, "1/3/2036", "2/3/2036", "100/3/2036", "101/3/2036", "1/4/2036")]
        [InlineData(DocumentTypes.Correction, 1, 2031, "C/2031/1", "C/2031/2", "C/2031/100", "C/2031/101", "C/2032/1")]
        [InlineData(DocumentTypes.Correction, 2, 2033, "1/2033/C", "2/2033/C", "100/2033/C", "101/2033/C", "1/2034/C")]
        [InlineData(DocumentTypes.Correction, 3, 2035, "C/2035/3/1", "C/2035/3/2", "C/2035/3/100", "C/2035/3/101", "C/2035/4/1")]
        [InlineData(DocumentTypes.Correction, 4, 2036, "1/C/3/2036", "2/C/3/2036", "100/C/3/2036", "101/C/3/2036", "1/C/4/2036")]
        [InlineData(DocumentTypes.Proforma, 1, 2031, "P/2031/1", "P/2031/2", "P/2031/100", "P/2031/101", "P/2032/1")]
        [InlineData(DocumentTypes.Proforma, 2, 2033, "1/2033/P", "2/2033/P", "100/2033/P", "101/2033/P", "1/2034/P")]
        [InlineData(DocumentTypes.Proforma, 3, 2035, "P/2035/3/1", "P/2035/3/2", "P/2035/3/100", "P/2035/3/101", "P/2035/4/1")]
        [InlineData(DocumentTypes.Proforma, 4, 2036, "1/P/3/2036", "2/P/3/2036", "100/P/3/2036", "101/P/3/2036", "1/P/4/2036")]
        public void Numbers(DocumentTypes type, int format, int year, string first, string second, string hundredth, string next, string newPeriod)
        {
            // Format 1 gives year then number, 2 gives number then year, 3 gives year, month,
            // number and 4 gives number, month, year. Corrections and pro formas put C or P in
            // front for formats 1 and 3, at the end for 2, and right after the number for 4.
            var date = new DateTime(year, 3, 5);
            Assert.Equal(first, Next(type, format, date));
            Save(type, first, date);
            Assert.Equal(second, Next(type, format, date));
            // Saving a 100th right after the 1st makes the next number 101, not 3, so the next
            // number follows the highest one in the period rather than the count.
            Save(type, hundredth, date);
            Assert.Equal(next, Next(type, format, date));
            // Formats 1 and 2 restart each year and formats 3 and 4 each month, so the following
            // period starts again at 1.
            Assert.Equal(newPeriod, Next(type, format, format <= 2 ? date.AddYears(1) : date.AddMonths(1)));
        }

        /// <summary>
        /// An earlier document whose short date sorts after the new date's still counts: a later
        /// month under day-first en-GB, a later day under unpadded month-first en-US.
        /// </summary>
        [Theory]
        [InlineData("en-GB", DocumentTypes.Invoice, 1, "2037-01-10", "2037-02-05", "2037/2")]
        [InlineData("en-GB", DocumentTypes.Correction, 1, "2037-01-10", "2037-02-05", "C/2037/2")]
        [InlineData("en-GB", DocumentTypes.Proforma, 1, "2037-01-10", "2037-02-05", "P/2037/2")]
        [InlineData("en-US", DocumentTypes.Invoice, 3, "2038-03-05", "2038-03-10", "2038/3/2")]
        [InlineData("en-US", DocumentTypes.Correction, 3, "2038-03-05", "2038-03-10", "C/2038/3/2")]
        [InlineData("en-US", DocumentTypes.Proforma, 3, "2038-03-05", "2038-03-10", "P/2038/3/2")]
        public void EarlierDocumentCountsWhateverTheDateText(string culture, DocumentTypes type, int format, string saved, string date, string expected)
        {
            // The dates are parsed as invariant text, so the culture only affects what the
            // numbering code itself does with them.
            TestData.UnderCultureAlone(culture, () =>
            {
                DateTime savedDate = DateTime.Parse(saved, CultureInfo.InvariantCulture);
                // The first document takes its number from Next, which is 1 in its period, so the
                // expected next number is 2.
                Save(type, Next(type, format, savedDate), savedDate);
                Assert.Equal(expected, Next(type, format, DateTime.Parse(date, CultureInfo.InvariantCulture)));
            });
        }

        [Fact]
        public void StoredFormatPicksTheNextDocumentsNumbering()
        {
            var settings = FakturaSettings.DocumentSettings;
            // Keeps the three stored formats so that finally can restore them whatever fails,
            // since other tests read the same settings.
            var old = (settings.InvoiceNumerationFormat, settings.CorrectionNumerationFormat, settings.ProformaNumerationFormat);
            try
            {
                (settings.InvoiceNumerationFormat, settings.CorrectionNumerationFormat, settings.ProformaNumerationFormat) = (2, 3, 4);
                var date = new DateTime(2039, 3, 5);
                // Each document type reads its own stored format: invoices use 2, corrections 3
                // and pro formas 4.
                Assert.Equal("1/2039", Numeration.GetNumeration(new Invoice(), date).GetNumber);
                Assert.Equal("C/2039/3/1", Numeration.GetNumeration(new Correction(), date).GetNumber);
                Assert.Equal("1/P/3/2039", Numeration.GetNumeration(new Proforma(), date).GetNumber);
            }
            finally
            {
                (settings.InvoiceNumerationFormat, settings.CorrectionNumerationFormat, settings.ProformaNumerationFormat) = old;
            }
        }
    }
}
