using System;

namespace garsaNex.UI.Controls.TabControl
{
    /// <summary>
    /// A handler sets CanCreate to false to forbid a new tab.
    /// </summary>
    public class CanCreateTabItemEventArgs : EventArgs
    {
        public bool CanCreate { get; set; }
    }
}
