using System.Windows;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for CategoryView.xaml
    /// </summary>
    public partial class CategoryView : Window
    {
        public CategoryView()
        {
            // Builds the window from CategoryView.xaml; any data context must come from the
            // caller.
            InitializeComponent();
        }

    }
}
