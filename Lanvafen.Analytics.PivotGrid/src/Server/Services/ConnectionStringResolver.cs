using System.Configuration;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Analytics.PivotGrid.Server.Services
{
    /// <summary>
    /// Resolves a connection id through the connectionStrings of Web.config (the entry of that
    /// name); an id without an entry is taken as the connection string itself, as the client
    /// controls send it by default.
    /// </summary>
    public class ConnectionStringResolver : IConnectionStringResolver
    {
        public string GetConnectionString(string connectionId)
        {
            var settings = ConfigurationManager.ConnectionStrings[connectionId];
            return settings != null ? settings.ConnectionString : connectionId;
        }

        public ConnectionInfo GetConnectionInfo(string connectionId)
        {
            return new ConnectionInfo(connectionId, GetConnectionString(connectionId));
        }
    }
}
