// Stand-in for AMO's TraceEventArgs: an event of a session trace.
using System;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Only class, subclass and text, unlike AMO's, which also gives times.
    /// </summary>
    public sealed class TraceEventArgs : EventArgs
    {
        internal TraceEventArgs(TraceEventClass eventClass, TraceEventSubclass eventSubclass, string textData)
        {
            EventClass = eventClass;
            EventSubclass = eventSubclass;
            TextData = textData;
        }

        public TraceEventClass EventClass { get; private set; }

        public TraceEventSubclass EventSubclass { get; private set; }

        public string TextData { get; private set; }
    }
}
