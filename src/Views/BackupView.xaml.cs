using System.Windows;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for BackupView.xaml
    /// </summary>
    public partial class BackupView : Window
    {
        public BackupView()
        {
            InitializeComponent();
            // Must run after InitializeComponent; setting Owner keeps this window above the main
            // window and centers it there when markup asks for CenterOwner.
            Owner = Application.Current.MainWindow;
        }
    }
}
