/*
 * Defines the pro forma document type and turns a pro forma into an invoice. Its numbering methods
 * follow the invoice ones, but every number carries the pro forma prefix from DocumentSettings.
 * Stored numbers are read from the XML in either the prefix-first or the inverted layout,
 * converted to prefix-first, and ordered by their final sequence; the highest plus one is
 * returned. New numbers use the prefix currently configured, while the year and month come from
 * the highest stored number.
 */
using FakturaMVVM.Properties;
using FakturaMVVM.Utils;
using static FakturaMVVM.FakturaSettings;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FakturaMVVM.Models.Components
{
    public class Proforma : Document
    {
        public Proforma()
        {
            TypeID =(int) DocumentTypes.Proforma;
        }

        public override DocumentTypes DocumentType
        {
            get { return DocumentTypes.Proforma; }
        }

        public override string ActionName
        {
            get { return "Wystaw fakturę"; }
        }

        public override string Name
        {
            get { return $"{InvoiceResources.ProformaTitle}"; }
        }

        public Invoice CreateInvoice()
        {
            // Example: a pro forma issued on the 1st and due on the 15th has a 14-day term, so an
            // invoice created from it today is due 14 days from today. ParentID links the invoice
            // back to this pro forma.
            Invoice faktura = new Invoice()
            {
                TypeID = (int)DocumentTypes.Invoice,
                UserID = this.UserID,
                ContractorID = this.ContractorID,
                ParentID = this.ID,
                Amount = this.Amount,
                Person = this.Person,
                PaymentType = this.PaymentType,
                IssueDate = DateTime.Today,
                SellDate = DateTime.Today,
                DueDate = DateTime.Today.Add(this.DueDate - this.IssueDate),
                Paid = this.Paid,
                ContractorName = this.ContractorName
            };

            // Issued and numbered today; the due date keeps the pro forma's payment term.
            faktura.Number = Utils.Numeration.GetNumeration(faktura, DateTime.Today).GetNumber;

            return faktura;
        }

        public override string GetNextDocumentNumberYear(DateTime date, bool invert)
        {
            // Prefix-first form such as "P/2024/5"; the \b before the slash needs a word character
            // there, so the prefix has to end in one.
            Regex regex = new Regex($"\\b/{date.Year}/\\d+$");
            // Matches numbers in the "seq/year/prefix" layout, which reverseYearFormat restores.
            Regex regexInvert = new Regex($"^\\d+/{date.Year}/");
            string number;

            // reverseYearFormat reverses all three parts, so a stored "5/2024/P" becomes
            // "P/2024/5" and sorts with the others by its final sequence.
            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Proforma).ToString()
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

            // With no match up to this date, the sequence starts at 1 under the configured prefix.
            if (!numbers.Any())
            {
                number = $"{DocumentSettings.GetPrefixByID((int)DocumentTypes.Proforma)}/{date.Year}/1";
            }
            else
            {
                // parts[2] is the sequence and parts[1] the year; the stored prefix in parts[0] is
                // replaced by the configured one. Example: top "P/2024/5" gives "P/2024/6", or
                // "6/2024/P" when inverted.
                string[] parts = numbers.FirstOrDefault().Number.Split('/');
                int next = int.Parse(parts[2]) + 1;
                number = $"{DocumentSettings.GetPrefixByID((int)DocumentTypes.Proforma)}/{parts[1]}/{next}";
            }

            if (invert)
            {
                number = reverseYearFormat(number);
            }

            return number;
        }

        public override string GetDocumentNumberMonthYear(DateTime date, bool invert)
        {
            // Prefix-first with month, e.g. "P/2024/3/5"; the inverted layout puts the sequence
            // first and the prefix second, as "5/P/3/2024", and the \w+ in regexInvert limits that
            // prefix to letters, digits and underscores.
            Regex regex = new Regex($"\\b/{date.Year}/{date.Month}/\\d+$");
            Regex regexInvert = new Regex($"^\\d+/\\w+/{date.Month}/{date.Year}");
            string number;

            // convertBackMonthYearFormat maps the inverted layout back: "5/P/3/2024" splits into
            // 5, P, 3, 2024 and is rebuilt as "P/2024/3/5".
            var numbers = FakturaModel.Current.Documents.DocumentXML.Root.Elements("Document")
                .Where(c => c.Element("TypeID").Value == ((int)DocumentTypes.Proforma).ToString()
                    && DateTime.Parse(c.Element("IssueDate").Value) <= date
                    && (regex.IsMatch(c.Element("Number").Value) || regexInvert.IsMatch(c.Element("Number").Value)))
                .Select(c => new
                {
                    Number = regex.IsMatch(c.Element("Number").Value)
                        ? c.Element("Number").Value
                        : convertBackMonthYearFormat(c.Element("Number").Value)
                })
                .OrderByDescending(s => int.Parse(s.Number.Substring(s.Number.LastIndexOf('/') + 1)))
                .ToList();

            if (!numbers.Any())
            {
                number = $"{DocumentSettings.GetPrefixByID((int)DocumentTypes.Proforma)}/{date.Year}/{date.Month}/1";
            }
            else
            {
                // Index 3 is the sequence, and the result keeps the stored year and month: top
                // "P/2024/3/5" yields "P/2024/3/6".
                string[] parts = numbers.FirstOrDefault().Number.Split('/');
                int next = int.Parse(parts[3]) + 1;
                number = $"{DocumentSettings.GetPrefixByID((int)DocumentTypes.Proforma)}/{parts[1]}/{parts[2]}/{next}";
            }

            if (invert)
            {
                number = reverseMonthYearFormat(number);
            }

            return number;
        }

        /// <summary>
        /// Reverses three parts in both directions, so "P/2024/6" and "6/2024/P" map onto each
        /// other.
        /// </summary>
        private string reverseYearFormat(string s)
        {
            string[] parts = s.Split('/');
            Console.WriteLine($"{parts[2]}/{parts[1]}/{parts[0]}");
            return $"{parts[2]}/{parts[1]}/{parts[0]}";
        }

        /// <summary>
        /// Turns prefix/year/month/seq into seq/prefix/month/year: "P/2024/3/6" becomes
        /// "6/P/3/2024". It is not its own inverse, which is why stored numbers are read back with
        /// convertBackMonthYearFormat.
        /// </summary>
        private string reverseMonthYearFormat(string s)
        {
            string[] parts = s.Split('/');
            return $"{parts[3]}/{parts[0]}/{parts[2]}/{parts[1]}";
        }

        /// <summary>
        /// Inverse of reverseMonthYearFormat, restoring prefix/year/month/seq from
        /// seq/prefix/month/year.
        /// </summary>
        private string convertBackMonthYearFormat(string s)
        {
            string[] parts = s.Split('/');
            return $"{parts[1]}/{parts[3]}/{parts[2]}/{parts[0]}";
        }
    }
}
