/*
 * Fills a FlowDocument table of invoice items when its ItemsSource changes. The table is
 * identified by its name, and the header columns switched off by UnitsVisible or by the document's
 * VAT setting are removed, together with their header cells. One row is then appended per item,
 * with cells chosen by the same settings. When VAT is not shown, a final row with the rounded
 * gross total is added. The header row sits at index 0 of the first row group, and every cell
 * lookup and insertion relies on that position.
 */
using FakturaMVVM.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace FakturaMVVM.Behaviors
{
    public class TableProducts : Behavior<Table>
    {
        /// <summary>
        /// The change callback fills the table, so rows are built only when this value changes; the
        /// callback reads e.NewValue as a List of DocumentItemViewModel, not as the declared
        /// IEnumerable.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<object>), typeof(TableProducts), new PropertyMetadata(null, FillRows));

        /// <summary>
        /// Read only inside the ItemsSource callback, so changing this value on its own does not
        /// alter the table.
        /// </summary>
        public static DependencyProperty UnitsVisibleProperty =
            DependencyProperty.Register("UnitsVisible", typeof(bool), typeof(TableProducts));

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool UnitsVisible
        {
            get { return (bool)GetValue(UnitsVisibleProperty); }
            set { SetValue(UnitsVisibleProperty, value); }
        }

        private static void FillRows(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (TableProducts)d;
            var table = behavior.AssociatedObject;

            // A change made while AssociatedObject is still null is dropped, because nothing
            // rebuilds the table when the behaviour attaches.
            if (table != null)
            {
                // Only these two names get columns removed, and the correction table's columns and
                // cells carry a "2" suffix; a table with any other name keeps all its header
                // columns, while its rows still follow the settings.
                if(table.Name == "tableProducts")
                {
                    // The header's units column follows UnitsVisible, whereas addItems adds the
                    // units cell according to DisplayUnits, so the two must match for the rows to
                    // line up with the header.
                    removeColumns(table, behavior.UnitsVisible, "Units", "UnitsCell");
                    removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "vatRateColumn", "vatRateCell");
                    removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "vatTotalColumn", "vatTotalCell");
                }
                else if(table.Name == "tableProductsCorrection")
                {
                    removeColumns(table, behavior.UnitsVisible, "Units2", "UnitsCell2");
                    removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "vatRateColumn2", "vatRateCell2");
                    removeColumns(table, FakturaSettings.DocumentSettings.DisplayVAT, "vatTotalColumn2", "vatTotalCell2");
                }

                // Only a List<DocumentItemViewModel> is accepted; the as cast gives null for any
                // other type, including an array or another IEnumerable.
                var items = e.NewValue as List<DocumentItemViewModel>;

                addItems(table, items);

                // Without VAT columns, a final row with the gross total is added; with VAT, no
                // total row is added here.
                if (!FakturaSettings.DocumentSettings.DisplayVAT)
                    addSummaryNonVatRow(table, items.Sum(s => s.GrossAmount));
            }
        }

        /// <summary>
        /// Appends rows after the existing rows of the first row group, so the header row at index
        /// 0 stays first. Cells follow the column order: number, name, quantity, optional units,
        /// amount, nett, optional VAT rate and tax, then gross.
        /// </summary>
        private static void addItems(Table table, List<DocumentItemViewModel> items)
        {
            // Numbering starts at 1, so three items get 1, 2 and 3.
            int no = 1;

            foreach(var item in items)
            {
                var tablerow = new TableRow();

                // Only the first cell has a left border, so with each cell's right and bottom
                // borders the rows join into a grid.
                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(no.ToString()))) { BorderThickness = new Thickness(1, 0, 1, 1), Padding = new Thickness(4) });
                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.ProductName))) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0) });
                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.Quantity.ToString()))) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0) });

                if(FakturaSettings.DocumentSettings.DisplayUnits)
                    tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.Units))) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0) });

                // N2 gives two decimals with group separators in the application's culture; for
                // example, 1234.5 shows as 1,234.50 under an English culture.
                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.Amount.ToString("N2", FakturaSettings.GetCultureInfo)))) 
                    { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.NettAmount.ToString("N2", FakturaSettings.GetCultureInfo)))) 
                    { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

                if (FakturaSettings.DocumentSettings.DisplayVAT)
                {
                    tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.Rate))) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0) });

                    tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.TaxAmount.ToString("N2", FakturaSettings.GetCultureInfo)))) 
                        { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });
                }

                tablerow.Cells.Add(new TableCell(new Paragraph(new Run(item.GrossAmount.ToString("N2", FakturaSettings.GetCultureInfo)))) 
                    { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

                table.RowGroups[0].Rows.Add(tablerow);

                no = no + 1;
            }
        }

        /// <summary>
        /// Removes a column and its header cell, each matched by name, when visible is false.
        /// Single throws unless exactly one element has the name, so each name must occur once in
        /// the table markup, and a second call for the same name on the same table throws because
        /// the column is already gone.
        /// </summary>
        private static void removeColumns(Table table, bool visible, string columnName, string cellName)
        {
            if (!visible)
            {
                var col = table.Columns.Single(s => s.Name == columnName);
                var cell = table.RowGroups[0].Rows[0].Cells.Single(s => s.Name == cellName);

                // The header cell goes together with the column, so the header row keeps one cell
                // per remaining column.
                table.RowGroups[0].Rows[0].Cells.Remove(cell);
                table.Columns.Remove(col);
            }
        }

        /// <summary>
        /// Builds a row whose cells line up with the item columns: blanks under number, name,
        /// quantity, optional units and amount, then "Total:" under nett and the rounded total
        /// under gross.
        /// </summary>
        private static void addSummaryNonVatRow(Table table, decimal total)
        {
            // Rounds half away from zero, so 10.125 becomes 10.13 and -10.125 becomes -10.13,
            // rather than rounding to even.
            decimal roundedTotal = System.Math.Round(total, 2, System.MidpointRounding.AwayFromZero);

            var tablerow = new TableRow();

            tablerow.Cells.Add(new TableCell(new Paragraph(new Run())) { BorderThickness = new Thickness(1, 0, 0, 1), Padding = new Thickness(4) });
            tablerow.Cells.Add(new TableCell(new Paragraph(new Run())) { BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(0, 4, 4, 0) });
            tablerow.Cells.Add(new TableCell(new Paragraph(new Run())) { BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(0, 4, 4, 0) });

            if (FakturaSettings.DocumentSettings.DisplayUnits)
                tablerow.Cells.Add(new TableCell(new Paragraph(new Run())) { BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(0, 4, 4, 0) });


            tablerow.Cells.Add(new TableCell(new Paragraph(new Run())) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

            tablerow.Cells.Add(new TableCell(new Paragraph(new Run("Total:"))) { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

            // C2 adds the currency symbol of the application's culture, unlike the N2 item cells.
            tablerow.Cells.Add(new TableCell(new Paragraph(new Run(roundedTotal.ToString("C2", FakturaSettings.GetCultureInfo)))) 
                                            { BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(0, 4, 4, 0), TextAlignment = TextAlignment.Right });

            table.RowGroups[0].Rows.Add(tablerow);
        }
    }
}
