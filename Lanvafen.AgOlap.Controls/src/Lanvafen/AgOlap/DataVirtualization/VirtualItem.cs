using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// One slot of a <see cref="VirtualList{T}"/>: it exists before its page loads and tells by
    /// PropertyChanged when its item arrives. Where the item is itself a list (a row of items), the
    /// slot enumerates that list, so a template can bind it as an ItemsSource directly.
    /// </summary>
    public class VirtualItem<T> : INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable
    {
        internal VirtualItem(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// The slot's position in its list.
        /// </summary>
        internal int Index { get; private set; }

        /// <summary>
        /// default(T) until IsFetched.
        /// </summary>
        public T Item { get; private set; }

        public bool IsFetched { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Both properties are set before either is announced, so a handler of the first
        /// notification already sees IsFetched.
        /// </summary>
        internal void SetItem(T item)
        {
            this.Item = item;
            this.IsFetched = true;
            this.OnPropertyChanged("Item");
            this.OnPropertyChanged("IsFetched");
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return ((this.Item as IEnumerable) ?? Enumerable.Empty<object>()).GetEnumerator();
        }
    }
}
