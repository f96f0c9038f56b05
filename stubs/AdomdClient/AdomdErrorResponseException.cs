// Stand-in for ADOMD.NET's AdomdErrorResponseException: an error that the stand-in OLAP server answers a command or a
// connection with (an MDX function or statement it does not know, a name not in the cube, a database it lacks).
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdErrorResponseException : AdomdException
    {
        /// <summary>The stand-in answers every error with this code.</summary>
        internal const int StandInErrorCode = -1;

        internal AdomdErrorResponseException(string message)
            : base(message)
        {
            ErrorCode = StandInErrorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
