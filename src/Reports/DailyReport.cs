/*
 * Builds a month-by-month invoice report with a per-day breakdown and renders it into WPF
 * FlowDocuments for printing or for display on screen. The constructor defines a grouped query
 * over the base class's invoice rows and skips any ID found in correctedIDs. Each month's
 * projection calls GetDetailItems to regroup that month's rows by day. CreateFlowReport walks the
 * months and emits, for each one, a heading and a table with a header row, one row per day and a
 * month summary. It then appends a single grand-total table. The two public getters hand a
 * document supplied by the base class to CreateFlowReport and return that same instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Reports
{
    public class DailyReport : ReportBase, PrintComponents.IPrintFlowDocument
    {
        /// <summary>
        /// Holds the deferred query, not a list, so every enumeration runs it again, including
        /// GetDetailItems for each month. That covers the month loop and each grand-total Sum.
        /// </summary>
        private IEnumerable<ReportItem> ReportItems;

        /// <summary>
        /// Returns the same resource string that CreateFlowReport uses as the report title.
        /// </summary>
        public string FileDialogFileName => Properties.Resources.Daily;

        public DailyReport(IFilter filter) : base(filter)
        {
            // Groups by a label made of the month name in the current UI culture plus the year. It
            // also keys on the numeric Year and Month so GetDetailItems can select the same month.
            // InvoicesCount counts distinct IDs, while the sums run over every row, so an ID with
            // several rows is counted once but all its amounts add up. Example: a paid row with
            // gross 120 and net 100, plus an unpaid row with gross 60 and net 50, gives SubTotal
            // 150, Tax 30, Total 180, Payments 120 and Balance 60.
            var rep = from c in BaseQuerry.Where(c => !correctedIDs.Contains(c.ID))
                      group c by new { MonthYear = $"{c.IssueDate.ToString("MMMM", Thread.CurrentThread.CurrentUICulture)} {c.IssueDate.Year}", c.IssueDate.Year, c.IssueDate.Month } into g
                      select new ReportItem
                      {
                          RowName = g.Key.MonthYear,
                          Month = g.Key.Month,
                          Year = g.Key.Year,
                          InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                          SubTotal = g.Sum(s => s.NetAmount),
                          Tax = g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount),
                          Total = g.Sum(s => s.GrossAmount),
                          Payments = g.Where(s => s.Paid).Sum(s => s.GrossAmount),
                          Balance = g.Sum(s => s.GrossAmount) - g.Where(s => s.Paid).Sum(s => s.GrossAmount),
                          Details = GetDetailItems(g.Key.Year, g.Key.Month)
                      };
            ReportItems = rep;
        }

        /// <summary>
        /// Only adds blocks and never clears fd, so the report follows whatever fd already holds.
        /// It returns the same instance it was given.
        /// </summary>
        FlowDocument CreateFlowReport(FlowDocument fd)
        {
            fd.Blocks.Add(new Paragraph(new Run(Properties.Resources.Daily)) { FontSize = 16 });

            foreach (var monthRow in ReportItems)
            {
                // CellSpacing 0 lets the top borders of the summary cells join into one line with
                // no gaps between cells.
                Table t = new Table()
                {
                    TextAlignment = TextAlignment.Center,
                    CellSpacing = 0
                };

                var p = new Paragraph(new Run($"{monthRow.RowName}")
                {
                    FontFamily = new System.Windows.Media.FontFamily("Tahoma"),
                    FontWeight = FontWeights.Bold,
                    FontSize = 16
                });
                fd.Blocks.Add(p);

                // The WhiteSmoke background and Bold weight apply to this header group only,
                // because each day row gets its own group below. The header row's DemiBold
                // overrides the group's Bold.
                var rowGroup = new TableRowGroup() { Background = Brushes.WhiteSmoke, FontWeight = FontWeights.Bold };

                var invoiceHeaderRow = new TableRow { FontSize = 14, FontWeight = FontWeights.DemiBold };
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Day))) { FontWeight = FontWeights.DemiBold });
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Invoices))));
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.SubTotal))));
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.TaxAmount))));
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.TotalAmount))));
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Payments))));
                invoiceHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(Properties.Resources.Balance))));
                rowGroup.Rows.Add(invoiceHeaderRow);
                t.RowGroups.Add(rowGroup);

                // Day figures use N2, plain two-decimal numbers, while the month summary and grand
                // totals use C2 with a currency symbol. All of them are formatted with
                // FakturaSettings.GetCultureInfo rather than the UI culture.
                foreach (var item in monthRow.Details)
                {
                    TableRowGroup tropGroup = new TableRowGroup();
                    TableRow itemRow = new TableRow();
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.RowName))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.InvoicesCount.ToString()))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.SubTotal.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Tax.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Total.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Payments.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    itemRow.Cells.Add(new TableCell(new Paragraph(new Run(item.Balance.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });                    
                    tropGroup.Rows.Add(itemRow);
                    t.RowGroups.Add(tropGroup);
                }

                TableRowGroup summaryGroup = new TableRowGroup();
                TableRow summaryRow = new TableRow();
                // The empty first cell sits under the Day column. It gets the gray brush below but
                // no border thickness, so only the six figure cells show the 2-unit top rule.
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run())));
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.InvoicesCount.ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.SubTotal.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Tax.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Total.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Payments.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                summaryRow.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Balance.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                foreach (TableCell cell in summaryRow.Cells)
                {
                    cell.BorderBrush = Brushes.Gray;
                    cell.Padding = new Thickness(3);
                }
                summaryGroup.Rows.Add(summaryRow);
                t.RowGroups.Add(summaryGroup);


                fd.Blocks.Add(t);
            }

            // Each grand-total figure sums the monthly items. Every Sum call evaluates ReportItems
            // again.
            Table total = new Table()
            {
                TextAlignment = TextAlignment.Center,
                CellSpacing = 0
            };

            var totalGroup = new TableRowGroup() { Background = Brushes.WhiteSmoke, FontWeight = FontWeights.Bold };

            var totalHeaderRow = new TableRow { FontSize = 14, FontWeight = FontWeights.DemiBold };
            // In this table the header row carries the totals themselves, labelled with the Total
            // resource and a colon. It uses black top rules instead of the gray ones in the month
            // tables.
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run($"{Properties.Resources.Total}:") { FontWeight = FontWeights.Bold })));
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.InvoicesCount).ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.SubTotal).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Tax).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Total).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Payments).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            totalHeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Balance).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            foreach (TableCell cell in totalHeaderRow.Cells)
            {
                cell.BorderBrush = Brushes.Black;
                cell.Padding = new Thickness(3);
            }
            totalGroup.Rows.Add(totalHeaderRow);
            total.RowGroups.Add(totalGroup);

            fd.Blocks.Add(total);
            return fd;
        }

        /// <summary>
        /// Filters the same non-corrected rows to one year and month, then groups them by the short
        /// date string, which follows the current culture. Each day with at least one row yields
        /// one DetailItem, computed with the same formulas as the monthly projection. The result is
        /// copied into a List, so unlike ReportItems it is evaluated once per call.
        /// </summary>
        private IList<DetailItem> GetDetailItems(int year, int month)
        {
            return new List<DetailItem>(from c in BaseQuerry.Where(c => !correctedIDs.Contains(c.ID)).Where(c => (c.IssueDate.Year == year) && (c.IssueDate.Month == month))
                                        group c by new { IssueDate = c.IssueDate.ToShortDateString() } into g
                                        select new DetailItem
                                        {
                                            RowName = g.Key.IssueDate,
                                            InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
                                            SubTotal = g.Sum(s => s.NetAmount),
                                            Tax = g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount),
                                            Total = g.Sum(s => s.GrossAmount),
                                            Payments = g.Where(s => s.Paid).Sum(s => s.GrossAmount),
                                            Balance = g.Sum(s => s.GrossAmount) - g.Where(s => s.Paid).Sum(s => s.GrossAmount)
                                        });
        }

        /// <summary>
        /// Fills the base class's printing document. GetDisplayFlowDocument does the same with the
        /// display document, so both outputs get identical content.
        /// </summary>
        public FlowDocument GetPrintFlowDocument()
        {
            return CreateFlowReport(FlowDocumentForPrinting);
        }

        public FlowDocument GetDisplayFlowDocument()
        {
            return CreateFlowReport(FlowDocuemntForDisplay);
        }
    }
}
