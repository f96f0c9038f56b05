// Stand-in for ADOMD.NET's AdomdException: the base of the errors that the stand-in OLAP server raises.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public abstract class AdomdException : Exception
    {
        internal AdomdException(string message)
            : base(message)
        {
        }
    }
}
