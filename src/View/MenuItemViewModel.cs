using System;
using System.Collections.ObjectModel;

namespace BriteNo.View
{
    /// <summary>
    /// One menu entry: a leaf runs Execute when clicked, a parent opens MenuItems.
    /// </summary>
    public class MenuItemViewModel
    {
        public string Header { get; set; }
        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }
        public Action Execute { get; set; }
    }
}
