/*
 * Attached properties for a ListViewItem that make a double-click on the item run a command. When
 * Command is set, its change callback subscribes a handler that executes that command with the
 * clicked item's DataContext, which is the row's data object. Event is stored and read through its
 * accessors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FakturaMVVM.Behaviors
{
    public static class ListViewItemDoubleClick
    {
        public static readonly DependencyProperty EventProperty = 
            DependencyProperty.RegisterAttached("Event", typeof(object), typeof(ListViewItemDoubleClick), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ListViewItemDoubleClick), new PropertyMetadata(null, ItemDoubleClick));

        public static object GetEvent(DependencyObject d)
        {
            return d.GetValue(EventProperty);
        }

        public static void SetEvent(DependencyObject d, object value)
        {
            d.SetValue(EventProperty, value);
        }

        public static ICommand GetCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Runs on each change of Command; the target must be a ListViewItem or the cast throws.
        /// </summary>
        private static void ItemDoubleClick(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The handler captures the command value from this change, not a later one read from
            // the property.
            var command = (ICommand)e.NewValue;
            MouseButtonEventHandler clickHandler = (sender, _e) =>
            {
                command.Execute((sender as ListViewItem).DataContext);
            };

            ((ListViewItem)d).MouseDoubleClick += clickHandler;
        }
    }
}
