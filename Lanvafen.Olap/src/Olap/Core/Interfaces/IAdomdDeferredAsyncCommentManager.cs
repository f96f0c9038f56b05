using System;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// A comment manager that holds its changes until the editor's transaction ends: SubmitChanges
    /// stores them once the data is saved, CancelChanges drops them on a rollback.
    /// </summary>
    public interface IAdomdDeferredAsyncCommentManager : IAdomdAsyncCommentManager
    {
        void SubmitChanges(Action onCompleted, Action<Exception> onError);

        void CancelChanges(Action onCompleted, Action<Exception> onError);
    }
}
