// Stand-in for AMO's SessionTrace: the events of a server's session, raised to OnEvent between Start and Stop.
namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Start here only sets a flag; AMO's SessionTrace.Start begins listening to the server's
    /// session events.
    /// </summary>
    public sealed class SessionTrace : ITrace
    {
        private bool _started;

        public event TraceEventHandler OnEvent;

        public event TraceStoppedEventHandler Stopped;

        public void Start()
        {
            _started = true;
        }

        public void Stop()
        {
            if (!_started)
                return;
            _started = false;
            var stopped = Stopped;
            if (stopped != null)
                stopped(this, new TraceStoppedEventArgs());
        }

        internal void Raise(TraceEventClass eventClass, string textData)
        {
            var onEvent = OnEvent;
            if (_started && onEvent != null)
                onEvent(this, new TraceEventArgs(eventClass, TraceEventSubclass.Process, textData));
        }
    }
}
