using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Turns the connection id that a client sends into the connection it stands for.
    /// </summary>
    public interface IConnectionStringResolver
    {
        string GetConnectionString(string connectionId);

        ConnectionInfo GetConnectionInfo(string connectionId);
    }
}
