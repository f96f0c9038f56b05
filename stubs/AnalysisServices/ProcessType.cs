// Stand-in for AMO's ProcessType: how an object is processed.
namespace Microsoft.AnalysisServices
{
    public enum ProcessType
    {
        ProcessFull
    }
}
