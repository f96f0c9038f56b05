/*
 * Supplies items asynchronously: a total item count, and pages requested by a start position and
 * item count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanvafen.AgOlap.DataVirtualization
{
    public interface IVirtualSourceCollection<T>
    {
        Task<int> FetchCountAsync();
        Task<IList<T>> FetchPageAsync(int start, int count);
    }
}
