using System.Collections.Generic;

namespace Lanvafen.AgOlap.DataVirtualization
{
    /// <summary>
    /// An unbounded list held in pages of pageSize slots: a page is allocated on the first write to
    /// one of its slots, and a slot never written reads as default(T). Safe for concurrent use.
    /// </summary>
    public class SparseList<T>
    {
        private readonly int pageSize;
        private readonly Dictionary<int, T[]> pages = new Dictionary<int, T[]>();

        public SparseList(int pageSize)
        {
            this.pageSize = pageSize;
        }

        public T this[int index]
        {
            get
            {
                lock (this.pages)
                {
                    T[] page;
                    return this.pages.TryGetValue(index / this.pageSize, out page) ? page[index % this.pageSize] : default(T);
                }
            }
            set
            {
                lock (this.pages)
                {
                    T[] page;
                    if (!this.pages.TryGetValue(index / this.pageSize, out page))
                    {
                        page = new T[this.pageSize];
                        this.pages.Add(index / this.pageSize, page);
                    }
                    page[index % this.pageSize] = value;
                }
            }
        }
    }
}
