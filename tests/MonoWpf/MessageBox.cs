// Utils.Backup shows a message box on its error paths and asks before a restore.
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

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Asterisk = 64
    }

    /// <summary>
    /// No one can answer here: the text goes to the error output, and the box gives the answer a
    /// test put in the application domain's "MessageBoxAnswer" data, else counts as dismissed.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return (MessageBoxResult?)AppDomain.CurrentDomain.GetData("MessageBoxAnswer") ?? MessageBoxResult.None;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(messageBoxText, caption, button);
        }
    }
}
