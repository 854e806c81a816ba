    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    
    namespace FakturaMVVM.Core
    {
        /// <summary>
        /// Base class for view models that raise PropertyChanged and need to know whether they run
        /// in a designer.
        /// </summary>
        public class BaseViewModel : INotifyPropertyChanged
        {
            protected bool IsInDesignMode
            {
                get
                {
                    // Reads the default value of the designer's property from DependencyObject
                    // metadata, which the designer sets to true.
                    return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
                }
            }
    
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // The event is copied to a local first so a handler removed between the null check
                // and the call cannot cause a null reference.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
    
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
