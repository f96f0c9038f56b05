using System;
using System.ComponentModel;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// The end of a PerformOlapServiceAction call: the serialised InvokeResultDescriptor, or the
    /// error.
    /// </summary>
    public class PerformOlapServiceActionCompletedEventArgs : AsyncCompletedEventArgs
    {
        public PerformOlapServiceActionCompletedEventArgs(string result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        public string Result { get; private set; }
    }
}
