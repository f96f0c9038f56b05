using System;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Service
{
    /// <summary>
    /// Sends the storage controls' requests to the service as its StorageAction. The service client
    /// reports each answer on the synchronization context of the call, and InvokeCompleted goes to
    /// the sender's own handlers (to all of them when there is no sender), as OlapDataLoader does.
    /// </summary>
    public class StorageManager : IStorageManager
    {
        private readonly IOlapDataLoaderServiceClient _client = new OlapDataServiceClientProvider().GetLoaderService();

        public StorageManager()
        {
            _client.PerformOlapServiceActionCompleted += OnPerformOlapServiceActionCompleted;
        }

        public event EventHandler<DataLoaderEventArgs> InvokeCompleted;

        public void Invoke(object sender, string schema, object state)
        {
            _client.PerformOlapServiceActionAsync(OlapActionTypes.StorageAction.ToString(), schema, new CustomWrapper<object, object>(sender, state));
        }

        void OnPerformOlapServiceActionCompleted(object sender, PerformOlapServiceActionCompletedEventArgs e)
        {
            var customWrapper = (CustomWrapper<object, object>)e.UserState;
            var args = new DataLoaderEventArgs(e.Error == null ? InvokeResultDescriptor.Deserialize(e.Result) : null, e.Error, customWrapper.Object2);
            var h = InvokeCompleted;
            if (h != null)
            {
                foreach (var d in h.GetInvocationList())
                {
                    if (customWrapper.Object1 == null || d.Target == customWrapper.Object1)
                    {
                        ((EventHandler<DataLoaderEventArgs>)d)(this, args);
                    }
                }
            }
        }
    }
}
