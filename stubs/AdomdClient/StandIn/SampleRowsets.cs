// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: the schema rowsets of the session's database, with the
// columns that the code reads. A restriction is taken by its place, as the rowset's restriction columns come (catalog,
// schema, cube, then the rowset's own); null leaves a column unrestricted.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal static class SampleRowsets
    {
        /// <summary>The rowset, or null for a schema that the stand-in server does not know.</summary>
        public static DataTable Get(SampleSession session, Guid schema, object[] restrictions)
        {
            if (schema == AdomdSchemaGuid.Cubes)
                return session.GetCubesRowset(restrictions);

            var database = session.Database;
            Func<SampleCube, object[], object[]> row = (cube, values) => new object[] { database.Name, null, cube.Name }.Concat(values).ToArray();
            var cubes = database.Cubes;
            var dimensions = cubes.SelectMany(c => c.Hierarchies.Select(h => new { Cube = c, Hierarchy = h, Dimension = SampleHierarchy.Bracket(h.DimensionName) })).ToList();
            var levels = dimensions.SelectMany(d => d.Hierarchy.Levels.Select(l => new { d.Cube, d.Dimension, Level = l })).ToList();

            if (schema == AdomdSchemaGuid.Dimensions)
                // DIMENSION_TYPE: 2 for the measures, 3 (other) for the rest.
                return Rowset("MDSCHEMA_DIMENSIONS", 5, restrictions,
                    new[] { "DIMENSION_NAME", "DIMENSION_UNIQUE_NAME", "DIMENSION_CAPTION", "DIMENSION_TYPE" },
                    dimensions.Select(d => row(d.Cube, new object[] { d.Hierarchy.DimensionName, d.Dimension, d.Hierarchy.DimensionName, (short)(d.Hierarchy.IsMeasures ? 2 : 3) })));
            if (schema == AdomdSchemaGuid.Hierarchies)
                // HIERARCHY_ORIGIN 1: user-defined hierarchies, as the file's are.
                return Rowset("MDSCHEMA_HIERARCHIES", 6, restrictions,
                    new[] { "DIMENSION_UNIQUE_NAME", "HIERARCHY_NAME", "HIERARCHY_UNIQUE_NAME", "HIERARCHY_CAPTION", "DEFAULT_MEMBER", "HIERARCHY_ORIGIN", "HIERARCHY_DISPLAY_FOLDER" },
                    dimensions.Select(d => row(d.Cube, new object[] { d.Dimension, d.Hierarchy.Name, d.Hierarchy.UniqueName, d.Hierarchy.Name, d.Hierarchy.DefaultMember.UniqueName, (short)1, string.Empty })));
            if (schema == AdomdSchemaGuid.Levels)
                // LEVEL_TYPE 1 marks the (All) level.
                return Rowset("MDSCHEMA_LEVELS", 7, restrictions,
                    new[] { "DIMENSION_UNIQUE_NAME", "HIERARCHY_UNIQUE_NAME", "LEVEL_NAME", "LEVEL_UNIQUE_NAME", "LEVEL_CAPTION", "LEVEL_NUMBER", "LEVEL_CARDINALITY", "LEVEL_TYPE" },
                    levels.Select(l => row(l.Cube, new object[] { l.Dimension, l.Level.Hierarchy.UniqueName, l.Level.Name, l.Level.UniqueName, l.Level.Name,
                        (uint)l.Level.Depth, (uint)l.Level.Members.Count, l.Level.Depth == 0 && !l.Level.Hierarchy.IsMeasures ? 1 : 0 })));
            if (schema == AdomdSchemaGuid.Properties)
                // The level properties of the file: member properties (PROPERTY_TYPE 1), user-defined (PROPERTY_ORIGIN 1).
                return Rowset("MDSCHEMA_PROPERTIES", 9, restrictions,
                    new[] { "DIMENSION_UNIQUE_NAME", "HIERARCHY_UNIQUE_NAME", "LEVEL_UNIQUE_NAME", "MEMBER_UNIQUE_NAME", "PROPERTY_TYPE", "PROPERTY_NAME", "PROPERTY_CAPTION", "PROPERTY_ORIGIN" },
                    levels.SelectMany(l => l.Level.PropertyNames.Select(p => row(l.Cube, new object[] { l.Dimension, l.Level.Hierarchy.UniqueName, l.Level.UniqueName, null, (short)1, p, p, (short)1 }))));
            if (schema == AdomdSchemaGuid.Measures)
                return Rowset("MDSCHEMA_MEASURES", 5, restrictions,
                    new[] { "MEASURE_NAME", "MEASURE_UNIQUE_NAME", "MEASURE_CAPTION", "MEASUREGROUP_NAME", "MEASURE_DISPLAY_FOLDER", "EXPRESSION", "DEFAULT_FORMAT_STRING" },
                    cubes.SelectMany(c => c.Measures.Members.Select(m => row(c, new object[] { m.Caption, m.UniqueName, m.Caption, c.MeasureGroupName, string.Empty, null, m.FormatString }))));
            if (schema == AdomdSchemaGuid.MeasureGroups)
                return Rowset("MDSCHEMA_MEASUREGROUPS", 4, restrictions,
                    new[] { "MEASUREGROUP_NAME", "MEASUREGROUP_CAPTION" },
                    cubes.Select(c => row(c, new object[] { c.MeasureGroupName, c.MeasureGroupName })));
            if (schema == AdomdSchemaGuid.MeasureGroupDimensions)
                return Rowset("MDSCHEMA_MEASUREGROUP_DIMENSIONS", 5, restrictions,
                    new[] { "MEASUREGROUP_NAME", "DIMENSION_UNIQUE_NAME" },
                    dimensions.Where(d => !d.Hierarchy.IsMeasures).Select(d => row(d.Cube, new object[] { d.Cube.MeasureGroupName, d.Dimension })));
            if (schema == AdomdSchemaGuid.Kpis)
                // Each part's measure (SampleKpi), as a server names it.
                return Rowset("MDSCHEMA_KPIS", 3, restrictions,
                    new[] { "MEASUREGROUP_NAME", "KPI_NAME", "KPI_CAPTION", "KPI_DISPLAY_FOLDER", "KPI_VALUE", "KPI_GOAL", "KPI_STATUS", "KPI_TREND", "KPI_STATUS_GRAPHIC", "KPI_TREND_GRAPHIC" },
                    cubes.SelectMany(c => c.Kpis.Select(k => row(c, new object[] { c.MeasureGroupName, k.Name, k.Name, string.Empty, k.Value, k.Goal, k.Status, k.Trend, null, null }))));
            if (schema == AdomdSchemaGuid.Sets)
                // DIMENSIONS: the hierarchies of the set's tuples.
                return Rowset("MDSCHEMA_SETS", 4, restrictions,
                    new[] { "SET_NAME", "EXPRESSION", "DIMENSIONS", "SET_CAPTION", "SET_DISPLAY_FOLDER" },
                    cubes.SelectMany(c => c.NamedSets.Select(s => row(c, new object[] { s.Name, s.Expression,
                        string.Join(",", new SampleQuery(session, new MdxSelect { CubeName = c.Name, Axes = new List<MdxAxis>() })
                            .Evaluate(MdxReader.ReadSet(s.Expression)).Hierarchies.Select(h => h.UniqueName)), s.Name, string.Empty }))));
            if (schema == AdomdSchemaGuid.Actions)
                // The sample cubes define no actions.
                return Rowset("MDSCHEMA_ACTIONS", 3, restrictions,
                    new[] { "ACTION_NAME", "ACTION_TYPE", "COORDINATE", "COORDINATE_TYPE", "ACTION_CAPTION", "CONTENT" },
                    new object[0][]);
            return null;
        }

        /// <summary>
        /// A table of CATALOG_NAME, SCHEMA_NAME, CUBE_NAME and the columns given (typed by the first value), with the rows
        /// that the first restricted columns' restrictions let through (names compared ignoring case).
        /// </summary>
        private static DataTable Rowset(string name, int restricted, object[] restrictions, string[] columns, IEnumerable<object[]> rows)
        {
            var all = rows.ToList();
            var table = new DataTable(name);
            var names = new[] { "CATALOG_NAME", "SCHEMA_NAME", "CUBE_NAME" }.Concat(columns).ToList();
            for (var c = 0; c < names.Count; c++)
                table.Columns.Add(names[c], all.Select(r => r[c]).Where(v => v != null).Select(v => v.GetType()).FirstOrDefault() ?? typeof(string));

            var count = Math.Min(restricted, restrictions == null ? 0 : restrictions.Length);
            foreach (var values in all)
                if (Enumerable.Range(0, count).All(i => restrictions[i] == null
                        || string.Equals(Convert.ToString(values[i]), restrictions[i].ToString(), StringComparison.OrdinalIgnoreCase)))
                    table.Rows.Add(values.Select(v => v ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
