using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Tells of an item of a control, such as the one just selected.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
