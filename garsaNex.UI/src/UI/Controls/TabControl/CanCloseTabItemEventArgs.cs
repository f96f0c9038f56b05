namespace garsaNex.UI.Controls.TabControl
{
    /// <summary>
    /// A handler sets CanClose to false to keep the tab open.
    /// </summary>
    public class CanCloseTabItemEventArgs : TabItemEventArgs
    {
        public CanCloseTabItemEventArgs(TabItem tabItem)
            : base(tabItem)
        {
        }

        public bool CanClose { get; set; }
    }
}
