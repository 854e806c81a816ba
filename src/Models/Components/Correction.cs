/*
 * Builds correction documents: it tags them with the correction type, renders them through a view
 * bound to an InvoiceCorrectionViewModel, and proposes the next correction number. The two
 * numbering methods scan the shared document XML for corrections issued on or before the given
 * date whose number fits the year or year/month pattern. They rewrite any inverted numbers into
 * prefix-first form with the private reordering helpers, take the highest trailing counter and add
 * one. The result is inverted again when the caller asks for the inverted layout.
 */
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views.Interfaces;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using FakturaMVVM.Models.Settings;
using System.Windows;
using FakturaMVVM.Properties;

namespace FakturaMVVM.Models.Components
{
    public class Correction : Document
    {
        public Correction()
        {
            // The stored TypeID is what both numbering queries compare against when they filter
            // the document XML for corrections.
            TypeID = (int)DocumentTypes.Correction;
        }

        public override DocumentTypes DocumentType
        {
            get
            {
                return DocumentTypes.Correction;
            }
        }

        public override string ActionName
        {
            get
            {
                return "Korekta";
            }
        }

        public override string Name
        {
            get { return string.Format("{0}", InvoiceResources.CorrectionTitle); }
        }

        public override FlowDocument GetFlowDocument(IFlowDocument iFlowDocument)
        {
            // The view model is attached to the view's DataContext before the FlowDocument is
            // read, so the returned document belongs to a view set up for this correction; the
            // view is then closed and only the document is kept.
            InvoiceCorrectionViewModel viewModel = new InvoiceCorrectionViewModel(this);
            iFlowDocument.View.DataContext = viewModel;
            FlowDocument document = iFlowDocument.FlowDocument;
            iFlowDocument.View.Close();
            return document;
        }

        public override string GetNextDocumentNumberYear(DateTime date, bool invert)
        {
            // Normal form ends with year/N; the inverted form is N/year/.
            Regex regex = new Regex(date.Year + @"/\d+$");
            Regex regexInvert = new Regex(@"^\d+/" + date.Year + @"/");
            string newDocumentNumber;

            // Example: with corrections C/2024/9 and 10/2024/C, the second is reversed to
            // C/2024/10, ordering by the numeric tail puts it first, and the result is C/2024/11.
            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Correction).ToString()
                && DateTime.Parse(c.Element("IssueDate").Value) <= date
                && (regex.IsMatch(c.Element("Number").Value) ||
                    regexInvert.IsMatch(c.Element("Number").Value)))
                .Select(c => new
                {
                    Number = regex.IsMatch(c.Element("Number").Value) ? c.Element("Number").Value : reverseYearFormat(c.Element("Number").Value)
                })
                .OrderByDescending(s => numberOrder(s.Number)).ToList();

            // With no match for the year the counter restarts at 1 under the current
            // CorrectionPrefix.
            if (!numbers.Any())
            {
                newDocumentNumber = string.Format("{0}/{1}/1", FakturaSettings.DocumentSettings.CorrectionPrefix, date.Year);
            }
            else
            {
                string[] parts = numbers.FirstOrDefault().Number.Split(new char[] { '/' });
                int number = int.Parse(parts[2]) + 1;
                // The configured prefix replaces whatever prefix the newest matching number
                // carried, so changing CorrectionPrefix continues the existing count.
                newDocumentNumber = string.Format("{0}/{1}/{2}", FakturaSettings.DocumentSettings.CorrectionPrefix, parts[1], number);
            }
            if (invert)
                newDocumentNumber = reverseYearFormat(newDocumentNumber);
            return newDocumentNumber;
        }

        public override string GetDocumentNumberMonthYear(DateTime date, bool invert)
        {
            // The month is not zero-padded, so March 2024 matches C/2024/3/... and, inverted,
            // .../3/2024 at the end; the leading \b keeps month 1 from matching the tail of
            // 11/2024.
            Regex regex = new Regex(@"\b" + date.Year + @"/" + date.Month + @"/");
            Regex regexInvert = new Regex(@"\b" + date.Month + @"/" + date.Year + "$");
            string newDocumentNumber;

            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Correction).ToString()
                && DateTime.Parse(c.Element("IssueDate").Value) <= date
                && (regex.IsMatch(c.Element("Number").Value) ||
                    regexInvert.IsMatch(c.Element("Number").Value)))
                .Select(c => new
                {
                    Number = regex.IsMatch(c.Element("Number").Value) ? c.Element("Number").Value : convertBackMonthYearFormat(c.Element("Number").Value)
                })
                .OrderByDescending(s => numberOrder(s.Number)).ToList();

            if (!numbers.Any())
            {
                newDocumentNumber = string.Format("{0}/{1}/{2}/1", FakturaSettings.DocumentSettings.CorrectionPrefix, date.Year, date.Month);
            }
            else
            {
                string[] parts = numbers.FirstOrDefault().Number.Split(new char[] { '/' });
                // Here a number has four segments, prefix/year/month/counter, so the counter is
                // parts[3]: C/2024/3/5 gives C/2024/3/6.
                int number = int.Parse(parts[3]) + 1;
                newDocumentNumber = string.Format("{0}/{1}/{2}/{3}", FakturaSettings.DocumentSettings.CorrectionPrefix, parts[1], parts[2], number);
            }
            if (invert)
                newDocumentNumber = reverseMonthYearFormat(newDocumentNumber);
            return newDocumentNumber;
        }

        /// <summary>
        /// Reads the segment after the last slash as an integer so 10 ranks above 9; a non-numeric
        /// tail ranks as 0.
        /// </summary>
        int numberOrder(string s)
        {
            int value;
            int.TryParse(s.Substring(s.LastIndexOf('/') + 1), out value);
            return value;
        }

        /// <summary>
        /// Swaps the first and last segments: C/2024/5 becomes 5/2024/C and back again.
        /// </summary>
        string reverseYearFormat(string s)
        {
            string[] numbers = s.Split(new char[] { '/' });
            return string.Format("{0}/{1}/{2}", numbers[2], numbers[1], numbers[0]);
        }

        /// <summary>
        /// Turns C/2024/3/5 into 5/C/3/2024, counter first and year last;
        /// convertBackMonthYearFormat undoes it.
        /// </summary>
        string reverseMonthYearFormat(string s)
        {
            string[] numbers = s.Split(new char[] { '/' });
            return string.Format("{0}/{1}/{2}/{3}", numbers[3], numbers[0], numbers[2], numbers[1]);
        }

        /// <summary>
        /// The inverse of reverseMonthYearFormat: 5/C/3/2024 becomes C/2024/3/5.
        /// </summary>
        string convertBackMonthYearFormat(string s)
        {
            string[] numbers = s.Split(new char[] { '/' });
            return string.Format("{0}/{1}/{2}/{3}", numbers[1], numbers[3], numbers[2], numbers[0]);
        }
    }
}
