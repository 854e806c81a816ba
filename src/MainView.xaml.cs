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
        /// Only forwards to the base class. With explicit shutdown mode, closing this window does
        /// not end the app.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
