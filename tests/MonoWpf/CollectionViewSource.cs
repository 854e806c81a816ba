// The list view models (products, categories, customers, documents) keep a CollectionViewSource
// over their collection and filter its View.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    /// <summary>
    /// Keeps one source and a filtering view over it; View stays null until Source is first set.
    /// </summary>
    public class CollectionViewSource
    {
        object source;
        ICollectionView view;

        public object Source
        {
            get { return source; }
            set
            {
                // Each assignment builds a new view, so a Filter set on the earlier View is lost;
                // set Source first, then the filter. A value that is not IEnumerable fails the
                // cast.
                source = value;
                view = new FilteredView((IEnumerable)value);
            }
        }

        public ICollectionView View
        {
            get { return view; }
        }

        /// <summary>
        /// The items of the source that pass Filter, in source order; no sorting, grouping or
        /// currency.
        /// </summary>
        sealed class FilteredView : ICollectionView
        {
            readonly IEnumerable source;

            public FilteredView(IEnumerable source)
            {
                this.source = source;
            }

            public Predicate<object> Filter { get; set; }
            public bool CanFilter => true;
            public IEnumerable SourceCollection => source;
            /// <summary>
            /// Filter runs on every enumeration, so a change to the source or to Filter shows the
            /// next time the view is read; Refresh therefore does nothing.
            /// </summary>
            public IEnumerator GetEnumerator() => source.Cast<object>().Where(o => Filter == null || Filter(o)).GetEnumerator();
            public bool Contains(object item) => this.Cast<object>().Contains(item);
            /// <summary>
            /// Stops at the first item that passes Filter, so IsEmpty is true when the source is
            /// empty or every item is filtered out.
            /// </summary>
            public bool IsEmpty => !GetEnumerator().MoveNext();
            public void Refresh() { }

            public bool CanGroup => false;
            public bool CanSort => false;
            public CultureInfo Culture { get; set; }
            public object CurrentItem => null;
            public int CurrentPosition => -1;
            public ObservableCollection<GroupDescription> GroupDescriptions => null;
            public ReadOnlyObservableCollection<object> Groups => null;
            public bool IsCurrentAfterLast => false;
            public bool IsCurrentBeforeFirst => true;
            public SortDescriptionCollection SortDescriptions => null;
            /// <summary>
            /// Subscribers are dropped, so the view never announces a change.
            /// </summary>
            public event EventHandler CurrentChanged { add { } remove { } }
            public event CurrentChangingEventHandler CurrentChanging { add { } remove { } }
            public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }
            /// <summary>
            /// There is no current item: CurrentItem is null and CurrentPosition is -1. Deferral
            /// and every MoveCurrentTo call throw NotSupportedException.
            /// </summary>
            public IDisposable DeferRefresh() { throw new NotSupportedException(); }
            public bool MoveCurrentTo(object item) { throw new NotSupportedException(); }
            public bool MoveCurrentToFirst() { throw new NotSupportedException(); }
            public bool MoveCurrentToLast() { throw new NotSupportedException(); }
            public bool MoveCurrentToNext() { throw new NotSupportedException(); }
            public bool MoveCurrentToPosition(int position) { throw new NotSupportedException(); }
            public bool MoveCurrentToPrevious() { throw new NotSupportedException(); }
        }
    }
}
