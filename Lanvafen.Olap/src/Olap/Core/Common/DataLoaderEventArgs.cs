using System;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The answer of the OLAP service to one request, or the error that prevented it.
    /// </summary>
    public class DataLoaderEventArgs : EventArgs
    {
        public DataLoaderEventArgs(InvokeResultDescriptor result, Exception error, object userState)
        {
            Result = result;
            Error = error;
            UserState = userState;
        }

        public InvokeResultDescriptor Result { get; private set; }

        public Exception Error { get; private set; }

        public object UserState { get; private set; }
    }
}
