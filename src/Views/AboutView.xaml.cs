/*
 * Shows the About window: the constructor fills the version label from the executing assembly's
 * version with the Version resource text, and the button opens the product's web page.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace FakturaMVVM.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
            FillData();
        }

        public void FillData()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            // Indexing [0] requires the assembly to carry an AssemblyTitleAttribute; without one
            // this throws while the window is built.
            AssemblyTitleAttribute assemblyTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false)[0];

            versionLabel.Content = string.Format("{0}: {1}", FakturaMVVM.Properties.Resources.Version, version.ToString());

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.product-site.example");
        }
    }
}
