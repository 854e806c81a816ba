using System;
using System.Windows;
using FakturaMVVM.ViewModels;
using System.Windows.Markup;
using FakturaMVVM.Models.Settings;
using FakturaMVVM.Views;
using FakturaMVVM.Properties;
using System.Windows.Controls;

namespace FakturaMVVM
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only forwards to the base class. MainViewModel's static constructor has switched the
        /// app to OnMainWindowClose, so closing this window ends the app.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
