/*
 * Serves a virtually sized list page by page and caches each fetched page, so later requests for
 * the same rows reuse loaded items. A subclass supplies the raw count and page fetches. The item
 * count is requested once through a shared task, and a page request made before the count is known
 * waits for it first. FetchPageAsyncImpl finds the pages covering the requested rows and fetches
 * only those not yet loaded. It stores them under a lock, then copies the rows, clipped to the
 * item count, into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvafen.AgOlap.DataVirtualization
{
    public abstract class CachingSourceCollection<T> : IVirtualSourceCollection<T>
    {
        private int pageSize;
        /// <summary>
        /// Indexes of pages already copied into cachedItems; in the shown code it is read and
        /// written only under syncRoot.
        /// </summary>
        private HashSet<int> fetchedPages = new HashSet<int>();
        private SparseList<T> cachedItems;
        private int? itemsCount = null;
        /// <summary>
        /// Shared count task; once set, later calls reuse it, so the count is fetched only once.
        /// </summary>
        private Task<int> loadingCount = null;
        private readonly object syncRoot = new object();

        protected abstract Task<int> FetchCountAsyncOverride();
        protected abstract Task<IList<T>> FetchPageAsyncOverride(int start, int count);

        protected CachingSourceCollection(int pageSize)
        {
            this.pageSize = pageSize;
            this.cachedItems = new SparseList<T>(pageSize); 
        }

        private void UpdatePage(int pageIndex, IList<T> result)
        {
            // If overlapping requests fetch the same page twice, the first result is kept.
            if (fetchedPages.Contains(pageIndex))
                return;

            int startIndex = pageIndex * this.pageSize;            

            // Copies at most pageSize items, so an oversized result cannot spill into the next
            // page.
            int cnt = Math.Min(result.Count, this.pageSize);
            for (int i = 0; i < cnt; i++)
                this.cachedItems[startIndex + i] = result[i]; 

            fetchedPages.Add(pageIndex);
        }

        public Task<int> FetchCountAsync()
        {
            if (this.loadingCount == null)
            {
                this.loadingCount = this.FetchCountAsyncOverride().ContinueWith(t =>
                {
                    this.itemsCount = t.Result;
                    return t.Result;
                });
            }
            // Each caller gets its own continuation; if the count fetch failed, reading Result
            // rethrows, so the returned task faults too.
            return this.loadingCount.ContinueWith(t => t.Result);
        }

        public Task<IList<T>> FetchPageAsync(int start, int count)
        {
            if (this.itemsCount.HasValue)
            {
                return FetchPageAsyncImpl(start, count);
            }
            else
            {
                var tcs = new TaskCompletionSource<IList<T>>();
                // The continuation runs on the caller's synchronization context, so one must be
                // current here; faults or cancellation of the count or page task are passed on to
                // tcs.
                this.FetchCountAsync().ContinueWith((tc) =>
                {
                    if (tc.IsFaulted) { tcs.SetException(tc.Exception.InnerExceptions); return; }
                    if (tc.IsCanceled) { tcs.SetCanceled(); return; }
                    this.FetchPageAsyncImpl(start, count)
                        .ContinueWith((t) =>
                        {
                            if (t.IsFaulted) tcs.SetException(t.Exception.InnerExceptions);
                            else if (t.IsCanceled) tcs.SetCanceled();
                            else tcs.SetResult(t.Result);
                        });
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                return tcs.Task;
            }
        }

        private Task<IList<T>> FetchPageAsyncImpl(int start, int count)
        {
            // With pageSize 10, start 15 and count 20, the end index 35 gives page 3 with a
            // remainder of 5, so pages 1 to 3 are needed; start 10 and count 10 leave no
            // remainder, giving only page 1.
            var startPageIndex = start / this.pageSize;
            var endPageIndex = (start + count) / this.pageSize;
            var rowsInLastPage = (start + count) % this.pageSize;
            var fetchPagesCount = endPageIndex - startPageIndex + (rowsInLastPage > 0 ? 1 : 0);
            List<int> unloadedPages;
            lock (this.syncRoot)
                unloadedPages = Enumerable.Range(startPageIndex, fetchPagesCount).Except(this.fetchedPages).ToList();
            // Each missing page is requested whole, pageSize rows from its first row, even if only
            // part of it was asked for.
            var tasks = unloadedPages.Select(p => FetchPageAsyncOverride(p * this.pageSize, this.pageSize)).ToArray();
            var itemsCount = this.itemsCount.Value;
            Func<IList<T>> getResult = () => 
                {
                    IList<T> list;
                    lock (this.syncRoot)
                        list = Enumerable.Range(start, (start + count) > itemsCount ? itemsCount - start : count).Select(i => this.cachedItems[i]).ToList();
                    return list;
                };
            if (tasks.Length > 0)
            {
                return Task.Factory.ContinueWhenAll<IList<T>, IList<T>>(
                    tasks,
                    (t) =>
                    {
                        lock (this.syncRoot)
                        {
                            for (int i = 0; i < unloadedPages.Count; i++)
                            {
                                // t[i] matches unloadedPages[i] because tasks was built in that
                                // order; a failed fetch rethrows here and faults the returned
                                // task.
                                UpdatePage(unloadedPages[i], t[i].Result);
                            }
                        }
                        return getResult();
                    });
            }
            else
            {
                return Task.Factory.StartNew<IList<T>>(getResult);
            }
        }
    }
}
