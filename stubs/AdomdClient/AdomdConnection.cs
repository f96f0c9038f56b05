// Stand-in for ADOMD.NET's AdomdConnection: a session on the stand-in OLAP server, which answers at Data Source=localhost
// and opens a database of SampleDatabase.xml by Catalog (see README).
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdConnection : IDisposable
    {
        private SampleSession _session;

        public AdomdConnection(string connectionString)
        {
            ConnectionString = connectionString;
            State = ConnectionState.Closed;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State { get; private set; }

        public string Database
        {
            get { return _session == null ? null : _session.Database.Name; }
        }

        /// <summary>The id of the connection's session on the server; null before the first Open.</summary>
        public string SessionID
        {
            get { return _session == null ? null : _session.Id; }
        }

        public CubeCollection Cubes
        {
            get { return new CubeCollection(OpenSession().Database); }
        }

        /// <summary>
        /// A connection closed with endSession false keeps its session, and so its uncommitted writeback, for the next
        /// Open.
        /// </summary>
        public void Open()
        {
            if (_session == null)
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
                var server = Value(builder, "Data Source");
                // Only the name is checked and no server is contacted, unlike ADOMD.NET, which
                // tries to reach the named server; so a host that a real client could reach still
                // fails here.
                if (!string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase))
                    throw new AdomdConnectionException(string.Format("A connection cannot be made to '{0}': the stand-in OLAP server answers at localhost only.", server));

                var catalog = Value(builder, "Catalog") ?? Value(builder, "Initial Catalog");
                var database = SampleDatabase.Find(catalog);
                if (database == null)
                    throw new AdomdErrorResponseException(string.Format("The database '{0}' does not exist on the server, or the user has no access to it.", catalog));
                _session = new SampleSession(database);
            }
            State = ConnectionState.Open;
        }

        public void Close()
        {
            Close(true);
        }

        public void Close(bool endSession)
        {
            State = ConnectionState.Closed;
            if (endSession)
                _session = null;
        }

        public void Dispose()
        {
            Close();
        }

        public DataSet GetSchemaDataSet(Guid schema, object[] restrictions)
        {
            var table = SampleRowsets.Get(OpenSession(), schema, restrictions);
            if (table == null)
                throw new AdomdErrorResponseException(string.Format("The schema rowset {0} is not known to the stand-in OLAP server.", schema));
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        internal SampleSession OpenSession()
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
            return _session;
        }

        private static string Value(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? value.ToString() : null;
        }
    }
}
