using Lanvafen.Olap.Core.Common;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Gives the open connection that a connection id stands for.
    /// </summary>
    public interface IAdomdConnectionPool
    {
        AdomdConnection GetConnection(ConnectionInfo connectionInfo);
    }
}
