using System.Security.Principal;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A connection to an OLAP server: the id the client knows it by and the connection string it
    /// stands for.
    /// </summary>
    public class ConnectionInfo
    {
        public ConnectionInfo()
        {
        }

        public ConnectionInfo(string connectionId, string connectionString)
        {
            ConnectionID = connectionId;
            ConnectionString = connectionString;
        }

        public string ConnectionID { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>
        /// The Windows identity under which the server is asked, where the connection needs one.
        /// </summary>
        public WindowsIdentity Credentials { get; set; }
    }
}
