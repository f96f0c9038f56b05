using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Takes a connection id as the connection string itself: the client's resolver until the host
    /// assigns another.
    /// </summary>
    public class DummyConnectionStringResolver : IConnectionStringResolver
    {
        public static readonly DummyConnectionStringResolver Instance = new DummyConnectionStringResolver();

        public string GetConnectionString(string connectionId)
        {
            return connectionId;
        }

        public ConnectionInfo GetConnectionInfo(string connectionId)
        {
            return new ConnectionInfo(connectionId, connectionId);
        }
    }
}
