// Stand-in for ADOMD.NET's AdomdCommand: runs an MDX statement on the connection's session of the stand-in OLAP server.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdCommand
    {
        private readonly string _commandText;
        private readonly AdomdConnection _connection;

        public AdomdCommand(string commandText, AdomdConnection connection)
        {
            _commandText = commandText;
            _connection = connection;
        }

        /// <summary>
        /// Gives a CellSet for SELECT, an AdomdDataReader for DRILLTHROUGH and null for the other statements.
        /// </summary>
        public object Execute()
        {
            return _connection.OpenSession().Execute(_commandText);
        }

        public CellSet ExecuteCellSet()
        {
            var cellSet = Execute() as CellSet;
            if (cellSet == null)
                throw new AdomdErrorResponseException("The command does not return a cell set.");
            return cellSet;
        }

        public AdomdDataReader ExecuteReader()
        {
            var reader = Execute() as AdomdDataReader;
            if (reader == null)
                throw new AdomdErrorResponseException("The stand-in OLAP server returns rows for DRILLTHROUGH only.");
            return reader;
        }

        public int ExecuteNonQuery()
        {
            Execute();
            return 1;
        }
    }
}
