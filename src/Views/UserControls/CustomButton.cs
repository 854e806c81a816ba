using System.Windows.Controls;

namespace FakturaMVVM.Views.UserControls
{
    /// <summary>
    /// A plain button, used where the views name their OK and save buttons.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
