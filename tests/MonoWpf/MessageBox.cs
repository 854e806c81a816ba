// Utils.Backup shows a message box on its error paths; under the tests no one can answer it.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// No one can answer here: the text goes to the error output and the box counts as dismissed.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.None;
        }
    }
}
