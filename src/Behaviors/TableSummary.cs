/*
 * Fills an invoice summary table in a FlowDocument when its ItemsSource changes. When VAT is not
 * shown, the subtotal, rate and tax columns are first removed from the header row. One row is then
 * appended per summary entry; the table named as the correction table also gets a leading
 * description cell. Finally, the cells of one totals row are made bold, and that row and its cell
 * indexes depend on both the table name and the VAT setting. The header row must stay at index 0
 * of the first row group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interactivity;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Behaviors
{
    public class TableSummary : Behavior<Table>
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<object>), typeof(TableSummary), new PropertyMetadata(null, FillRows));

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void FillRows(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var table = ((TableSummary)d).AssociatedObject;
            // Only a List<InvoiceSummaryRow> is accepted; any other type gives null.
            var items = e.NewValue as List<InvoiceSummaryRow>;

            if (table != null)
            {
                // Without VAT, only the gross column remains, plus the description column in the
                // correction table.
                removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "summarySubTotalColumn", "summarySubTotalCell");
                removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "summaryVatRateColumn", "summaryVatRateCell");
                removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "summaryVatTotalColumn", "summaryVatTotalCell");

                foreach (InvoiceSummaryRow item in items)
                {
                    var tablerow = new TableRow();

                    // Only the correction table has this leading description cell, which shifts
                    // its cell indexes below by one.
                    if (table.Name == "summaryTableCorrection")
                    {
                        tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.Description))) { BorderThickness = new Thickness(1, 0, 1, 1), TextAlignment = TextAlignment.Right, Padding = new Thickness(0, 3, 3, 0) });
                    }

                    if (FakturaSettings.DocumentSettings.DisplayVAT)
                    {
                        tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.NettAmount.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(1, 0, 1, 1), TextAlignment = TextAlignment.Right, Padding = new Thickness(0, 3, 3, 0) });
                        tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.TaxRate))) { BorderThickness = new Thickness(0, 0, 1, 1), TextAlignment = TextAlignment.Center, Padding = new Thickness(3) });
                        tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.TaxAmount.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 0, 1, 1), TextAlignment = TextAlignment.Right, Padding = new Thickness(0, 3, 3, 0) });
                    }

                    tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.GrossAmount.ToString("C2", FakturaSettings.GetCultureInfo)))) { BorderThickness = new Thickness(0, 0, 1, 1), TextAlignment = TextAlignment.Right, Padding = new Thickness(0, 3, 3, 0) });

                    table.RowGroups[0].Rows.Add(tablerow);
                }

                // Rows.Count includes the header row, so bolding runs only when at least one item
                // row was added.
                if (table.RowGroups[0].Rows.Count > 1)
                {
                    TableRow row;

                    if (table.Name == "summaryTableCorrection")
                    {
                        if (FakturaSettings.DocumentSettings.DisplayVAT)
                        {
                            // In the correction table with VAT, the first item row is bolded in
                            // its nett, tax and gross cells; index 1 is nett because index 0 holds
                            // the description.
                            row = table.RowGroups[0].Rows[1];
                            row.Cells[1].FontWeight = row.Cells[3].FontWeight = row.Cells[4].FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            // Without VAT, the third item row is bolded in its description and
                            // gross cells; this index needs at least three items, or the indexer
                            // throws.
                            row = table.RowGroups[0].Rows[3];
                            row.Cells[0].FontWeight = row.Cells[1].FontWeight = FontWeights.Bold;
                        }
                    }
                    else
                    {
                        // In the plain table the last row is taken as the totals row; with VAT it
                        // holds four cells, without it only the gross one.
                        row = table.RowGroups[0].Rows.LastOrDefault();
                        if (FakturaSettings.DocumentSettings.DisplayVAT)
                        {
                            // With no description cell, index 0 is nett, so indexes 1 and 3 are
                            // the rate and gross cells.
                            row.Cells[1].FontWeight = row.Cells[3].FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            // Without VAT the gross amount is the only cell, at index 0.
                            row.Cells[0].FontWeight = FontWeights.Bold;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single throws unless each name occurs exactly once, so once a column has been removed,
        /// another ItemsSource change with VAT hidden throws here.
        /// </summary>
        private static void removeColumns(Table table, bool visible, string columnName, string cellName)
        {
            if (!visible)
            {
                var col = table.Columns.Single(s => s.Name == columnName);
                var cell = table.RowGroups[0].Rows[0].Cells.Single(s => s.Name == cellName);

                table.RowGroups[0].Rows[0].Cells.Remove(cell);
                table.Columns.Remove(col);
            }
        }
    }
}
