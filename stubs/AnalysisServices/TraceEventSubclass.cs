// Stand-in for AMO's TraceEventSubclass: the stand-in's progress events are all of processing.
namespace Microsoft.AnalysisServices
{
    public enum TraceEventSubclass
    {
        Process = 1
    }
}
