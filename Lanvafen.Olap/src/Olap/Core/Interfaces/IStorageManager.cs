using System;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Sends storage requests (a StorageActionArgs as XML) to the OLAP service; InvokeCompleted
    /// reports each answer with the state it was sent with.
    /// </summary>
    public interface IStorageManager
    {
        void Invoke(object sender, string schema, object state);

        event EventHandler<DataLoaderEventArgs> InvokeCompleted;
    }
}
