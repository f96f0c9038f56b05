using System;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Asks the handler for the loader to send requests with; a handler that gives one sets Handled.
    /// </summary>
    public class GetIDataLoaderArgs : EventArgs
    {
        public IDataLoader Loader { get; set; }

        public bool Handled { get; set; }
    }
}
