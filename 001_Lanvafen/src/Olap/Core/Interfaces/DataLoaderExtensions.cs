using System;
using System.Threading.Tasks;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Interfaces
{
    public static class DataLoaderExtensions
    {
        /// <summary>
        /// Sends a query through the loader; the task ends with the cell set it answers, or with the
        /// error.
        /// </summary>
        public static Task<CellSetData> CreateLoadCellSetTask(this IDataLoader dataLoader, MdxQueryArgs args)
        {
            var completion = new TaskCompletionSource<CellSetData>();
            var state = new object();
            EventHandler<DataLoaderEventArgs> onLoaded = null;
            onLoaded = (sender, e) =>
            {
                if (e.UserState != state)
                    return;
                dataLoader.DataLoaded -= onLoaded;
                if (e.Error != null)
                    completion.SetException(e.Error);
                else if (e.Result.ContentType == InvokeContentType.Error)
                    completion.SetException(new InvalidOperationException(e.Result.Content));
                else
                    completion.SetResult(CellSetData.Deserialize(e.Result.Content));
            };
            dataLoader.DataLoaded += onLoaded;
            dataLoader.LoadData(null, args, state);
            return completion.Task;
        }
    }
}
