using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvafen.AgOlap.DataVirtualization
{
  public interface IVirtualSourceCollection<T>
  {
    /// <summary>
    /// Asynchronously obtains a count of items.
    /// </summary>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the integer count.</returns>
    Task<int> FetchCountAsync();

    /// <summary>
    /// Asynchronously retrieves a page of items.
    /// </summary>
    /// <param name="offset">The starting offset of the page.</param>
    /// <param name="count">The number of items per page.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the page of items.</returns>
    Task<IList<T>> FetchPageAsync(int offset, int count);
  }

  /// <summary>
  /// Public members forward to the protected overrides, so subclasses implement only the two
  /// Override methods.
  /// </summary>
  public abstract class VirtualSourceCollection<T> :  IVirtualSourceCollection<T>
  {
    /// <summary>
    /// Asynchronously obtains a count of items.
    /// </summary>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the integer count.</returns>
    protected abstract Task<int> FetchCountAsyncOverride();

    /// <summary>
    /// Asynchronously retrieves a page of items.
    /// </summary>
    /// <param name="start">The starting offset of the page.</param>
    /// <param name="count">The number of items per page.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the page of items.</returns>
    protected abstract Task<IList<T>> FetchPageAsyncOverride(int start, int count);
 
    // IVirtualSourceCollection members

    /// <summary>
    /// Asynchronously obtains a count of items.
    /// </summary>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the integer count.</returns>
    public Task<int> FetchCountAsync()
    {
      return FetchCountAsyncOverride();
    }

    /// <summary>
    /// Asynchronously retrieves a page of items.
    /// </summary>
    /// <param name="start">The starting offset of the page.</param>
    /// <param name="count">The number of items per page.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> object whose result is the page of items.</returns>
    public Task<IList<T>> FetchPageAsync(int start, int count)
    {
      return FetchPageAsyncOverride(start, count);
    }
  }

  /// <summary>
  /// Groups the items of source into rows of lineSize items. Offsets and counts here are in rows,
  /// not items.
  /// </summary>
  internal class VirtualLineListSource<T> : VirtualSourceCollection<List<T>> 
    where T: class
  {
    private readonly IVirtualSourceCollection<T> source;

    private readonly int lineSize = 0;

    public VirtualLineListSource(IVirtualSourceCollection<T> source, int lineSize)
    {
      this.source = source;
      this.lineSize = lineSize;
    }

    protected override Task<int> FetchCountAsyncOverride()
    {
      var task = source.FetchCountAsync().ContinueWith(t =>
      {
        // Ceiling division: 10 items with lineSize 4 give 2 + 1 = 3 rows.
        int count = t.Result / lineSize + (t.Result % lineSize == 0 ? 0 : 1);
        return count;
      });
      return task;
    }

    protected override Task<IList<List<T>>> FetchPageAsyncOverride(int start, int count)
    {
      // Rows convert to items: start 2 and count 3 with lineSize 4 fetch items 8 to 19.
      int _start = start * lineSize;
      int itemsCount = count * (lineSize);

      var task = source.FetchPageAsync(_start, itemsCount).ContinueWith(
        t =>
        {
          IList<List<T>> list = new List<List<T>>();

          // Always returns count rows. Near the end the last row may be partial and later rows are
          // empty.
          for (int i = 0; i < count; i++)
          {
            var row = new List<T>();
            list.Add(row);

            for (int k = 0; k < lineSize; k++)
            {
              // The index is relative to the fetched page, not to the whole source.
              int index = i * lineSize + k;
              
              if (index >= t.Result.Count)
              {
                break;
             }

              var item = t.Result[index];
              row.Add(item);
            }
          }

          return list;
        }
      );

      return task;
    }
  }

  /// <summary>
  /// Serves an in-memory sequence through the paging interface, with work run on Task.Factory
  /// tasks.
  /// </summary>
  public class EnumerableSourceCollection<T> : IVirtualSourceCollection<T>
  {
    private readonly IEnumerable<T> sourceCollection;
    private int? count;
    public EnumerableSourceCollection(IEnumerable<T> sourceCollection)
    {
      this.sourceCollection = sourceCollection;
    }

    private int Count
    {
      get
      {
        // Counted on first use and then cached, so later growth of the sequence is not seen.
        return count ?? (count = sourceCollection.Count()).Value;   
      }
    }

    public Task<int> FetchCountAsync()
    {
      return Task.Factory.StartNew(() => Count);
    }

    public Task<IList<T>> FetchPageAsync(int start, int itemsCount)
    {
      return Task.Factory.StartNew<IList<T>>(() =>
      {
        // A start at or past the end gives an empty page.
        if (start >= Count)
        {
          return new List<T>();
        }

        // Clamped to the end: with Count 10, start 8 and itemsCount 5, 2 items are taken.
        int end = Math.Min(Count, start + itemsCount);
        return sourceCollection.Skip(start).Take(end - start).ToList();
      });
    }
  }
}
