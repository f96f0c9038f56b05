// Stand-in for AMO's TraceStoppedEventArgs: a session trace has stopped.
using System;

namespace Microsoft.AnalysisServices
{
    public sealed class TraceStoppedEventArgs : EventArgs
    {
        internal TraceStoppedEventArgs()
        {
        }
    }
}
