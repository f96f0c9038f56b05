using System;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Keeps the comments of cells, each found by its cell's tuple (CellData.GetTupleString). Every call
    /// answers asynchronously through its success or error callback.
    /// </summary>
    public interface IAdomdAsyncCommentManager
    {
        void CreateComment(string tuple, Action<CellDataComment> onCompleted, Action<Exception> onError);

        void GetComment(string tuple, Action<CellDataComment> onCompleted, Action<Exception> onError);

        void UpdateComment(CellDataComment comment, Action onCompleted, Action<Exception> onError);

        void DeleteComment(string tuple, Action onCompleted, Action<Exception> onError);
    }
}
