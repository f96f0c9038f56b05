using System;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// The client of the OLAP service's PerformOlapServiceAction call.
    /// </summary>
    public interface IOlapDataLoaderServiceClient
    {
        event EventHandler<PerformOlapServiceActionCompletedEventArgs> PerformOlapServiceActionCompleted;

        void PerformOlapServiceActionAsync(string schemaType, string schema, object userState);
    }
}
