/*
 * Wraps an IVirtualList<T> as a collection view that list controls can bind to. Every list and
 * collection member forwards to the wrapped list, and the view adds only a current-item cursor.
 * The constructor subscribes to the list's CountChanged and CollectionChanged events. Count
 * changes pull the cursor back into range and raise PropertyChanged for Count, while collection
 * changes are re-raised with this view as sender. Each cursor move raises a cancellable
 * CurrentChanging and then CurrentChanged. Filtering, sorting and grouping are reported as
 * unsupported, and Refresh throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using garsaNex.Core;


namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// Представление для <see cref="IVirtualList{T}"/>. Данное представление не поддерживает Filtering, Grouping и SortDescriptions.
    /// </summary>
    public class VirtualListView<T> : IList,
      ICollection,
      IList<VirtualItem<T>>,
      ICollection<VirtualItem<T>>,
      IEnumerable<VirtualItem<T>>,
      ICollectionView,
      IEnumerable,
      INotifyCollectionChanged,
      INotifyPropertyChanged
        where T : class
    {
        /// <summary>
        /// The backing list; all item storage, indexing and change events come from it.
        /// </summary>
        readonly IVirtualList<T> virtualList;

        /// <summary>
        /// Cursor index, 0 by default; moves do not check range, so it can hold -1 or a value at or
        /// past Count.
        /// </summary>
        int currentPosition;

        /// <summary>
        /// Старое значение <see cref="Count"/>. Необходимо для вызова обновления свойства Count.
        /// </summary>
        int oldCount;

        /// <summary>
        /// Keeps the source and subscribes to its events; a null source throws
        /// NullReferenceException on the first subscription.
        /// </summary>
        public VirtualListView(IVirtualList<T> source)
        {
            this.virtualList = source;
            // A count change re-checks the cursor and raises PropertyChanged for Count.
            virtualList.CountChanged += delegate
                                           {
                                               this.UpdateCount();
           
                                           };
            // Collection changes are passed on unchanged, but with this view as sender instead of
            // the source list.
            virtualList.CollectionChanged += delegate(object o, NotifyCollectionChangedEventArgs e)
                                               {
                                                   this.OnCollectionChanged(e);
                                               };
        }

        #region IVirtualize<VirtualItem<T>> Members

        public int IndexOf(VirtualItem<T> item)
        {
            return virtualList.IndexOf(item);
        }

        public void Insert(int index, VirtualItem<T> item)
        {
            virtualList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            virtualList.RemoveAt(index);
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Casts to VirtualItem&lt;T&gt;, so a value of another type throws InvalidCastException.
        /// It then adds the item through the source and looks it up again to return its index, as
        /// IList.Add requires.
        /// </summary>
        int IList.Add(object value)
        {
            var t = (VirtualItem<T>) value;
            Add(t);
            return virtualList.IndexOf(t);
        }

        #endregion

        #region ICollectionView Members

        /// <summary>
        /// Throws NotSupportedException, so code that refreshes views generically has to skip this
        /// one.
        /// </summary>
        public void Refresh()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a disposable whose dispose does nothing: using-blocks around batch updates still
        /// work, but nothing is deferred.
        /// </summary>
        public IDisposable DeferRefresh()
        {
            return new DelegateDisposable(() => { });
        }

        public bool MoveCurrentToFirst()
        {
            return UpdateCurrentPosition(0);
        }

        /// <summary>
        /// On an empty list this targets -1, so the cursor goes before first and the call returns
        /// false.
        /// </summary>
        public bool MoveCurrentToLast()
        {
            return UpdateCurrentPosition(Count - 1);
        }

        /// <summary>
        /// There is no upper clamp: from index 4 in a list of 5, the cursor moves to 5,
        /// IsCurrentAfterLast becomes true and the call returns false.
        /// </summary>
        public bool MoveCurrentToNext()
        {
            return UpdateCurrentPosition(CurrentPosition + 1);
        }

        /// <summary>
        /// Likewise, from 0 the cursor moves to -1 and the call returns false.
        /// </summary>
        public bool MoveCurrentToPrevious()
        {
            return UpdateCurrentPosition(CurrentPosition - 1);
        }

        /// <summary>
        /// Переводит указатель на указанный элемент
        /// </summary>
        /// <param name="item">Элемент, должен содержаться в коллекции, иначе возвращается False</param>
        /// <returns></returns>
        public bool MoveCurrentTo(object item)
        {
            // Goes through IList.IndexOf, so item must be a VirtualItem<T> or null. Whatever index
            // the source reports becomes the position, so -1 leaves the cursor before first and
            // returns false.
            return MoveCurrentToPosition(((IList) this).IndexOf(item));
        }

        /// <summary>
        /// Переводит указатель на указанную позицию
        /// </summary>
        /// <param name="position">Позиция, которая должнна находиться между [-1,Count], иначе возвращается False</param>
        /// <returns></returns>
        public bool MoveCurrentToPosition(int position)
        {
            return UpdateCurrentPosition(position);
        }

        /// <summary>
        /// Core of every cursor move. It raises CurrentChanging, and only if no handler sets Cancel
        /// does it assign the position, which raises CurrentChanged. The result reflects the
        /// position after the attempt, so a cancelled move returns true if the old position was in
        /// range. UpdateCount passes allowCancel false, so handlers cannot cancel that correction.
        /// </summary>
        bool UpdateCurrentPosition(int newPosition, bool allowCancel = true)
        {
            var eventArgs = new CurrentChangingEventArgs(allowCancel);
            OnCurrentChanging(eventArgs);
            if (!eventArgs.Cancel)
                CurrentPosition = newPosition;
            return ! (IsCurrentBeforeFirst || IsCurrentAfterLast);
        }

        void OnCurrentChanging(CurrentChangingEventArgs changingEventArgs)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            var eventHandler = CurrentChanging;
            if (eventHandler != null)
                eventHandler(this, changingEventArgs);
        }

        public CultureInfo Culture { get; set; }

        public IEnumerable SourceCollection
        {
            get { return this; }
        }

        public Predicate<object> Filter { get; set; }

        public bool CanFilter
        {
            get { return false; }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get { return SortDescriptionCollection.Empty; }
        }

        public bool CanSort
        {
            get { return false; }
        }

        public bool CanGroup
        {
            get { return false; }
        }

        public System.Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return null; }
        }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups
        {
            get { return null; }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Returns null while the cursor is out of range, for example at -1 or at Count, so the
        /// source indexer is only called with 0 to Count-1.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                if (CurrentPosition < 0 || CurrentPosition >= Count)
                    return null;
                return this[CurrentPosition];
            }
        }

        /// <summary>
        /// The setter raises CurrentChanged on every assignment, even when the value is unchanged.
        /// It is private so that every move goes through UpdateCurrentPosition.
        /// </summary>
        public int CurrentPosition
        {
            get { return currentPosition; }
            private set
            {
                currentPosition = value;
                OnCurrentChanged(EventArgs.Empty);
            }
        }

        void OnCurrentChanged(EventArgs eventArgs)
        {
            var eventHandler = CurrentChanged;
            if (eventHandler != null)
                eventHandler(this, eventArgs);
        }

        /// <summary>
        /// Also true for an empty list with the cursor at its starting position 0, because 0 &gt;=
        /// 0.
        /// </summary>
        public bool IsCurrentAfterLast
        {
            get { return CurrentPosition >= Count; }
        }

        public bool IsCurrentBeforeFirst
        {
            get { return CurrentPosition < 0; }
        }

        public event CurrentChangingEventHandler CurrentChanging;
        public event EventHandler CurrentChanged;

        #endregion

        #region ICollection<VirtualItem<T>> Members

        public void Add(VirtualItem<T> item)
        {
            virtualList.Add(item);
        }

        public void Clear()
        {
            virtualList.Clear();
        }

        public bool Contains(VirtualItem<T> item)
        {
            return virtualList.Contains(item);
        }

        public void CopyTo(VirtualItem<T>[] array, int arrayIndex)
        {
            virtualList.CopyTo(array, arrayIndex);
        }

        public bool Remove(VirtualItem<T> item)
        {
            return virtualList.Remove(item);
        }

        /// <summary>
        /// Read live from the source on every access; oldCount keeps the previous value for
        /// UpdateCount.
        /// </summary>
        public int Count
        {
            get { return virtualList.Count; }
        }

        #endregion

        #region Properties Changed

        /// <summary>
        /// Аналог <see cref="INotifyPropertyChanged.PropertyChanged"/> для свойства Count.
        /// </summary>
        void UpdateCount()
        {
            // Pulls the cursor back only when it was valid under the old count and is past the end
            // of the new one. Example: oldCount 10, cursor 7, new Count 5 gives 7<10 and 7>=5, so
            // the cursor moves to 4. If the new Count is 0, it moves to -1.
            if (currentPosition < oldCount && currentPosition >= Count)
            {
                UpdateCurrentPosition(Count - 1, false);
            }
            // Count is raised after any cursor correction, so listeners see the corrected
            // position; oldCount is saved last for the next comparison.
            OnPropertyChanged("Count");
            oldCount = Count;
        }

        #endregion

        #region CollectionChanged events

        void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
            if (eventHandler != null)
                eventHandler(this, e);
        }

        #endregion

        #region IList Members

        void IList.Clear()
        {
            Clear();
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((VirtualItem<T>) value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (VirtualItem<T>) value);
        }

        void IList.Remove(object value)
        {
            Remove((VirtualItem<T>) value);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// The setter casts to VirtualItem&lt;T&gt;, so assigning another type throws
        /// InvalidCastException.
        /// </summary>
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (VirtualItem<T>) value; }
        }

        #endregion

        #region IList<VirtualItem<T>> Members

        public bool IsReadOnly
        {
            get { return virtualList.IsReadOnly; }
        }

        bool IList.IsFixedSize
        {
            get { return virtualList.IsFixedSize; }
        }

        /// <summary>
        /// Reads and writes go straight to the source with no range check here, and a write does
        /// not move the cursor.
        /// </summary>
        public VirtualItem<T> this[int index]
        {
            get { return virtualList[index]; }
            set { virtualList[index] = value; }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            virtualList.CopyTo(array, index);
        }

        /// <summary>
        /// Casts the source to ICollection, which throws InvalidCastException if the source does
        /// not implement it; IsSynchronized does the same.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection) virtualList).SyncRoot; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection) virtualList).IsSynchronized; }
        }

        #endregion

        #region IEnumerable<VirtualItem<T>> Members

        /// <summary>
        /// Uses the source's own enumerator; enumeration neither reads nor moves the cursor.
        /// </summary>
        public IEnumerator<VirtualItem<T>> GetEnumerator()
        {
            return virtualList.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Casts before delegating, so an argument of another type throws instead of returning
        /// false.
        /// </summary>
        public bool Contains(object item)
        {
            return Contains((VirtualItem<T>)item);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Within this class only Count is reported through it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
