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

        /// <summary>
        /// Mono's GetMetadata(Type) returns only metadata set for that very type, so the default
        /// is also set for DependencyObject, the type BaseViewModel reads it for.
        /// </summary>
        static DesignerProperties()
        {
            IsInDesignModeProperty.OverrideMetadata(typeof(DependencyObject), new PropertyMetadata(false));
        }
    }
}
