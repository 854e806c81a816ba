/*
 * Closes the attached window when the key set in CloseKey is pressed, watching the window's
 * preview key event.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FakturaMVVM.Behaviors
{
    public class CloseWindowByKey : Behavior<Window>
    {
        public Key CloseKey { get; set; }

        protected override void OnAttached()
        {
            var w = this.AssociatedObject;

            if(w != null)
            {
                w.PreviewKeyDown += Window_PreviewKeyDown;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var w = (Window)sender;

            // The tunnelling preview event reaches the window before any focused child, so the key
            // closes the window whichever control has focus.
            if (e.Key == this.CloseKey)
            {
                w.Close();
            }
        }
    }
}
