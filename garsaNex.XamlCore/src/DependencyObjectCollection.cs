/*
 * Keeps items in a private list and makes each change through Insert, RemoveAt, Clear or the
 * indexer, which alter the list and then raise one CollectionChanged event, so a handler sees the
 * new state. Add goes through Insert and Remove through RemoveAt. The non-generic IList members
 * type-test or cast their argument and forward to the typed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Silverlight's DependencyObjectCollection&lt;T&gt;, which WPF lacks: an ordered list of
    /// DependencyObjects that is itself a DependencyObject and reports each change through
    /// CollectionChanged (Clear as a Reset).
    /// </summary>
    public class DependencyObjectCollection<T> : DependencyObject, IList<T>, IList, INotifyCollectionChanged where T : DependencyObject
    {
        /// <summary>
        /// Every read and change goes to this list; changing it other than through the members
        /// below would leave CollectionChanged listeners out of step.
        /// </summary>
        private readonly List<T> items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set
            {
                // The old item is read first so the Replace event can carry both; an out-of-range
                // index throws here, before any change or event.
                var old = items[index];
                items[index] = value;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item)
        {
            // Inserting at Count appends, e.g. with 3 items the event reports an Add at index 3.
            Insert(items.Count, item);
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed; later duplicates stay.
            var index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = items[index];
            items.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            items.Clear();
            // Reset carries no items, so a listener has to read the whole collection again.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copied to a local so a handler removed between the check and the call leaves no null
            // to invoke.
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IList

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // A value that is not a T throws InvalidCastException here before the list changes.
            set { this[index] = (T)value; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        int IList.Add(object value)
        {
            Add((T)value);
            return items.Count - 1;
        }

        bool IList.Contains(object value)
        {
            // A value that is not a T is reported as absent rather than cast.
            return value is T && Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return value is T ? IndexOf((T)value) : -1;
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            if (value is T)
            {
                Remove((T)value);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        #endregion
    }
}
