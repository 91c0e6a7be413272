/*
 * Shows one PoolConnectionStatus row per coin whose code is in the saved SelectedCoins setting,
 * and starts their tests. Rows are created once, from a fixed list in the designer or the
 * configured coin list at run time.
 */
using BriteNo.Bean;
using BriteNo.Events;
using BriteNo.Extensions;
using BriteNo.Message;
using BriteNo.Properties;
using MediatR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace BriteNo.View
{
    /// <summary>
    /// PoolConnectivityTest.xaml 的交互逻辑
    /// </summary>
    public partial class PoolConnectivityTest : UserControl
    {
        public StringCollection SelectedCoins { get; set; } = Settings.Default.SelectedCoins;

        public PoolConnectivityTest()
        {
            InitializeComponent();
            InitItemsSource();
            RefreshControl();
        }

        ObservableCollection<PoolConnectionStatus> poolConnectionStatusCollection;

        private void InitItemsSource()
        {
            IEnumerable<string> coins = new string[] { "BTC", "BCH", "LTC", "DASH", "SC", "XMC", "BTM", "ETH", "ETC", "ZEC" };

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                coins = PridaBexConfig.Instance.GetCoinList();
            }

            // The collection copies the rows once, so each coin keeps its last State and Status
            // across refreshes.
            var itemSource = coins.Select(x => new PoolConnectionStatus(x));
            poolConnectionStatusCollection = new ObservableCollection<PoolConnectionStatus>(itemSource);
        }

        public void RefreshControl()
        {
            // The filter is lazy and offers no change notifications, so a change to SelectedCoins
            // shows only after RefreshControl runs again.
            var items = this.poolConnectionStatusCollection.Where(x => SelectedCoins.Contains(x.Coin));
            this.ConnectivityTestItemsControl.ItemsSource = items;
        }

        /// <summary>
        /// Starts the test of every coin row shown; each row's dot follows its own test.
        /// </summary>
        public void TestConnectivity(IMediator mediator)
        {
            // ToList snapshots the shown rows before any test starts.
            foreach (var row in this.ConnectivityTestItemsControl.ItemsSource.Cast<PoolConnectionStatus>().ToList())
            {
                // Not awaited: all coins test concurrently, and an exception from a test stays
                // inside its discarded task.
                _ = row.TestAsync(mediator, CancellationToken.None);
            }
        }
    }
}
