/*
 * Carries the tab that a tab event concerns, fixed when the arguments are created.
 */
using System;

namespace garsaNex.UI.Controls.TabControl
{
    public class TabItemEventArgs : EventArgs
    {
        public TabItemEventArgs(TabItem tabItem)
        {
            TabItem = tabItem;
        }

        public TabItem TabItem { get; private set; }
    }
}
