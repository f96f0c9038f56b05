using System;

namespace garsaNex.Core.Collections
{
    /// <summary>
    /// A collection that raises an event for each item that joins or leaves it.
    /// </summary>
    public class EventCollection<T> : CollectionBase<T>
    {
        public event Action<T> ItemAdded;
        public event Action<T> ItemRemoved;

        protected override void OnObjectAdded(T value)
        {
            var handler = ItemAdded;
            if (handler != null)
                handler(value);
        }

        protected override void OnObjectRemoved(T value)
        {
            var handler = ItemRemoved;
            if (handler != null)
                handler(value);
        }
    }
}
