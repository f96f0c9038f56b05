using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// Items are wrapped in VirtualItem so slots exist before their page loads; both list
    /// interfaces allow data binding.
    /// </summary>
    public interface IVirtualList<T> : IList<VirtualItem<T>>, System.Collections.IList, INotifyCollectionChanged
        where T : class
    {
        /// <summary>
        /// Raised separately because the total count can change.
        /// </summary>
        event EventHandler CountChanged;
    }
}
