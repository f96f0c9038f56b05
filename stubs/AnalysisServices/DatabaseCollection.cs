// Stand-in for AMO's DatabaseCollection: the sample databases of the stand-in OLAP server.
using System;
using System.Linq;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// GetByName builds a fresh Database per call; AMO returns its stored one.
    /// </summary>
    public sealed class DatabaseCollection
    {
        private readonly Server _server;

        internal DatabaseCollection(Server server)
        {
            _server = server;
        }

        public Database GetByName(string name)
        {
            var found = SampleCatalog.DatabaseNames.FirstOrDefault(d => string.Equals(d, name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                throw new ArgumentException(string.Format("The server has no database '{0}'.", name), "name");
            return new Database(_server, found);
        }
    }
}
