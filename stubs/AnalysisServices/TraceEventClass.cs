// Stand-in for AMO's TraceEventClass: the kinds of event that the stand-in raises while it processes.
namespace Microsoft.AnalysisServices
{
    public enum TraceEventClass
    {
        ProgressReportBegin,
        ProgressReportEnd,
        ProgressReportError
    }
}
