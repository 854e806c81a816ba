using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace FakturaMVVM
{
    public static class UiServices
    {
        /// <summary>
        /// Shows the wait cursor until the dispatcher has done the work queued before it and is idle.
        /// </summary>
        public static void WaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = null), DispatcherPriority.ApplicationIdle);
        }
    }
}
