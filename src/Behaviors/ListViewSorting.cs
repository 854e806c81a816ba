/*
 * Sorts a ListView's items when a column header is clicked. A handler on the list view catches
 * Click events bubbling from its headers and keeps the sorted column and direction in two fields.
 * Clicking the same header flips the direction; a new header starts ascending and takes over the
 * arrow template and the extra width from the old one. The default collection view of ItemsSource
 * then gets a single sort description, on the column's binding path or, when there is no binding,
 * on its header text.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace FakturaMVVM.Behaviors
{
    public class ListViewSorting : Behavior<ListView>
    {
        /// <summary>
        /// Direction applied to _sortColumn; it has meaning only once _sortColumn is set.
        /// </summary>
        ListSortDirection _sortDirection;
        /// <summary>
        /// Header last sorted on; null until the first header click.
        /// </summary>
        GridViewColumnHeader _sortColumn;

        protected override void OnAttached()
        {
            var listView = this.AssociatedObject;

            if(listView != null)
            {
                // Adding the handler on the list view catches the routed Click bubbling up from
                // any button inside it, including column headers.
                listView.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, 
                    new RoutedEventHandler(ColumnHeader_Click));
            }
        }

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;

            // Other buttons inside the list also raise Click; anything that is not a column's
            // header, such as the padding header right of the last column, is ignored.
            if (headerClicked == null || headerClicked.Column == null)
            {
                return;
            }

            if(_sortColumn == headerClicked)
            {
                // Repeated clicks alternate: Ascending becomes Descending, and Descending becomes
                // Ascending.
                _sortDirection = (_sortDirection == ListSortDirection.Ascending) ?
                    ListSortDirection.Descending :
                    ListSortDirection.Ascending;
            }
            else
            {
                if(_sortColumn != null)
                {
                    // The previous column loses its arrow and gives back the 20 units added when
                    // it was chosen; for example, a column 100 wide becomes 120 when picked and
                    // returns to 100 when another header is picked.
                    _sortColumn.Column.HeaderTemplate = null;
                    _sortColumn.Column.Width = _sortColumn.ActualWidth - 20;
                }

                _sortColumn = headerClicked;
                _sortDirection = ListSortDirection.Ascending;

                headerClicked.Column.Width = headerClicked.ActualWidth + 20;
            }

            if (_sortDirection == ListSortDirection.Ascending)
            {
                // Templates are looked up by key in the application resources; a missing key, or a
                // resource that is not a DataTemplate, gives null and leaves the plain header.
                headerClicked.Column.HeaderTemplate = Application.Current.Resources["ArrowUp"] as DataTemplate;
            }
            else
            {
                headerClicked.Column.HeaderTemplate = Application.Current.Resources["ArrowDown"] as DataTemplate;
            }

            // The sort property defaults to the header's text, but a column bound through
            // DisplayMemberBinding sorts by its binding path; for example, a header "Name" bound
            // to ProductName sorts by ProductName.
            var header = _sortColumn.Column.Header.ToString();
            var binding = _sortColumn.Column.DisplayMemberBinding as Binding;

            if (binding != null)
            {
                header = binding.Path.Path;
            }

            var dataView = CollectionViewSource.GetDefaultView(((ListView)sender).ItemsSource);
            
            // Clearing first keeps a single sort key, so an earlier column never stays on as a
            // secondary key.
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(header, _sortDirection));
        }
    }
}
