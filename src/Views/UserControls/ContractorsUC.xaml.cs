using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    public partial class ContractorsUC : UserControl
    {
        public ContractorsUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The customer selected in the list; the document editor reads it from the picker.
        /// </summary>
        public object SelectedItem
        {
            get { return listView.SelectedItem; }
        }
    }
}
