/*
 * Builds a report of invoice totals per year, broken down by month, and renders it as WPF flow
 * document tables for printing or display. The constructor only defines a query over the base
 * class's BaseQuerry rows, leaving out any row whose ID is in correctedIDs. That query runs later,
 * when CreateFlowReport enumerates ReportItems. For each year group the query calls
 * GetDetailItems, which filters the same rows to that year and groups them by month name.
 * CreateFlowReport then writes one heading and one table per year into the document that
 * GetPrintFlowDocument or GetDisplayFlowDocument passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FakturaMVVM.ViewModels;
using FakturaMVVM.PrintComponents;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace FakturaMVVM.Reports
{
    public class MonthlyReport : ReportBase, IPrintFlowDocument
    {
        /// <summary>
        /// Holds the deferred year query set in the constructor, so every enumeration runs it
        /// again, including the nested GetDetailItems calls. Each call to a Get...FlowDocument
        /// method therefore reads BaseQuerry afresh.
        /// </summary>
        IEnumerable<ReportItem> ReportItems;
        private FlowDocument FlowReport { get; set; }

        public string FileDialogFileName { get { return Properties.Resources.Monthly; } }

        public MonthlyReport(IFilter filter)
            :base(filter)
        {
            // Builds one item per calendar year. InvoicesCount counts distinct IDs, so two rows
            // sharing an ID count as one invoice while both still add to the sums. Tax is gross
            // minus net: net 100 and gross 123 give 23. Balance is total gross minus the gross of
            // rows with Paid true: a 500 total with 300 paid leaves 200.
            ReportItems =
                from c in BaseQuerry
                where !correctedIDs.Contains(c.ID)
                group c by c.IssueDate.Year into g
                select new ReportItem
                {
                    RowName = g.Key.ToString(),                                          
                    InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                    SubTotal = g.Sum(s => s.NetAmount),
                    Tax = (g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount)),
                    Total = g.Sum(s => s.GrossAmount),
                    Payments = g.Where(s => s.Paid == true).Sum(s => s.GrossAmount),
                    Balance = (g.Sum(s => s.GrossAmount)) - (g.Where(s => s.Paid == true).Sum(s => s.GrossAmount)),
                    Details = GetDetailItems(g.Key),
                };
                
        }

        /// <summary>
        /// Returns the month rows for one year. The grouping key is the month name in the current
        /// thread's UI culture, so RowName is that text. There is no ordering clause, so rows
        /// follow the grouping order rather than calendar order. The amount sums mirror the yearly
        /// ones, so a year's month amounts add up to its totals row. ToList fixes the list when the
        /// year item is built.
        /// </summary>
        private IList<DetailItem> GetDetailItems(int year)
        {
            return (
                from c in BaseQuerry
                where (!correctedIDs.Contains(c.ID) && c.IssueDate.Year == year)
                group c by c.IssueDate.ToString("MMMM", System.Threading.Thread.CurrentThread.CurrentUICulture) into g
                select new DetailItem
                {
                    RowName = g.Key,                                          
                    InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                    SubTotal = g.Sum(s => s.NetAmount),
                    Tax = (g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount)),
                    Total = g.Sum(s => s.GrossAmount),
                    Payments = g.Where(s => s.Paid == true).Sum(s => s.GrossAmount),
                    Balance = (g.Sum(s => s.GrossAmount)) - (g.Where(s => s.Paid == true).Sum(s => s.GrossAmount)),
                }).ToList();
        }

        /// <summary>
        /// Appends to the given document rather than clearing it. It adds a title, then for each
        /// year a bold heading followed by that year's table.
        /// </summary>
        private FlowDocument CreateFlowReport(FlowDocument fd)
        {
            fd.Blocks.Add(new Paragraph(new Run(Properties.Resources.Monthly)) { FontSize = 16 });
            
            // Each year gets its heading and then its own table: a header row group, its month
            // rows and a totals row group, in that order.
            foreach (var item in ReportItems)
            {
                Paragraph partyHeader = new Paragraph(new Run(String.Format("{0} {1}", Properties.Resources.Year, item.RowName))) { FontFamily = new FontFamily("Tahoma"), FontWeight = FontWeights.Bold, FontSize = 16};
                fd.Blocks.Add(partyHeader);
                Table table = new Table() { TextAlignment = System.Windows.TextAlignment.Center, CellSpacing = 0 };
                

                // Builds the header row group with the seven column captions. Every data row below
                // must add its cells in this same order.
                TableRowGroup tableRowGroup = new TableRowGroup() { Background = Brushes.WhiteSmoke, FontWeight = FontWeights.Bold };
                TableRow tableRow = new TableRow() { FontSize = 14, FontWeight = FontWeights.DemiBold };
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Month))) { FontWeight = FontWeights.DemiBold });
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Invoices))));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.SubTotal))));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.TaxAmount))));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.TotalAmount))));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Payments))));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Balance))));
                tableRowGroup.Rows.Add(tableRow);
                table.RowGroups.Add(tableRowGroup);

                foreach (var detailItem in item.Details)
                {
                    // Gives each month its own row group holding one row. Amounts use N2, which
                    // prints plain two-decimal numbers in the culture from FakturaSettings, while
                    // the totals row uses C2, which adds the currency symbol.
                    TableRowGroup monthlyTableRowGroup = new TableRowGroup();
                    TableRow mothlyTableRow = new TableRow();
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.RowName))) { Padding = new Thickness(3), TextAlignment = System.Windows.TextAlignment.Left });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.InvoicesCount.ToString()))) { Padding = new Thickness(3) });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.SubTotal.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.Tax.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.Total.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.Payments.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    mothlyTableRow.Cells.Add(new TableCell(new Paragraph(new Run(detailItem.Balance.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    monthlyTableRowGroup.Rows.Add(mothlyTableRow);
                    table.RowGroups.Add(monthlyTableRowGroup);
                }

                // Builds the totals row from the year item itself, not by summing the month rows.
                // Every cell except the label gets a 2-unit top border that separates it from the
                // month rows.
                TableRowGroup tableTotals = new TableRowGroup();
                TableRow totalTableRow = new TableRow();
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(String.Format("{0}:", Properties.Resources.Total))) { FontWeight = FontWeights.Bold }));
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.InvoicesCount.ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.SubTotal.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Tax.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Total.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Payments.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                totalTableRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Balance.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                // Sets the gray border colour and 3-unit padding on all seven cells in one pass,
                // after they have been created.
                foreach (var cell in totalTableRow.Cells)
                {
                    cell.BorderBrush = Brushes.Gray;
                    cell.Padding = new Thickness(3);
                }
                tableTotals.Rows.Add(totalTableRow);
                table.RowGroups.Add(tableTotals);
                fd.Blocks.Add(table);
            }

            return fd;
        }

        /// <summary>
        /// Renders the report into the base class's printing document.
        /// </summary>
        public FlowDocument GetPrintFlowDocument()
        {
            return CreateFlowReport(FlowDocumentForPrinting);
        }

        /// <summary>
        /// Renders into the base class's display document, so print and display share one layout.
        /// </summary>
        public FlowDocument GetDisplayFlowDocument()
        {
            return CreateFlowReport(FlowDocuemntForDisplay);
        }
    }
}
