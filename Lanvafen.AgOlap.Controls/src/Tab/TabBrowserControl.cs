using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using garsaNex.UI.Controls;
using garsaNex.XamlCore.Theming;
using garsaNex.Behaviors.OrderableBehavior;

namespace Lanvafen.AgOlap.Controls.Tab
{
  /// <summary>
  /// Tab control with orderable <see cref="TabBrowserItem"/> items.
  /// </summary>
  public class TabBrowserControl : garsaNex.UI.Controls.TabControl.TabControl
  {
    /// <summary>
    /// TabBrowserItem items.
    /// </summary>
    public List<TabBrowserItem> OrderedItems
    {
        get
        {
            // Only TabBrowserItem entries are kept, sorted by their OrderableBehavior order index.
            // A new list is built on every get, so changes to it do not touch Items.
            var pageList = from page in this.Items.OfType<TabBrowserItem>() orderby OrderableBehavior.GetOrderIndex(page) select page;
            var list = pageList.ToList();
            return list;
        }
    }

    static TabBrowserControl()
	{
      // Runs once per type, before any instance is created.
      ThemeManager.EnableThemeStyle<TabBrowserControl>();
	}

    /// <summary>
    /// Creates new instance of <see cref="TabBrowserControl"/>
    /// </summary>
    public TabBrowserControl()
    {
      DefaultStyleKey = typeof(TabBrowserControl);
    }
	
  }
}
