/*
 * Dialog for editing the ping and port-scan timeouts bound to the application settings. Confirm
 * saves only when no control in the window's logical tree has a validation error. Cancel restores
 * the values captured when the window was created.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BriteNo
{
    /// <summary>
    /// MonitorSettings.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorSettings : Window
    {
        // The bound text boxes write into the settings at once, so Cancel puts these back.
        private readonly int pingTimeoutSec = Properties.Settings.Default.PingTimeoutSec;
        private readonly int scanPortTimeoutSec = Properties.Settings.Default.ScanPortTimeoutSec;

        public MonitorSettings()
        {
            InitializeComponent();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.PingTimeoutSec = pingTimeoutSec;
            Properties.Settings.Default.ScanPortTimeoutSec = scanPortTimeoutSec;
            DialogResult = false;
        }

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValid(this))
            {
                Properties.Settings.Default.Save();
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        private void CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Command availability uses the same recursive check, rooted at the sender.
            e.CanExecute = CheckValid(sender as DependencyObject);
        }

        private bool CheckValid(DependencyObject obj)
        {
            // Recurses depth-first through the logical children. All stops at the first subtree
            // that has an error.
            return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(CheckValid);
        }
    }
}
