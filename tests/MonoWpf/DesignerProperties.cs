using System.Windows;

namespace System.ComponentModel
{
    /// <summary>
    /// BaseViewModel.IsInDesignMode reads this property's default: outside a designer, false.
    /// </summary>
    public static class DesignerProperties
    {
        public static readonly DependencyProperty IsInDesignModeProperty =
            DependencyProperty.RegisterAttached("IsInDesignMode", typeof(bool), typeof(DesignerProperties), new PropertyMetadata(false));
    }
}
