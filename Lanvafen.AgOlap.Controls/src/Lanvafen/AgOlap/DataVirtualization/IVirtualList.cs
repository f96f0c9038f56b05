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

        // Declared again so that calls through this interface are not ambiguous between its two
        // list interfaces.
        new int Count { get; }
        new bool IsReadOnly { get; }
        new VirtualItem<T> this[int index] { get; set; }
        new void Clear();
        new void RemoveAt(int index);
    }
}
