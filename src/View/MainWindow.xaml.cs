/*
 * Main window: applies the saved language, builds the XAML, puts the assembly version in the title
 * and starts the pool connectivity test when OnLoaded runs.
 */
using BriteNo.Bean;
using BriteNo.Message;
using BriteNo.Properties;
using System;
using System.Reflection;
using System.Windows;

namespace BriteNo.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
       
        public MainWindow()
        {
            // Runs before InitializeComponent so the window is built after the language is
            // applied.
            setLanguage();
            InitializeComponent();
            SetVersion();
        }

        private void SetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            var versionText = $"BriteNo v{version.ToString(3)}";
            this.Title = versionText;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PoolStatusControl.TestConnectivity(App.Mediator);
        }

        private void setLanguage()
        {
            LanguageHelper.SetLanguage(BriteNo.Properties.Settings.Default.Language);
        }
    }
}
