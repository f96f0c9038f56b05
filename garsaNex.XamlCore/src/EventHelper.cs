using System;
using garsaNex.Core;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Turns an event subscription into a handle.
    /// </summary>
    public static class EventHelper
    {
        /// <summary>
        /// Adds the handler at once; the first Dispose of the result removes it again.
        /// </summary>
        public static IDisposable FromEvent<TSource, THandler>(TSource source, Action<TSource, THandler> addHandler, Action<TSource, THandler> removeHandler, THandler handler)
        {
            return new DelegateDisposable(() => addHandler(source, handler), () => removeHandler(source, handler));
        }
    }
}
