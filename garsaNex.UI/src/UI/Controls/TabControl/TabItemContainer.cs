using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace garsaNex.UI.Controls.TabControl
{
    /// <summary>
    /// A TabControl's tab strip for one side: it shows the headers of the tabs in TabItems. The tabs
    /// stay the TabControl's own children, so they come in as ItemsSource.
    /// </summary>
    public class TabItemContainer : ItemsControl
    {
        public TabItemContainer()
        {
            DefaultStyleKey = typeof(TabItemContainer);
            TabItems = new ObservableCollection<TabItem>();
            ItemsSource = TabItems;
        }

        public ObservableCollection<TabItem> TabItems { get; private set; }

        /// <summary>
        /// The TabControl whose template holds this strip.
        /// </summary>
        public TabControl TabControl { get; internal set; }
    }
}
