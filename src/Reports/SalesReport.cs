/*
 * Builds a monthly sales report from the filtered invoice rows supplied by ReportBase, leaving out
 * rows whose IDs appear in correctedIDs. The constructor defines a query of one ReportItem per
 * year and month, and each item carries its per-product DetailItem breakdown. CreateFlowReport
 * renders that query into a FlowDocument: a title, then one table per month with a header row,
 * product rows and a subtotal row, and finally a separate grand-total table. The print and display
 * entry points differ only in which base-class document they fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FakturaMVVM.ViewModels;
using System.Windows.Documents;
using FakturaMVVM.Models;
using FakturaMVVM.Properties;
using System.Windows;
using System.Threading;
using System.Windows.Media;

namespace FakturaMVVM.Reports
{
    public class SalesReport : ReportBase, PrintComponents.IPrintFlowDocument
    {
        /// <summary>
        /// Holds the monthly query as built in the constructor; it is not materialized with ToList,
        /// so each enumeration re-evaluates the grouping.
        /// </summary>
        private IEnumerable<ReportItem> ReportItems = null;

        public IList<ReportItem> ReportDataSource { get; set; }
        public string FileDialogFileName
        {
            get { return Resources.Sales; }
        }
        /// <summary>
        /// The query is grouped on the display label, year and month together. Sorting and detail
        /// lookup therefore use the numeric Year and Month, while RowName gets a label such as
        /// "2023 March" built from the current UI culture's month name.
        /// </summary>
        public SalesReport(IFilter filter) : base(filter)
        {
            IEnumerable<ReportItem> r = BaseQuerry.Where(c => !correctedIDs.Contains(c.ID))
            .GroupBy(c => new { MonthYear = string.Format("{0} {1}", c.IssueDate.Year, c.IssueDate.ToString("MMMM", Thread.CurrentThread.CurrentUICulture)), Year = c.IssueDate.Year, c.IssueDate.Month })
            .Select(g => new ReportItem
            {
                RowName = g.Key.MonthYear,
                Month = g.Key.Month,
                Year = g.Key.Year,
                InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                Quantinty = g.Sum(s=>s.ProductsQuantity),
                SubTotal = g.Sum(s=>s.NetAmount),
                Tax = g.Sum(s=>s.GrossAmount) - g.Sum(s => s.NetAmount),
                Total = g.Sum(s=>s.GrossAmount),
                Details = GetDetailItems(g.Key.Year, g.Key.Month)                
            });
            ReportItems = r;
        }
        /// <summary>
        /// Groups one month's non-corrected rows by product code and name, using the same totals as
        /// the monthly row. The result is sorted by quantity, largest first, and materialized as a
        /// list.
        /// </summary>
        private IList<DetailItem> GetDetailItems(int year, int month)
        {
            return BaseQuerry.Where(c => !correctedIDs.Contains(c.ID) && c.IssueDate.Year == year && c.IssueDate.Month == month)
            .GroupBy(c => new { c.ProductCode, c.ProductName })
            .Select(g => new DetailItem
            {
                RowName = g.Key.ProductCode,
                ProductName = g.Key.ProductName,
                InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                Quantinty = g.Sum(s => s.ProductsQuantity),
                SubTotal = g.Sum(s => s.NetAmount),
                Tax = g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount),
                Total = g.Sum(s => s.GrossAmount)
            })
            .OrderByDescending(s => s.Quantinty)
            .ToList();
        }
        /// <summary>
        /// Appends all report blocks to the given document and returns that same instance. With no
        /// matching invoices, only the title and a grand-total row of zero sums are added.
        /// </summary>
        private FlowDocument CreateFlowReport(FlowDocument fd)
        {
            fd.Blocks.Add(new Paragraph(new Run(Resources.Sales)) { FontSize = 16 });
            // First enumeration of ReportItems; the five grand-total sums further down enumerate
            // it again.
            foreach (ReportItem ri in ReportItems)
            {
                // Each month gets its own table with the same two column widths as the grand-total
                // table, so the first two columns line up across tables.
                Table t = new Table() { TextAlignment = TextAlignment.Center, CellSpacing = 0 };
                t.Columns.Add(new TableColumn { Width = new GridLength(8, GridUnitType.Star) });
                t.Columns.Add(new TableColumn { Width = new GridLength(25, GridUnitType.Star) });
                Paragraph p = new Paragraph(new Run(string.Format("{0}", ri.RowName)) {  FontFamily = new System.Windows.Media.FontFamily("Tahoma"), FontWeight = FontWeights.Bold, FontSize=16 });
                fd.Blocks.Add(p);
                // Header cells follow the column order used by the data and footer rows: code,
                // name, quantity, invoice count, net, tax, gross.
                TableRowGroup groupHeadet = new TableRowGroup() { Background = Brushes.WhiteSmoke, FontWeight = FontWeights.Bold};
                TableRow rowHeadet = new TableRow() { FontSize = 14, FontWeight = FontWeights.DemiBold };
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(Resources.Index))));
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(InvoiceResources.NameOfService))) { FontWeight = FontWeights.DemiBold });
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(InvoiceResources.Quantity))));
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(Resources.Invoices))));
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(Resources.SubTotal))));
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(Resources.TaxAmount))));
                rowHeadet.Cells.Add(new TableCell(new Paragraph(new Run(Resources.TotalAmount))));
                groupHeadet.Rows.Add(rowHeadet);
                t.RowGroups.Add(groupHeadet);
                // Re-sorts by quantity, matching the order GetDetailItems already produces.
                foreach(DetailItem di in ri.Details.OrderByDescending(s=>s.Quantinty))
                {
                    // Each product row is placed in its own row group.
                    TableRowGroup groupData = new TableRowGroup();
                    TableRow dataHeadet = new TableRow();
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.RowName))) { Padding = new Thickness(3), BorderThickness = new Thickness(0, 0, 1, 0), BorderBrush = Brushes.Gray });
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.ProductName))) { Padding = new Thickness(3), TextAlignment = TextAlignment.Left });
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.Quantinty.ToString()))) { Padding = new Thickness(3)});
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.InvoicesCount.ToString()))) { Padding = new Thickness(3) });
                    // Detail amounts use N2, a plain number with two decimals, while the month and
                    // grand totals below use C2, the currency format, both with the culture from
                    // FakturaSettings.
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.SubTotal.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });  
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.Tax.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    dataHeadet.Cells.Add(new TableCell(new Paragraph(new Run(di.Total.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    groupData.Rows.Add(dataHeadet);
                    t.RowGroups.Add(groupData);
                 }
                TableRowGroup groupFooter = new TableRowGroup();
                TableRow rowFooter = new TableRow();
                // The two empty cells push the month totals under the quantity column, since the
                // footer has no code or name.
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(""))));
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(""))));
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(ri.Quantinty.ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(ri.InvoicesCount.ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(ri.SubTotal.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(ri.Tax.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                rowFooter.Cells.Add(new TableCell(new Paragraph(new Run(ri.Total.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                // Applies a gray brush and padding to all footer cells. Only cells with a nonzero
                // top border thickness show a line, which visually separates totals from product
                // rows.
                foreach (TableCell c in rowFooter.Cells)
                {
                    c.BorderBrush = Brushes.Gray;
                    c.Padding = new Thickness(3);
                };
                groupFooter.Rows.Add(rowFooter);
                t.RowGroups.Add(groupFooter);
                fd.Blocks.Add(t);
            }
            // The grand total sums the monthly items rather than the details. Its invoice count is
            // therefore the sum of each month's distinct counts.
            TableRowGroup group = new TableRowGroup() { Background = Brushes.WhiteSmoke, FontWeight = FontWeights.Bold };
            TableRow row = new TableRow() { FontSize = 14, FontWeight = FontWeights.DemiBold };
            // An empty first cell keeps the "Total:" label in the name column, aligned with the
            // month tables.
            row.Cells.Add(new TableCell(new Paragraph(new Run())));
            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}:", Resources.Total)) {FontWeight=FontWeights.Bold})));
            row.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s=>s.Quantinty).ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            row.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s=>s.InvoicesCount).ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            row.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.SubTotal).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            row.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Tax).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            row.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Total).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            // Same border-and-padding pass as the month footers, but with a black brush so the
            // grand total stands out.
            foreach (TableCell c in row.Cells)
            {
                c.BorderBrush = Brushes.Black;
                c.Padding = new Thickness(3);
            };
            Table tt = new Table() { TextAlignment = TextAlignment.Center, CellSpacing = 0 };
            tt.Columns.Add(new TableColumn { Width = new GridLength(8, GridUnitType.Star) });
            tt.Columns.Add(new TableColumn { Width = new GridLength(25, GridUnitType.Star) });
            group.Rows.Add(row);
            tt.RowGroups.Add(group);
            fd.Blocks.Add(tt);
            return fd;
        }
        /// <summary>
        /// Fills the print document from ReportBase; any blocks already in that document are kept,
        /// and the report is added after them.
        /// </summary>
        public FlowDocument GetPrintFlowDocument()
        {
            return CreateFlowReport(FlowDocumentForPrinting);
        }

        /// <summary>
        /// Same rendering as for printing, applied to the display document from ReportBase.
        /// </summary>
        public FlowDocument GetDisplayFlowDocument()
        {
            return CreateFlowReport(FlowDocuemntForDisplay);
        }
    }
}
