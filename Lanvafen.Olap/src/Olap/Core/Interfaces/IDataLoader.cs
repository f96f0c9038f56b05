using System;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Sends requests to the OLAP service; DataLoaded reports each answer with the state it was
    /// sent with.
    /// </summary>
    public interface IDataLoader
    {
        void LoadData(object sender, OlapActionBase schema, object state);

        event EventHandler<DataLoaderEventArgs> DataLoaded;
    }
}
