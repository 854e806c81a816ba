/*
 * Builds a customers report of invoice totals grouped by month of issue date and renders it into a
 * WPF FlowDocument. The constructor stores a deferred query over the base invoice set that skips
 * corrected IDs, forms one item per year and month, and gives each item its own per-customer
 * detail list. CreateFlowReport then writes a title, one heading and table per month, and a final
 * grand-total table into a document taken from the base class. Because the query is deferred, the
 * grouping and the per-month detail queries run again each time ReportItems is enumerated.
 */
using FakturaMVVM.PrintComponents;
using FakturaMVVM.Properties;
using FakturaMVVM.ViewModels;
using FakturaMVVM.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Res = FakturaMVVM.Properties.Resources;
using InvoiceRes = FakturaMVVM.Properties.InvoiceResources;

namespace FakturaMVVM.Reports
{
    public class CustomersReport : ReportBase, IPrintFlowDocument
    {
        /// <summary>
        /// Holds the unmaterialized month query, so every enumeration re-runs it against
        /// BaseQuerry.
        /// </summary>
        IEnumerable<ReportItem> ReportItems;

        /// <summary>
        /// Returns the same localized resource string that CreateFlowReport uses as the report
        /// title.
        /// </summary>
        public string FileDialogFileName
        {
            get
            {
                return Res.Customers;
            }
        }

        public CustomersReport(IFilter filter)
            : base(filter)
        {
            // The key pairs a display label in the current UI culture with numeric year and month,
            // so a month's label always matches its numbers. In an English UI, the third month of
            // year Y is labelled "Y March". Tax is gross minus net, and Balance is gross minus the
            // gross of paid rows. For example, a paid row with net 100 and gross 123 plus an
            // unpaid row with net 50 and gross 61.5 give SubTotal 150, Tax 34.5, Total 184.5,
            // Payments 123 and Balance 61.5.
            var query = BaseQuerry
               .Where(c => !correctedIDs.Contains(c.ID))
               .GroupBy(c => new { MonthYear = string.Format("{0} {1}", c.IssueDate.Year, c.IssueDate.ToString("MMMM", System.Threading.Thread.CurrentThread.CurrentUICulture)), Year = c.IssueDate.Year, Month = c.IssueDate.Month })
              .Select(g => new ReportItem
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
                  Details = GetDetailItems(g.Key.Year, g.Key.Month),
              });

            ReportItems = query;
        }

        /// <summary>
        /// Runs a fresh query for one year and month with the same corrected-ID exclusion, then
        /// groups the rows by customer name. Customers who share a name are merged into one row.
        /// InvoicesCount counts distinct IDs, while the amount sums add every row. ToList
        /// materializes the result, so each month item keeps a fixed list.
        /// </summary>
        private IList<DetailItem> GetDetailItems(int year, int month)
        {
            return BaseQuerry
            .Where(c => !correctedIDs.Contains(c.ID) && c.IssueDate.Year == year && c.IssueDate.Month == month)
            .GroupBy(c => new { c.CustomerName })
          .Select(g => new DetailItem
          {
              CustomerName = g.Key.CustomerName,
              InvoicesCount = g.Select(s => s.ID).Distinct().Count(),
              SubTotal = g.Sum(s => s.NetAmount),
              Tax = g.Sum(s => s.GrossAmount) - g.Sum(s => s.NetAmount),
              Total = g.Sum(s => s.GrossAmount),
              Payments = g.Where(s => s.Paid).Sum(s => s.GrossAmount),
              Balance = g.Sum(s => s.GrossAmount) - g.Where(s => s.Paid).Sum(s => s.GrossAmount),

          }).ToList();
        }

        /// <summary>
        /// Appends blocks to the document it is given and returns that same instance, so the
        /// caller's document is mutated. The month loop enumerates ReportItems once, and the
        /// grand-total sums below enumerate it six more times.
        /// </summary>
        private FlowDocument CreateFlowReport(FlowDocument fd)
        {
            fd.Blocks.Add(new Paragraph(new Run(Res.Customers)) { FontSize = 16 });

            foreach (var monthRow in ReportItems)
            {
                Table dateTable = new Table
                {
                    TextAlignment = TextAlignment.Center,
                    CellSpacing = 0,
                };

                dateTable.Columns.Add(new TableColumn { Width = new GridLength(30, GridUnitType.Star) });

                // The month label is a separate paragraph placed above its table.
                Paragraph p = new Paragraph(new Run(string.Format("{0}", monthRow.RowName)))
                {
                    FontFamily = new System.Windows.Media.FontFamily("Tahoma"),
                    FontWeight = FontWeights.Bold,
                    FontSize= 16
                };

                fd.Blocks.Add(p);

                // The header row group is shaded and bold, and is added as the table's first row
                // group.
                TableRowGroup header1 = new TableRowGroup()
                {
                    Background = System.Windows.Media.Brushes.WhiteSmoke,
                    FontWeight = FontWeights.Bold,

                };

                TableRow row = new TableRow() {
                    FontSize = 14, FontWeight = FontWeights.DemiBold };

                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.Customer))) {   FontWeight=FontWeights.DemiBold });
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.Invoices))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.SubTotal))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.TaxAmount))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.TotalAmount))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.Payments))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(Res.Balance))));

                header1.Rows.Add(row);
                dateTable.RowGroups.Add(header1);

                // Customers are listed by descending gross total, and each row gets its own row
                // group.
                foreach (var dr in monthRow.Details.OrderByDescending(s => s.Total))
                {
                    TableRowGroup body1 = new TableRowGroup();

                    TableRow row1 = new TableRow();
                    // The customer name is left-aligned, unlike the centered default set on the
                    // table.
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.CustomerName))) { Padding = new Thickness(3), TextAlignment = TextAlignment.Left });
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.InvoicesCount.ToString()))) { Padding = new Thickness(3) });
                    // N2 prints two decimals without a currency symbol, using the application's
                    // culture from FakturaSettings. The footer rows use C2 instead.
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.SubTotal.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.Tax.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.Total.ToString("N2", FakturaSettings.GetCultureInfo)))) { Padding = new Thickness(3) });
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.Payments.ToString("N2", FakturaSettings.GetCultureInfo)))));
                    row1.Cells.Add(new TableCell(new Paragraph(new Run(dr.Balance.ToString("N2", FakturaSettings.GetCultureInfo)))));

                    body1.Rows.Add(row1);
                    dateTable.RowGroups.Add(body1);
                }

                // Month footer values come from the month item itself, not from adding up the
                // detail rows. The first, empty cell keeps the values aligned under their columns.
                TableRowGroup footer = new TableRowGroup();
                TableRow row2 = new TableRow();
                row2.Cells.Add(new TableCell(new Paragraph(new Run())));
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.InvoicesCount.ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.SubTotal.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Tax.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Total.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Payments.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
                row2.Cells.Add(new TableCell(new Paragraph(new Run(monthRow.Balance.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });


                // Sets a gray border brush and uniform padding on every footer cell. Only the
                // cells given a top thickness show the line.
                foreach (TableCell cell in row2.Cells)
                {
                    cell.BorderBrush = System.Windows.Media.Brushes.Gray;
                    cell.Padding = new Thickness(3);
                }

                footer.Rows.Add(row2);
                dateTable.RowGroups.Add(footer);

                fd.Blocks.Add(dateTable);
            }

            // The grand-total row sums each column across all months, so it repeats the same
            // formulas one level up.
            TableRowGroup gheader = new TableRowGroup()
            {
                Background = System.Windows.Media.Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,

            };

            TableRow grow = new TableRow()
            {
                FontSize = 14,
                FontWeight = FontWeights.DemiBold
            };

            // A bold label goes in the first column, where the month footers leave a blank cell.
            grow.Cells.Add(new TableCell(new Paragraph(new Run(Res.Total + ":")) { FontWeight = FontWeights.Bold }));
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.InvoicesCount).ToString()))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.SubTotal).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Tax).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Total).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Payments).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });
            grow.Cells.Add(new TableCell(new Paragraph(new Run(ReportItems.Sum(s => s.Balance).ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 2, 0, 0) });

            foreach (TableCell cell in grow.Cells)
            {
                // Black borders set the grand total apart from the gray month footers.
                cell.BorderBrush = System.Windows.Media.Brushes.Black ;
                cell.Padding = new Thickness(3);
            }

            // The grand total sits in its own table, added after every month table, with the same
            // centered, no-spacing layout.
            Table sumTable = new Table
            {
                TextAlignment = TextAlignment.Center,
                CellSpacing = 0,
            };

            sumTable.Columns.Add(new TableColumn { Width = new GridLength(30, GridUnitType.Star) });

            gheader.Rows.Add(grow);
            sumTable.RowGroups.Add(gheader);
            fd.Blocks.Add(sumTable);

            return fd;
        }

        /// <summary>
        /// Fills the base class's print document.
        /// </summary>
        public FlowDocument GetPrintFlowDocument()
        {
            return CreateFlowReport(FlowDocumentForPrinting);
        }

        /// <summary>
        /// Fills the base class's display document. Each call appends a full set of blocks to it.
        /// </summary>
        public FlowDocument GetDisplayFlowDocument()
        {
            return CreateFlowReport(FlowDocuemntForDisplay);
        }
    }
}
