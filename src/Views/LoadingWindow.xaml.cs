using System.Windows;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// The splash window shown while the program starts.
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }
    }
}
