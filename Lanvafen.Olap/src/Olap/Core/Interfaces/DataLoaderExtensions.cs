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
            return CreateTask(dataLoader, args, CellSetData.Deserialize);
        }

        /// <summary>
        /// Sends a query through the loader; the task ends with convert's value of the cell set it
        /// answers, or with the error.
        /// </summary>
        public static Task<T> CreateLoadTask<T>(this IDataLoader dataLoader, MdxQueryArgs args, Func<CellSetData, T> convert)
        {
            return CreateTask(dataLoader, args, content => convert(CellSetData.Deserialize(content)));
        }

        /// <summary>
        /// Sends a request through the loader; the task ends with the content it answers, or with
        /// the error.
        /// </summary>
        public static Task<string> CreateLoadTask(this IDataLoader dataLoader, OlapActionBase args)
        {
            return CreateTask(dataLoader, args, content => content);
        }

        /// <summary>
        /// The answer is told from the loader's other answers by a state of its own; an error answer,
        /// or one that convert cannot read, faults the task.
        /// </summary>
        private static Task<T> CreateTask<T>(IDataLoader dataLoader, OlapActionBase args, Func<string, T> convert)
        {
            var completion = new TaskCompletionSource<T>();
            var state = new object();
            EventHandler<DataLoaderEventArgs> onLoaded = null;
            onLoaded = (sender, e) =>
            {
                if (e.UserState != state)
                    return;
                dataLoader.DataLoaded -= onLoaded;
                try
                {
                    if (e.Error != null)
                        completion.SetException(e.Error);
                    else if (e.Result != null && e.Result.ContentType == InvokeContentType.Error)
                        completion.SetException(new InvalidOperationException(e.Result.Content));
                    else
                        completion.SetResult(convert(e.Result != null ? e.Result.Content : null));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            };
            dataLoader.DataLoaded += onLoaded;
            dataLoader.LoadData(null, args, state);
            return completion.Task;
        }
    }
}
