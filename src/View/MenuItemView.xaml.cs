/*
 * Builds the options menu as a tree of MenuItemViewModel objects and binds it to
 * PoolConnectivityTestMenu. Headers are looked up by resource key, so choosing a language rebuilds
 * the whole tree to pick up the new strings; in the designer a fixed dummy tree is used instead.
 * Clicks on any item arrive at MenuItem_Click, which runs the clicked item's Execute action if it
 * has one.
 */
using BriteNo.Bean;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BriteNo.View
{
    /// <summary>
    /// MenuItemView.xaml 的交互逻辑
    /// </summary>
    public partial class MenuItemView : UserControl
    {
        /// <summary>
        /// Setting this raises no change notification, so every rebuild also reassigns the menu's
        /// ItemsSource.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }

        private void SetLanguage(string lang)
        {
            // The language is applied before the rebuild so that FindResource returns the new
            // language's strings.
            LanguageHelper.SetLanguage(lang);
            ReloadMenuItems();
            Application.Current.MainWindow.UpdateLayout();
        }

        private MenuItemViewModel LanguageSettingMenu() =>
            new MenuItemViewModel()
            {
                Header = (string)FindResource("menu_lang_config"),
                MenuItems = new ObservableCollection<MenuItemViewModel>()
                {
                    new MenuItemViewModel{Header=(string)FindResource("menu_lang_cn"),Execute =()=>SetLanguage("zh_CN")},
                    new MenuItemViewModel{Header=(string)FindResource("menu_lang_en"),Execute=()=>SetLanguage("en_US")}
                }
            };

        /// <summary>
        /// Field initializers cannot reach the instance, so these actions find their owner through
        /// Application.Current.MainWindow; ShowDialog blocks until the dialog closes.
        /// </summary>
        private Action showMonitorSetting = () =>
          {
              var dialog = new MonitorSettings()
              {
                  Owner = Application.Current.MainWindow
              };

              dialog.ShowDialog();
          };

        private Action ShowCoinSelection = () =>
        {
            var dialog = new CoinSelection
            {
                Owner = Application.Current.MainWindow
            };

            dialog.ShowDialog();
        };

        public MenuItemView()
        {
            InitializeComponent();
            InitItems();
        }

        private void InitItems()
        {
            // The designer path uses literal headers and never calls FindResource.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                LoadDummyItemsInDesinerMode();
                return;
            }

            ReloadMenuItems();
        }

        private void ReloadMenuItems()
        {
            MenuItems = null;

            MenuItems = new ObservableCollection<MenuItemViewModel>() {
                new MenuItemViewModel{
                        // FindResource throws when a key is missing, so every key used here must
                        // exist in the loaded resources.
                        Header=(string)FindResource("menu_options"),
                        MenuItems=new ObservableCollection<MenuItemViewModel>{
                            new MenuItemViewModel{ Header= (string)FindResource("menu_coin_config"), Execute = ShowCoinSelection},
                            new MenuItemViewModel{ Header=(string)FindResource("menu_params_config"), Execute = showMonitorSetting},
                            LanguageSettingMenu()
                    }
                   }

                };


            PoolConnectivityTestMenu.ItemsSource = MenuItems;
        }

        /// <summary>
        /// Click bubbles up through the parent items, so only the clicked item's Execute runs.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ((e.OriginalSource as MenuItem)?.DataContext as MenuItemViewModel)?.Execute?.Invoke();
            // Header items that only open a submenu have no Execute, so the null-conditional chain
            // above does nothing for them.
            e.Handled = true;
        }

        private void LoadDummyItemsInDesinerMode()
        {
            MenuItems = new ObservableCollection<MenuItemViewModel>() {
                    new MenuItemViewModel{Header="Option", MenuItems=
                                new ObservableCollection<MenuItemViewModel>{
                                    new MenuItemViewModel{Header="Option1",Execute=()=>{}},
                                    new MenuItemViewModel{Header="Option2",Execute=()=>{}}
                    }
                   }

            };

            PoolConnectivityTestMenu.ItemsSource = MenuItems;
        }
    }
}
