/*
 * Fetches items for a virtualized list through MDX queries. Each fetch builds a query string with
 * one of the injected builder delegates and pairs it with the connection through CommandHelper.
 * The result is handed to the data loader as a task. The loader's CellSetData result is turned
 * into a count or an item list by the matching converter, and empty results are handled before the
 * caller's converter runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Common;

using Lanvafen.Olap.Core.Helpers;

namespace Lanvafen.AgOlap.DataVirtualization
{
  public class MdxCollectionFetcher<T>
  {
    private readonly IDataLoader dataLoader;
    private readonly string connection;

    private readonly Func<string> loadCountQueryBuilder;
    private readonly Func<IEnumerable<int>, string> loadItemsQueryBuilder;
    private readonly Func<int, int, string> loadPageQueryBuilder;

    private readonly Func<CellSetData, int> countResultConverter;
    private readonly Func<CellSetData, IList<T>> itemsResultConverter;

    public MdxCollectionFetcher(IDataLoader dataLoader, string connection,
      Func<string> loadCountQueryBuilder,
      Func<IEnumerable<int>, string> loadItemsQueryBuilder,
      Func<int, int, string> loadPageQueryBuilder,
      Func<CellSetData, int> countResultConverter,
      Func<CellSetData, IList<T>> itemsResultConverter)
    {
      this.dataLoader = dataLoader;
      this.connection = connection;

      this.loadCountQueryBuilder = loadCountQueryBuilder;
      this.loadItemsQueryBuilder = loadItemsQueryBuilder;
      this.loadPageQueryBuilder = loadPageQueryBuilder;

      this.countResultConverter = countResultConverter;
      this.itemsResultConverter = itemsResultConverter;
    }

    private int ConvertCountResult(CellSetData csDescr)
    {
     
      // A missing cell set, or one with no cells, yields 0, so countResultConverter only ever sees
      // a set with at least one cell.
      if (csDescr == null || csDescr.Cells == null || csDescr.Cells.Count <= 0)
      {
        return 0;
      }

      return countResultConverter(csDescr);
    }

    private IList<T> ConvertItemsResult(CellSetData csDescr)
    {
      if (csDescr == null || csDescr.Cells == null || csDescr.Cells.Count <= 0)
      {
        // Empty results become a new empty list rather than null, so callers can read Count
        // without a null check.
        return new List<T>();
      }

      return itemsResultConverter(csDescr);
    }

    public Task<int> FetchCountAsync()
    {
      var args = CommandHelper.CreateMdxQueryArgs(connection, loadCountQueryBuilder());
      // ConvertCountResult is passed in, not called here; the loader applies it to the query
      // result.
      Task<int> res = dataLoader.CreateLoadTask<int>(args, ConvertCountResult);
      return res;
    }

    public Task<IList<T>> FetchPageAsync(int start, int count)
    {
      var args = CommandHelper.CreateMdxQueryArgs(connection, loadPageQueryBuilder(start, count));
      return dataLoader.CreateLoadTask<IList<T>>(args, ConvertItemsResult);
    }

    public Task<IList<T>> FetchItems(IEnumerable<int> indices)
    {
      var args = CommandHelper.CreateMdxQueryArgs(connection, loadItemsQueryBuilder(indices));
      return dataLoader.CreateLoadTask<IList<T>>(args, ConvertItemsResult);
    }
  }
}
