using System;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// The metadata object (hierarchy, level...) that a choice control has selected.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(InfoBase item)
        {
            Item = item;
        }

        public InfoBase Item { get; private set; }
    }
}
