// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a connection's session on a database. It runs the
// statements and holds the session's writeback: UPDATE CUBE adds a row to a leaf cell that brings it to the new value.
// Transactions nest: BEGIN TRANSACTION opens one (UPDATE CUBE too, when none is open), COMMIT TRANSACTION closes the
// innermost and, closing the outermost, keeps the rows for the rest of the session; ROLLBACK TRANSACTION closes them all
// and drops the rows not committed. COMMIT and ROLLBACK without an open transaction are errors.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleSession
    {
        private readonly List<SampleFact> _committed = new List<SampleFact>();
        private readonly List<SampleFact> _uncommitted = new List<SampleFact>();
        private int _transactions;

        public SampleSession(SampleDatabase database)
        {
            Database = database;
        }

        public SampleDatabase Database { get; private set; }

        public string Id { get; } = Guid.NewGuid().ToString();

        /// <summary>A CellSet for SELECT, an AdomdDataReader for DRILLTHROUGH, null for the others.</summary>
        public object Execute(string text)
        {
            var statement = MdxReader.ReadStatement(text);
            switch (statement.Kind)
            {
                case "SELECT":
                    return new SampleQuery(this, statement.Select).ToCellSet();
                case "DRILLTHROUGH":
                    return new AdomdDataReader(new SampleQuery(this, statement.Select).ToDrillthroughTable(statement.MaxRows));
                case "BEGIN":
                    _transactions++;
                    break;
                case "UPDATE":
                    Update(statement);
                    _transactions = Math.Max(_transactions, 1);
                    break;
                case "COMMIT":
                    EndTransaction(statement.Kind);
                    if (--_transactions == 0)
                    {
                        _committed.AddRange(_uncommitted);
                        _uncommitted.Clear();
                    }
                    break;
                case "ROLLBACK":
                    EndTransaction(statement.Kind);
                    _transactions = 0;
                    _uncommitted.Clear();
                    break;
            }
            return null;
        }

        /// <summary>The cube's rows and the session's writeback rows.</summary>
        public IEnumerable<SampleFact> Facts(SampleCube cube)
        {
            return cube.Facts.Concat(_committed.Concat(_uncommitted).Where(f => f.Cube == cube));
        }

        /// <summary>MDSCHEMA_CUBES, restricted by catalog (0) and cube name (2).</summary>
        public DataTable GetCubesRowset(object[] restrictions)
        {
            var table = new DataTable("MDSCHEMA_CUBES");
            foreach (var column in new[] { "CATALOG_NAME", "SCHEMA_NAME", "CUBE_NAME", "CUBE_TYPE", "CUBE_CAPTION", "BASE_CUBE_NAME" })
                table.Columns.Add(column, typeof(string));

            var catalog = Restriction(restrictions, 0);
            var cubeName = Restriction(restrictions, 2);
            var database = catalog == null ? Database : SampleDatabase.Find(catalog);
            if (database != null)
                foreach (var cube in database.Cubes.Where(c => cubeName == null || string.Equals(c.Name, cubeName, StringComparison.OrdinalIgnoreCase)))
                    table.Rows.Add(database.Name, DBNull.Value, cube.Name, "CUBE", cube.Caption, DBNull.Value);
            return table;
        }

        private void Update(MdxStatement statement)
        {
            var query = new SampleQuery(this, new MdxSelect { CubeName = statement.CubeName, Axes = new List<MdxAxis>() });
            foreach (var assignment in statement.Assignments)
            {
                var set = query.Evaluate(assignment.Key);
                if (set.Tuples.Count != 1)
                    throw MdxReader.Error("UPDATE CUBE expects a tuple.");
                var coordinate = query.Coordinate(set.Tuples[0]);
                var notLeaf = coordinate.FirstOrDefault(m => m.Children.Count > 0);
                if (notLeaf != null)
                    throw MdxReader.Error("The stand-in OLAP server writes back leaf cells only: {0} is not a leaf member.", notLeaf.UniqueName);

                var values = new double?[query.Cube.Measures.Members.Count];
                values[coordinate[0].MeasureIndex] = assignment.Value - Convert.ToDouble(query.Value(coordinate) ?? 0);
                var leaves = (SampleMember[])coordinate.Clone();
                leaves[0] = null;
                _uncommitted.Add(new SampleFact(query.Cube, leaves, values));
            }
        }

        private void EndTransaction(string kind)
        {
            if (_transactions == 0)
                throw MdxReader.Error("The {0} TRANSACTION statement has no open transaction to end.", kind);
        }

        private static string Restriction(object[] restrictions, int index)
        {
            return restrictions != null && restrictions.Length > index && restrictions[index] != null ? restrictions[index].ToString() : null;
        }
    }
}
