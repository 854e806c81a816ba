/*
 * Builds and recognises document numbers in four layouts, each a subclass of the abstract
 * Numeration. Factories pick a subclass from an existing number string, from a format ID, or from
 * the ID configured for the document's type. Instances built from a date and a document compute
 * the number through the Document each time GetNumber is read. ChangeDate and ConvertToFormat
 * return new instances that carry the same document.
 */
using System;
using FakturaMVVM.Models;
using System.Text.RegularExpressions;

namespace FakturaMVVM.Utils
{
    public abstract class Numeration
    {
        public abstract int FormatID { get; }

        /// <summary>
        /// Zwraca instancję danego formatu, na podstawie numeru dokumentu <paramref name="str"/>.
        /// </summary>
        public static Numeration GetNumeration(string str)
        {
            // The checks run in order and the first match wins. Order matters because the Format3
            // and Format4 patterns are anchored only at the start. For example, "3/05/2023" also
            // matches Format4 (3, 05, then 20 as a prefix), but Format3 is tested first and takes
            // it.
            if (Format1.isFormat(str)) return new Format1(str);
            else if (Format2.isFormat(str)) return new Format2(str);
            else if (Format3.isFormat(str)) return new Format3(str);
            else if (Format4.isFormat(str)) return new Format4(str);
            else throw new NotImplementedException("Nieokreślony format numeru dokumentu");
        }

        /// <summary>
        /// Zwraca instancję danego formatu <paramref name="format"/>, na podstawie obiektu <paramref name="document"/>.
        /// </summary>
        public static Numeration GetNumeration(int format, DateTime dateTime, Document document)
        {
            // These IDs match each subclass's FormatID, so GetNumeration(x.FormatID, ...) rebuilds
            // the same kind of object.
            if (format == 1) return new Format1(dateTime, document);
            else if (format == 2) return new Format2(dateTime, document);
            else if (format == 3) return new Format3(dateTime, document);
            else if (format == 4) return new Format4(dateTime, document);
            else throw new NotImplementedException("Nieokreślony format numeru dokumentu");
        }

        /// <summary>
        /// Zmienia format i zwraca wybrany obiekt na podstawie zmiennej <paramref name="format"/>.
        /// </summary>
        public abstract Numeration ConvertToFormat(int format);

        /// <summary>
        /// Tworzy nowy obiekt z formatem ustawionym dla typu dokumentu.
        /// </summary>
        public static Numeration GetNumeration(Document document, DateTime dateTime)
        {
            // The format ID comes from the per-type setting in FakturaSettings.DocumentSettings.
            // Types other than invoice, correction and proforma throw.
            if (document.DocumentType == DocumentTypes.Invoice)
                return GetNumeration(FakturaSettings.DocumentSettings.InvoiceNumerationFormat, dateTime, document);
            else if (document.DocumentType == DocumentTypes.Correction)
                return GetNumeration(FakturaSettings.DocumentSettings.CorrectionNumerationFormat, dateTime, document);
            else if (document.DocumentType == DocumentTypes.Proforma)
                return GetNumeration(FakturaSettings.DocumentSettings.ProformaNumerationFormat, dateTime, document);
            else throw new NotImplementedException("Nieokreślony format numeru dokumentu");
        }

        /// <summary>
        /// Zwraca właściwy numer dokumentu.
        /// </summary>
        public abstract string GetNumber { get; }

        /// <summary>
        /// Zwraca kopię z daną datą <paramref name="dateTime"/>.
        /// </summary>
        public abstract Numeration ChangeDate(DateTime dateTime);

        /// <summary>
        /// Runs the same ordered tests as GetNumeration(string) but returns false instead of
        /// throwing, so it can guard that call.
        /// </summary>
        public static bool isValidFormat(string str)
        {
            if (Format1.isFormat(str)) return true;
            else if (Format2.isFormat(str)) return true;
            else if (Format3.isFormat(str)) return true;
            else if (Format4.isFormat(str)) return true;
            else return false;
        }
    }

    public class Format1 : Numeration
    {
        /// <summary>
        /// Set only by the date-and-document constructor. The string constructor stores only the
        /// text and leaves document and date at their defaults.
        /// </summary>
        private Document document;
        private DateTime dateTime;
        private string number;

        public Format1(string str)
        {
            number = str;
        }

        public Format1(DateTime dateTime, Document document)
        {
            this.dateTime = dateTime;
            this.document = document;
        }

        public static bool isFormat(string str)
        {
            // Matches four digits, a slash and one or two digits, anchored at both ends, e.g.
            // "2023/7".
            Regex regex = new Regex(@"^\d{4}/\d{1,2}$");
            return regex.IsMatch(str);
        }

        public override string GetNumber
        {
            get
            {
                // The number is recomputed on every read. The field only keeps the last result.
                number = document.GetNextDocumentNumberYear(dateTime, false);
                return number;
            }
        }

        public override int FormatID => 1;

        /// <summary>
        /// Keeps the same date and document and hands them to the int factory. An unknown ID throws
        /// NotImplementedException.
        /// </summary>
        public override Numeration ConvertToFormat(int format) => GetNumeration(format, dateTime, document);

        /// <summary>
        /// Returns a new Format1 instead of changing this one, so the caller's original keeps its
        /// date.
        /// </summary>
        public override Numeration ChangeDate(DateTime dateTime) => new Format1(dateTime, document);
    }

    public class Format2 : Numeration
    {
        private Document document;
        private DateTime dateTime;
        private string number;

        public Format2(string str)
        {
            number = str;
        }

        public Format2(DateTime dateTime, Document document)
        {
            this.dateTime = dateTime;
            this.document = document;
        }

        public override string GetNumber
        {
            get
            {
                // Differs from Format1 only in passing true to the same Document method.
                number = document.GetNextDocumentNumberYear(dateTime, true);
                return number;
            }
        }

        public override int FormatID => 2;

        public static bool isFormat(string str)
        {
            // The reverse of Format1's layout, one or two digits then four, e.g. "12/2023". It is
            // also anchored at both ends.
            Regex regex = new Regex(@"^\d{1,2}/\d{4}$");
            return regex.IsMatch(str);
        }

        public override Numeration ConvertToFormat(int format) => GetNumeration(format, dateTime, document);

        public override Numeration ChangeDate(DateTime dateTime) => new Format2(dateTime, document);
    }

    public class Format3 : Numeration
    {
        private Document document;
        private DateTime dateTime;
        private string number;

        public Format3(string str)
        {
            number = str;
        }

        public Format3(DateTime dateTime, Document document)
        {
            this.dateTime = dateTime;
            this.document = document;
        }

        public override string GetNumber
        {
            get
            {
                // Format3 and Format4 both use GetDocumentNumberMonthYear and differ only in the
                // flag they pass.
                number = document.GetDocumentNumberMonthYear(dateTime, false);
                return number;
            }
        }

        public override int FormatID => 3;

        public static bool isFormat(string str)
        {
            // Three slash-separated groups of up to 2, 2 and 4 digits. With no end anchor,
            // anything after a matching prefix is accepted.
            Regex regex = new Regex(@"^\d{1,2}/\d{1,2}/\d{1,4}");
            return regex.IsMatch(str);
        }

        public override Numeration ConvertToFormat(int format) => GetNumeration(format, dateTime, document);

        public override Numeration ChangeDate(DateTime dateTime) => new Format3(dateTime, document);
    }

    public class Format4 : Numeration
    {
        private Document document;
        private DateTime dateTime;
        private string number;

        public Format4(string str)
        {
            number = str;
        }

        public Format4(DateTime dateTime, Document document)
        {
            this.dateTime = dateTime;
            this.document = document;
        }

        public override string GetNumber
        {
            get
            {
                number = document.GetDocumentNumberMonthYear(dateTime, true);
                return number;
            }
        }

        public override int FormatID => 4;

        public static bool isFormat(string str)
        {
            // Groups of up to 4, 2 and 2 digits, anchored only at the start. "2023/05/03" matches
            // here but not Format3, whose first group allows at most two digits.
            Regex regex = new Regex(@"^\d{1,4}/\d{1,2}/\d{1,2}");
            return regex.IsMatch(str);
        }

        public override Numeration ConvertToFormat(int format) => GetNumeration(format, dateTime, document);

        public override Numeration ChangeDate(DateTime dateTime) => new Format4(dateTime, document);
    }
}
