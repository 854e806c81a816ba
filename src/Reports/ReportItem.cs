/*
 * Data holders for reports. ReportItem is one summary row with counts, amounts and an optional
 * Details list. DetailItem adds issue date, product and customer text to that shape, and
 * BaseQuerryItem is one joined row produced by the report base query.
 */
using System;
using System.Collections.Generic;

namespace FakturaMVVM.Reports
{
    public class ReportItem
    {
        public string RowName { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public int InvoicesCount { get; set; }
        public int Quantinty { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal Total { get; set; }
        public decimal Payments { get; set; }
        public decimal Balance { get; set; }
        public IList<DetailItem> Details { get; set; }
    }

    public class DetailItem : ReportItem
    {
        public string IssueDate { get; set; }
        public string ProductName { get; set; }
        public string CustomerName { get; set; }
    }

    public class BaseQuerryItem
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        /// <summary>
        /// Null when the document has no parent; for corrections, the base query collects this
        /// value into correctedIDs.
        /// </summary>
        public int? ParentID { get; set; }
        public DateTime IssueDate { get; set; }
        public decimal NetAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public Boolean Paid { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string CustomerName { get; set; }
        public int ProductsQuantity { get; set; }
    }
}
