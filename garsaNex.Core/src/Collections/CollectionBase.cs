using System.Collections.ObjectModel;

namespace garsaNex.Core.Collections
{
    /// <summary>
    /// A collection that routes every change (add, insert, replace, remove, clear) through two hooks.
    /// </summary>
    public class CollectionBase<T> : Collection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnObjectAdded(item);
        }

        protected override void SetItem(int index, T item)
        {
            var oldItem = this[index];
            base.SetItem(index, item);
            OnObjectRemoved(oldItem);
            OnObjectAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            OnObjectRemoved(item);
        }

        protected override void ClearItems()
        {
            var items = new T[Count];
            CopyTo(items, 0);
            base.ClearItems();
            foreach (var item in items)
                OnObjectRemoved(item);
        }

        /// <summary>
        /// Called after value has joined the collection.
        /// </summary>
        protected virtual void OnObjectAdded(T value) { }

        /// <summary>
        /// Called after value has left the collection.
        /// </summary>
        protected virtual void OnObjectRemoved(T value) { }
    }
}
