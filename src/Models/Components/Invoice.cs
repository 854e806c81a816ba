/*
 * Defines the invoice document type: it fixes its type code, display name and action label, builds
 * a correction linked back to the invoice, and computes the next invoice number from the stored
 * document XML. Both numbering methods read the invoice elements whose issue date is on or before
 * the given date and whose number is in either the year-first or the inverted layout. They turn
 * each number into the year-first layout, take the highest sequence and add one. The invert flag
 * only changes the layout of the returned string, so stored numbers in either layout count toward
 * the same sequence.
 */
using FakturaMVVM.Properties;
using FakturaMVVM.Utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FakturaMVVM.Models.Components
{
    public class Invoice : Document
    {
       public Invoice()
        {
            TypeID = (int)DocumentTypes.Invoice;
        }

        public override String ActionName
        {
            get { return "Utwórz korektę"; }
        }

        public override DocumentTypes DocumentType
        {
            get { return DocumentTypes.Invoice; }
        }

        public override string Name
        {
            get { return $"{InvoiceResources.InvoiceTitle}"; }
        }

        /// <summary>
        /// The correction copies the invoice's parties, amount, payment data and all three dates
        /// unchanged, and sets ParentID to this invoice's ID; only its number is new, taken from
        /// the numeration for today rather than for the invoice's issue date.
        /// </summary>
        public Correction CreateCorrection()
        {
            Correction correction = new Correction()
            {
                 TypeID = (int)DocumentTypes.Correction,
                 UserID = this.UserID,
                 ContractorID = this.ContractorID,
                 ParentID = this.ID,
                 Amount = this.Amount,
                 Person = this.Person,
                 PaymentType = this.PaymentType,
                 IssueDate = this.IssueDate,
                 SellDate = this.SellDate,
                 DueDate = this.DueDate,
                 Paid = this.Paid,
                 ContractorName = this.ContractorName
            };

            correction.Number = Utils.Numeration.GetNumeration(correction, DateTime.Today).GetNumber;

            return correction;
        }

        public override string GetNextDocumentNumberYear(DateTime date, bool invert)
        {
            // Year-first form such as "2024/7", anchored at both ends; the inverted form "7/2024"
            // is matched by regexInvert and turned into year-first before sorting.
            Regex regex = new Regex($"^{date.Year}/\\d+$");
            Regex regexInvert = new Regex($"^\\d+/{date.Year}");
            string number;

            // The sort key is the integer after the last slash, which is the sequence once numbers
            // are year-first. Example for a date in 2024 with stored "2024/7" and "3/2024": the
            // list becomes "2024/7", "2024/3", the top sequence 7 gives "2024/8", or "8/2024" with
            // invert set. An IssueDate or sequence that does not parse makes DateTime.Parse or
            // int.Parse throw.
            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Invoice).ToString()
                    && DateTime.Parse(c.Element("IssueDate").Value) <= date
                    && (regex.IsMatch(c.Element("Number").Value) || regexInvert.IsMatch(c.Element("Number").Value)))
                .Select(c => new
                {
                    Number = regex.IsMatch(c.Element("Number").Value)
                        ? c.Element("Number").Value
                        : reverseYearFormat(c.Element("Number").Value)
                })
                .OrderByDescending(s => int.Parse(s.Number.Substring(s.Number.LastIndexOf('/') + 1)))
                .ToList();

            // With no matching invoice up to this date, the year's sequence starts at 1.
            if (!numbers.Any())
            {
                number = $"{date.Year}/1";
            }
            else
            {
                string[] parts = numbers.FirstOrDefault().Number.Split('/');
                int next = int.Parse(parts[1]) + 1;
                number = $"{parts[0]}/{next}";
            }

            if (invert)
            {
                number = reverseYearFormat(number);
            }

            return number;
        }

        public override string GetDocumentNumberMonthYear(DateTime date, bool invert)
        {
            // The month is not zero-padded, so March 2024 matches "2024/3/..." here and "5/3/2024"
            // in the inverted pattern.
            Regex regex = new Regex($"^{date.Year}/{date.Month}/\\d{{1,2}}");
            Regex regexInvert = new Regex($"^\\d+/{date.Month}/{date.Year}");
            string number;

            // Example: stored "2024/3/4" and "5/3/2024" become "2024/3/4" and "2024/3/5"; sequence
            // 5 leads, so the result is "2024/3/6", or "6/3/2024" when inverted.
            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Invoice).ToString()
                    && DateTime.Parse(c.Element("IssueDate").Value) <= date
                    && (regex.IsMatch(c.Element("Number").Value) || regexInvert.IsMatch(c.Element("Number").Value)))
                .Select(c => new
                {
                    Number = regex.IsMatch(c.Element("Number").Value)
                        ? c.Element("Number").Value
                        : reverseMonthYearFormat(c.Element("Number").Value)
                })
                .OrderByDescending(s => int.Parse(s.Number.Substring(s.Number.LastIndexOf('/') + 1)))
                .ToList();

            if (!numbers.Any())
            {
                number = $"{date.Year}/{date.Month}/1";
            }
            else
            {
                string[] parts = numbers.FirstOrDefault().Number.Split('/');
                int next = int.Parse(parts[2]) + 1;
                number = $"{parts[0]}/{parts[1]}/{next}";
            }

            if (invert)
            {
                number = reverseMonthYearFormat(number);
            }

            return number;
        }

        /// <summary>
        /// Swaps the two slash-separated parts; applying it twice returns the input, so it both
        /// normalizes stored numbers and inverts the result.
        /// </summary>
        private string reverseYearFormat(string s)
        {
            string[] parts = s.Split('/');
            return $"{parts[1]}/{parts[0]}";
        }

        /// <summary>
        /// Reverses the three parts, year/month/seq to seq/month/year and back, so one method
        /// serves both directions.
        /// </summary>
        private string reverseMonthYearFormat(string s)
        {
            string[] parts = s.Split('/');
            return $"{parts[2]}/{parts[1]}/{parts[0]}";
        }
    }
}
