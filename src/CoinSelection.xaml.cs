using BriteNo.Properties;
using BriteNo.View;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BriteNo
{
    /// <summary>
    /// A check box per configured coin; the checked coins are the ones the main window shows.
    /// </summary>
    public partial class CoinSelection : Window
    {
        private readonly List<PoolConnectionStatus> items = PridaBexConfig.Instance.GetCoinList()
            .Select(coin => new PoolConnectionStatus(coin) { IsSelected = Settings.Default.SelectedCoins.Contains(coin) })
            .ToList();

        public CoinSelection()
        {
            InitializeComponent();
            coins.ItemsSource = items;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Fills the same collection that the main window's PoolConnectivityTest holds, so its
        /// refresh shows the new selection.
        /// </summary>
        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.SelectedCoins.Clear();
            Settings.Default.SelectedCoins.AddRange(items.Where(x => x.IsSelected).Select(x => x.Coin).ToArray());
            Settings.Default.Save();
            ((MainWindow)Owner).PoolStatusControl.RefreshControl();
            DialogResult = true;
        }
    }
}
