/*
 * Ties a button to its window so that a click runs an optional command with its parameter, then
 * sets the window's DialogResult to true and closes it. The ButtonOK change callback moves one
 * click handler from the old button to the new one and keeps it in the clickHandler field.
 * Command, CommandParameter and the window are all read when the click happens, so they can be set
 * or changed after the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FakturaMVVM.Behaviors
{
    public class CloseWindowOK : Behavior<Window>
    {
        public static readonly DependencyProperty ButtonProperty =
            DependencyProperty.Register("ButtonOK", typeof(Button), typeof(CloseWindowOK), new PropertyMetadata(null, new PropertyChangedCallback(CloseButton)));

        public static readonly DependencyProperty CommandProperty = 
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CloseWindowOK));

        public static readonly DependencyProperty CommandParameterProperty = 
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CloseWindowOK));

        public Button ButtonOK
        {
            get { return (Button)GetValue(ButtonProperty); }
            set { SetValue(ButtonProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Null until a button is first set; it holds one handler per behaviour instance.
        /// </summary>
        RoutedEventHandler clickHandler;

        /// <summary>
        /// Runs on every ButtonOK change, including one made before the behaviour is attached, when
        /// AssociatedObject is still null; the window is read at the click.
        /// </summary>
        public static void CloseButton(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The handler added here is kept, so the next change removes it from the old button.
            RoutedEventHandler clickHandler = (sender, _e) =>
            {
                var w = ((CloseWindowOK)d).AssociatedObject;
                var command = ((CloseWindowOK)d).Command;
                var p = ((CloseWindowOK)d).CommandParameter;

                // A null Command skips only this step; the window still closes with DialogResult
                // true.
                if (command != null)
                {
                    command.Execute(p);
                }

                // The window must have been opened with ShowDialog, because WPF throws when
                // DialogResult is set on a window shown any other way.
                w.DialogResult = true;
                w.Close();
            };

            // Unsubscribing first stops the previous button from also closing the window; on the
            // first set the old value is null and nothing is removed.
            if (e.OldValue != null)
                ((Button)e.OldValue).Click -= ((CloseWindowOK)d).clickHandler;

            // The chained assignment stores the new handler in the field and subscribes it in one
            // step.
            if (e.NewValue != null)
                ((Button)e.NewValue).Click += ((CloseWindowOK)d).clickHandler = clickHandler;
        }
    }
}
