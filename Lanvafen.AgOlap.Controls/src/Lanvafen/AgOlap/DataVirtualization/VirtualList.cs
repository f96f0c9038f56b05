/*
 * Presents a paged source as a fixed-size, read-only list of VirtualItem slots for binding.
 * Reading Count starts the count fetch. Reading a slot through the indexer makes the slot at once
 * and starts the fetch of its page, unless that page has already been asked for. Each answer runs
 * as a continuation on the captured scheduler: the count answer sets count and raises CountChanged
 * and then a Reset, and a page answer fills that page's slots. Enumerating or copying reads every
 * slot, so it asks for every page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// A read-only list over a source fetched by pages. The count is fetched on the first read of
    /// Count (0 until it arrives, then CountChanged); a page is fetched once, on the first read of
    /// one of its slots, and its slots are filled when it arrives. Answers are applied on the
    /// synchronization context the list was made on.
    /// </summary>
    public class VirtualList<T> : IVirtualList<T>
        where T : class
    {
        private readonly IVirtualSourceCollection<T> source;
        private readonly int pageSize;
        private readonly TaskScheduler scheduler;
        /// <summary>
        /// Holds the slots made so far, by index; GetItem treats a null entry as a slot not made
        /// yet.
        /// </summary>
        private readonly SparseList<VirtualItem<T>> items;
        /// <summary>
        /// Page numbers that have been asked for and have not failed; a page leaves the set when
        /// its fetch faults, so the next read of one of its slots asks again.
        /// </summary>
        private readonly HashSet<int> requestedPages = new HashSet<int>();
        /// <summary>
        /// Keeps the count fetch to one, even when that fetch fails; count stays 0 until the answer
        /// is applied.
        /// </summary>
        private bool countRequested;
        private int count;

        public VirtualList(IVirtualSourceCollection<T> source, int pageSize)
        {
            this.source = source;
            this.pageSize = pageSize;
            this.items = new SparseList<VirtualItem<T>>(pageSize);
            // Captured at construction, so the continuations that change count, the slots and
            // requestedPages run on the context the list was made on, such as the UI thread;
            // without a context they run on the thread pool.
            this.scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
        }

        public event EventHandler CountChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                if (!this.countRequested)
                {
                    this.countRequested = true;
                    this.source.FetchCountAsync().ContinueWith(t => this.OnCountFetched(t), CancellationToken.None, TaskContinuationOptions.None, this.scheduler);
                }
                // The first read returns 0, since OnCountFetched applies the answer later.
                return this.count;
            }
        }

        public VirtualItem<T> this[int index]
        {
            get
            {
                // Until the count arrives Count is 0, so every index throws here.
                if (index < 0 || index >= this.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                // The slot is made before its page is fetched, so the fill later finds and updates
                // this same instance through GetItem.
                var item = this.GetItem(index);
                // With pageSize 50, index 120 is page 2; HashSet.Add returns false for a page
                // already asked for, so the page is not fetched twice.
                if (this.requestedPages.Add(index / this.pageSize))
                {
                    this.FetchPage(index / this.pageSize);
                }
                return item;
            }
            set { throw new NotSupportedException(); }
        }

        private VirtualItem<T> GetItem(int index)
        {
            var item = this.items[index];
            if (item == null)
            {
                item = new VirtualItem<T>(index);
                this.items[index] = item;
            }
            return item;
        }

        /// <summary>
        /// A failed count leaves the list empty.
        /// </summary>
        private void OnCountFetched(Task<int> task)
        {
            if (task.IsFaulted)
            {
                // The predicate returns true for every inner exception, so all count as handled
                // and nothing is rethrown; countRequested stays true, so the count is never asked
                // for again.
                task.Exception.Handle(e => true);
                return;
            }
            // count is set before the events, so their handlers already read the new value.
            this.count = task.Result;
            var countChanged = this.CountChanged;
            if (countChanged != null)
            {
                countChanged(this, EventArgs.Empty);
            }
            var collectionChanged = this.CollectionChanged;
            if (collectionChanged != null)
            {
                collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// A failed page is asked for again on the next read of one of its slots.
        /// </summary>
        private void FetchPage(int page)
        {
            int start = page * this.pageSize;
            // The last page asks only for the rows that are left: with count 120 and pageSize 50,
            // page 2 gives start 100 and 20 rows.
            this.source.FetchPageAsync(start, Math.Min(this.pageSize, this.count - start)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    t.Exception.Handle(e => true);
                    this.requestedPages.Remove(page);
                    return;
                }
                // Rows past count are ignored, and a short answer leaves the rest of the page
                // unfilled; slots that were never read are made here.
                for (int i = 0; i < t.Result.Count && start + i < this.count; i++)
                {
                    this.GetItem(start + i).SetItem(t.Result[i]);
                }
            }, CancellationToken.None, TaskContinuationOptions.None, this.scheduler);
        }

        public int IndexOf(VirtualItem<T> item)
        {
            // Reads the count field rather than Count, so it never starts a fetch; the reference
            // check rejects a slot from another list that has the same index.
            return item != null && item.Index < this.count && this.items[item.Index] == item ? item.Index : -1;
        }

        public bool Contains(VirtualItem<T> item)
        {
            return this.IndexOf(item) >= 0;
        }

        /// <summary>
        /// Reads every slot, so every page not yet asked for is fetched.
        /// </summary>
        public IEnumerator<VirtualItem<T>> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        public void CopyTo(VirtualItem<T>[] array, int arrayIndex)
        {
            this.CopyTo((Array)array, arrayIndex);
        }

        public void CopyTo(Array array, int index)
        {
            // Like enumeration, copying reads through the indexer, so it asks for every page;
            // before the count arrives it copies nothing.
            for (int i = 0; i < this.Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf(value as VirtualItem<T>);
        }

        bool IList.Contains(object value)
        {
            return this.Contains(value as VirtualItem<T>);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// The contents come only from the source, so every add, insert, remove and clear, typed or
        /// through IList, throws.
        /// </summary>
        public void Add(VirtualItem<T> item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, VirtualItem<T> item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(VirtualItem<T> item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }
    }
}
