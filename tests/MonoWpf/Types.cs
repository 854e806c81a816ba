// Types of PresentationFramework that the program's classes name in their signatures or that the
// tests hand to view models; under Mono they only need to exist and do nothing.
namespace System.Windows.Documents
{
    public class FlowDocument
    {
    }
}

namespace System.Windows
{
    public class Window
    {
        public bool? DialogResult { get; set; }

        public void Close()
        {
        }
    }

    /// <summary>
    /// Utils.Backup.Restore ends the program when it is done; no program runs here to end. App
    /// overrides OnStartup and OnExit.
    /// </summary>
    public class Application
    {
        public static Application Current { get; } = new Application();

        public void Shutdown()
        {
        }

        protected virtual void OnStartup(StartupEventArgs e)
        {
        }

        protected virtual void OnExit(ExitEventArgs e)
        {
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ExitEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}
