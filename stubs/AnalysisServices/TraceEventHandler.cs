// Stand-in for AMO's TraceEventHandler.
namespace Microsoft.AnalysisServices
{
    public delegate void TraceEventHandler(object sender, TraceEventArgs e);
}
