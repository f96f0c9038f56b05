using System;
using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Service
{
    /// <summary>
    /// Sends the storage controls' requests to the service as its StorageAction, through the loader's
    /// own path: each answer comes on the synchronization context of the call, and InvokeCompleted
    /// goes to the sender's own handlers (to all of them when there is no sender).
    /// </summary>
    public class StorageManager : OlapDataLoaderBase, IStorageManager
    {
        public StorageManager()
            : base(new OlapDataServiceClientProvider())
        {
        }

        public event EventHandler<DataLoaderEventArgs> InvokeCompleted
        {
            add { DataLoaded += value; }
            remove { DataLoaded -= value; }
        }

        public void Invoke(object sender, string schema, object state)
        {
            PerformOlapServiceAction(OlapActionTypes.StorageAction.ToString(), schema, new CustomWrapper<object, object>(sender, state));
        }
    }
}
