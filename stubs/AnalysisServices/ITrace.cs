// Stand-in for AMO's ITrace: a trace, as a TraceStoppedEventHandler receives it.
namespace Microsoft.AnalysisServices
{
    public interface ITrace
    {
    }
}
