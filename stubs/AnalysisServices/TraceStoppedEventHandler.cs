// Stand-in for AMO's TraceStoppedEventHandler.
namespace Microsoft.AnalysisServices
{
    public delegate void TraceStoppedEventHandler(ITrace sender, TraceStoppedEventArgs e);
}
