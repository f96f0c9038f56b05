/*
 * Plugs an MDX-based fetcher into the page cache: both fetch hooks forward to an
 * MdxCollectionFetcher, either built from the given loader, connection, query builders and result
 * converters or passed in ready-made. The observable subclass counts fetches in flight. It
 * increments the count before each count or page request starts and decrements it when the request
 * ends, raising ActiveTaskCountChanged on every change.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// Коллекция MDX-запроса с поддержкой загрузки данных по частям
    /// </summary>
    public class MdxVirtualSourceCollection<T> : CachingSourceCollection<T>
    {        
        /// <summary>
        /// Makes every remote call for this collection; the base class handles caching and page
        /// arithmetic.
        /// </summary>
        private MdxCollectionFetcher<T> fetcher;

        /// <param name="connection">строка соединения к кубу</param>
        /// <param name="loadCountQueryBuilder">делегат для построения MDX-запроса для получения кол-ва элементов в коллекции</param>
        /// <param name="countResultConverter">делегат для преобразования ответа сервера в число</param>
        /// <param name="loadPageQueryBuilder">делегат для построения MDX-запроса</param>
        /// <param name="itemsResultConverter">делегат для преобразования ответа сервера в массив объектов</param>
        /// <param name="pageSize">размер запрашиваемой порции данных</param>
        public MdxVirtualSourceCollection(IDataLoader dataLoader, string connection, Func<string> loadCountQueryBuilder, Func<int, int, string> loadPageQueryBuilder, Func<CellSetData, int> countResultConverter,
            Func<CellSetData, IList<T>> itemsResultConverter, int pageSize)
            : base(pageSize)
        {
            this.fetcher = new MdxCollectionFetcher<T>(dataLoader, connection, loadCountQueryBuilder, null, loadPageQueryBuilder, countResultConverter, itemsResultConverter);
        }

        /// <param name="pageSize">размер запрашиваемой порции данных</param>
        public MdxVirtualSourceCollection(MdxCollectionFetcher<T> fetcher, int pageSize)
            : base(pageSize)
        {
            this.fetcher = fetcher;
        }

        /// <summary>
        /// Forwards to the fetcher; the base class stores the count this task yields.
        /// </summary>
        protected override Task<int> FetchCountAsyncOverride()
        {
            return fetcher.FetchCountAsync();
        }

        protected override Task<IList<T>> FetchPageAsyncOverride(int start, int count)
        {
            return fetcher.FetchPageAsync(start, count);
        }
    }

    public class ObservableMdxVirtualSourceCollection<T> : MdxVirtualSourceCollection<T>
    {
        /// <summary>
        /// Number of count and page fetches started but not yet finished; the fetch overrides
        /// change it with Interlocked.
        /// </summary>
        private int _activeTaskCount = 0;

        public event EventHandler ActiveTaskCountChanged;

        public ObservableMdxVirtualSourceCollection(IDataLoader dataLoader, string connection, Func<string> loadCountQueryBuilder, Func<int, int, string> loadPageQueryBuilder, Func<CellSetData, int> countResultConverter,
            Func<CellSetData, IList<T>> itemsResultConverter, int pageSize) : base(dataLoader, connection, loadCountQueryBuilder, loadPageQueryBuilder, countResultConverter, itemsResultConverter, pageSize)
        {
        }

        public int ActiveTaskCount
        {
            get
            {
                return this._activeTaskCount;
            }
            // Assigning stores the value directly, without Interlocked, and raises the event even
            // if the value is unchanged.
            set
            {
                this._activeTaskCount = value;
                this.OnActiveTaskCountChanged();
            }
        }

        protected override Task<int> FetchCountAsyncOverride()
        {
            Interlocked.Increment(ref this._activeTaskCount);
            this.OnActiveTaskCountChanged();
            // The decrement runs whether the fetch succeeded or failed; reading t.Result
            // afterwards rethrows a failure, so the returned task still faults. The event is
            // raised on whichever thread runs the continuation.
            return base.FetchCountAsyncOverride().ContinueWith(t=> { Interlocked.Decrement(ref this._activeTaskCount); this.OnActiveTaskCountChanged(); return t.Result; });
        }

        protected override Task<IList<T>> FetchPageAsyncOverride(int start, int count)
        {
            Interlocked.Increment(ref this._activeTaskCount);
            this.OnActiveTaskCountChanged();
           // Same bookkeeping as the count fetch: one increment per page request, undone once it
           // completes.
           return base.FetchPageAsyncOverride(start, count).ContinueWith(t=> { Interlocked.Decrement(ref this._activeTaskCount); this.OnActiveTaskCountChanged(); return t.Result; });
        }

        /// <summary>
        /// Raises the event with empty arguments, so listeners must read ActiveTaskCount for the
        /// new value.
        /// </summary>
        protected virtual void OnActiveTaskCountChanged()
        {
            if (this.ActiveTaskCountChanged != null)
            {
                this.ActiveTaskCountChanged(this, EventArgs.Empty);
            }
        }
    }
}
