using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// Runs MDX on an open connection. The methods that take a session id give back the id of the
    /// connection's session, in which writeback and transactions live.
    /// </summary>
    public class DefaultQueryExecuter
    {
        /// <summary>
        /// MDACTION_COORDINATE_CELL: the actions of a cell.
        /// </summary>
        private const int CellCoordinate = 6;

        private readonly ConnectionInfo _connectionInfo;
        private readonly AdomdConnection _connection;

        public DefaultQueryExecuter(ConnectionInfo connectionInfo, AdomdConnection connection)
        {
            _connectionInfo = connectionInfo;
            _connection = connection;
        }

        public CellSetDataProvider GetCellSetDescriptionProvider(string query, DataReorganizationTypes dataReorganizationType, List<string> measureItemsOrder = null)
        {
            return new CellSetDataProvider(ExecuteCellSet(query), dataReorganizationType, measureItemsOrder);
        }

        /// <summary>
        /// The result of a SELECT, serialised as CellSetData.
        /// </summary>
        public string GetCellSetDescription(string query, ref string sessionId)
        {
            var cellSet = ExecuteCellSet(query);
            sessionId = _connection.SessionID;
            return cellSet.Serialize();
        }

        /// <summary>
        /// The rows of a DRILLTHROUGH.
        /// </summary>
        public DataTable ExecuteReader(string query)
        {
            var table = new DataTable();
            using (var reader = new AdomdCommand(query, _connection).ExecuteReader())
                table.Load(reader);
            return table;
        }

        public DataTable ExecuteReader(string query, ref string sessionId)
        {
            var table = ExecuteReader(query);
            sessionId = _connection.SessionID;
            return table;
        }

        /// <summary>
        /// UPDATE CUBE and the transaction statements.
        /// </summary>
        public void ExecuteNonQuery(string query, ref string sessionId)
        {
            new AdomdCommand(query, _connection).ExecuteNonQuery();
            sessionId = _connection.SessionID;
        }

        /// <summary>
        /// The cube's actions on the cell of the tuple.
        /// </summary>
        public List<ActionObj> GetAction(string tuple, string cubeName)
        {
            var restrictions = new object[] { null, null, cubeName, null, null, tuple, CellCoordinate };
            return _connection.GetSchemaDataSet(AdomdSchemaGuid.Actions, restrictions).Tables[0].Rows.Cast<DataRow>()
                .Select(row => new ActionObj
                {
                    Name = row["ACTION_NAME"] as string,
                    Caption = row["ACTION_CAPTION"] as string,
                    ActionType = Convert.ToInt32(row["ACTION_TYPE"]),
                    Content = row["CONTENT"] as string
                })
                .ToList();
        }

        private CellSetData ExecuteCellSet(string query)
        {
            var cellSet = new CellSetData(new AdomdCommand(query, _connection).ExecuteCellSet());
            cellSet.Connection = _connectionInfo;
            return cellSet;
        }
    }
}
