// Stand-in for AMO's CubeCollection: the cubes of a sample database.
using System;
using System.Linq;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// GetByName builds a fresh Cube per call; AMO returns its stored one.
    /// </summary>
    public sealed class CubeCollection
    {
        private readonly Server _server;
        private readonly string _database;

        internal CubeCollection(Server server, string database)
        {
            _server = server;
            _database = database;
        }

        public Cube GetByName(string name)
        {
            var found = SampleCatalog.CubeNames(_database).FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                throw new ArgumentException(string.Format("The database '{0}' has no cube '{1}'.", _database, name), "name");
            return new Cube(_server, _database, found);
        }
    }
}
