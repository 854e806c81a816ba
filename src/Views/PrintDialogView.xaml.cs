/*
 * Print dialog window owned by the application's main window; given a Document, it binds to a
 * PrintDialogViewModel built from that document and restricts typed input to digits.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Models;
using FakturaMVVM.ViewModels;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for PrintDialogView.xaml
    /// </summary>
    public partial class PrintDialogView : Window
    {
        public PrintDialogView()
        {
            InitializeComponent();
            // Setting Owner keeps the dialog above the main window; the Document constructor runs
            // this first through this().
            this.Owner = App.Current.MainWindow;
        }

        public PrintDialogView(Document document) : this()
        {
            var viewModel = new PrintDialogViewModel(document);
            this.DataContext = viewModel;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");

            // Marking the event handled rejects the keystroke: "5" passes, while "a", "." or "-"
            // are blocked.
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// True when text holds only digits, dots and minus signs: "-1.5" passes, "1,5" fails.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9.-]+");

            return !regex.IsMatch(text);
        }

    }
}
