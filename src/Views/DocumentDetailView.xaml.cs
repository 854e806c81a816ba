/*
 * Restores the window's saved size and state from application settings, labels grid rows with
 * one-based numbers, and opens the contractorsList drop-down on any key press.
 */
namespace FakturaMVVM.Views
{
    using FakturaMVVM.ViewModels;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DocumentDetailView
    /// </summary>
    public partial class DocumentDetailView : Window
    {
        public DocumentDetailView()
        {
            InitializeComponent();
            this.Height = Properties.Settings.Default.DocumentDetailWindow_Height;
            this.Width = Properties.Settings.Default.DocumentDetailWindow_Width;
            // The setting holds a number, which is cast back to the WindowState enum.
            WindowState = (WindowState)Properties.Settings.Default.DocumentDetailWindow_WindowState;
        }

        private void _gridView_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Index 0 becomes header "1", and index 4 becomes "5".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        private void contractorsList_KeyDown(object sender, KeyEventArgs e)
        {
            contractorsList.IsDropDownOpen = true;
        }
    }
}
