// Stand-in for ADOMD.NET's AdomdConnectionException: a server that cannot be reached (any Data Source but localhost).
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdConnectionException : AdomdException
    {
        internal AdomdConnectionException(string message)
            : base(message)
        {
        }
    }
}
