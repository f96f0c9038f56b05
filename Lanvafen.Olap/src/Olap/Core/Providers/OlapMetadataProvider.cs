/*
 * Builds a cube's metadata objects from the schema rowsets of the held connection, mapping each
 * DataRow's columns onto CubeDefInfo, DimensionInfo, HierarchyInfo, LevelInfo, MeasureInfo,
 * KpiInfo, MeasureGroupInfo, NamedSetInfo and LevelPropertyInfo. The tree nests through calls:
 * ReadDimensions calls ReadHierarchies for each dimension row, and ReadHierarchies calls GetLevels
 * for each hierarchy row. One GetDimensions call therefore issues a rowset query per dimension and
 * per hierarchy. Every method that takes a cube name unbrackets it before it becomes a
 * restriction. GetCubeMetadata checks that the cube exists and then fills in the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Exceptions;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// Reads the metadata of the cubes on an open connection from the server's schema rowsets. A
    /// cube name may stand in brackets; a null dimension or hierarchy name leaves it open.
    /// Dictionaries are keyed by unique name (cubes, KPIs and level properties by name).
    /// </summary>
    public class OlapMetadataProvider
    {
        /// <summary>
        /// HIERARCHY_ORIGIN is tested against this value as a bit with &amp;, while PROPERTY_ORIGIN
        /// must equal it exactly for a property to count as user-defined.
        /// </summary>
        private const int UserDefinedOrigin = 1;
        /// <summary>
        /// Only a LEVEL_TYPE equal to this value makes a level All; every other value maps to
        /// Regular.
        /// </summary>
        private const int AllLevelType = 1;
        /// <summary>
        /// Passed as the last restriction of the Properties rowset, after a null member name, so
        /// that only member properties come back.
        /// </summary>
        private const int MemberPropertyType = 1;

        /// <summary>
        /// The class neither opens nor closes this connection; every metadata read goes through
        /// Rows on it.
        /// </summary>
        private readonly AdomdConnection _connection;

        /// <param name="connectionInfo">The connection that the open connection stands for.</param>
        public OlapMetadataProvider(ConnectionInfo connectionInfo, AdomdConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The cubes, by name, with their names and captions only (not loaded).
        /// </summary>
        public Dictionary<string, CubeDefInfo> GetCubes()
        {
            // The dictionary is keyed by the bare CUBE_NAME, which is why GetCubeMetadata
            // unbrackets the name before its lookup; a null caption falls back to the name.
            return Rows(AdomdSchemaGuid.Cubes).ToDictionary(r => (string)r["CUBE_NAME"], r => new CubeDefInfo
            {
                Name = (string)r["CUBE_NAME"],
                UniqueName = OlapHelper.ConvertToQueryStyle((string)r["CUBE_NAME"]),
                Caption = Text(r, "CUBE_CAPTION") ?? (string)r["CUBE_NAME"]
            });
        }

        /// <summary>
        /// The cube with its dimensions (each with its hierarchies and their levels), measures,
        /// measure groups, KPIs and, but for AllWithoutNamedSets, named sets; for
        /// GetCubeMetadata_AllMembers the levels hold their member properties too.
        /// </summary>
        public CubeDefInfo GetCubeMetadata(string cubeName, MetadataQueryType queryType)
        {
            CubeDefInfo cube;
            // GetCubes builds new objects on each call, so the cube found here is filled in place.
            // For example, "[Sales]" is looked up as "Sales", and a missing cube throws before any
            // other rowset is read.
            if (!GetCubes().TryGetValue(Unbracket(cubeName), out cube))
                throw new OlapMetadataResponseException(string.Format("The cube {0} was not found.", cubeName));
            // Each of these calls unbrackets cubeName on its own and queries the server again; the
            // Measures and Kpis rowsets are read here and once more inside GetMeasureGroups.
            cube.Dimensions = GetDimensions(cubeName).Values.ToList();
            cube.Measures = GetMeasures(cubeName).Values.ToList();
            cube.MeasureGroups = GetMeasureGroups(cubeName);
            cube.Kpis = GetKPIs(cubeName).Values.ToList();
            // Any query type other than AllWithoutNamedSets loads the named sets;
            // AllWithoutNamedSets leaves NamedSets untouched.
            if (queryType != MetadataQueryType.AllWithoutNamedSets)
                cube.NamedSets = GetNamedSets(cubeName);
            if (queryType == MetadataQueryType.GetCubeMetadata_AllMembers)
            {
                // Reads every member property of the cube in one query, with dimension, hierarchy
                // and level left null. ToList keeps one set of objects for the per-level filter
                // below rather than re-projecting the rows for each level. A level with no match
                // gets an empty list.
                var properties = ReadLevelProperties(cubeName, null, null, null).ToList();
                foreach (var level in cube.Dimensions.SelectMany(d => d.Hierarchies).SelectMany(h => h.Levels))
                    level.LevelProperties = properties.Where(p => p.ParentLevelId == level.UniqueName).ToList();
            }
            cube.IsLoaded = true;
            return cube;
        }

        public string SerializeCubeMetadata(string cubeName, MetadataQueryType queryType)
        {
            return GetCubeMetadata(cubeName, queryType).Serialize();
        }

        public Dictionary<string, DimensionInfo> GetDimensions(string cubeName)
        {
            return ReadDimensions(cubeName, null);
        }

        public DimensionInfo GetDimension(string cubeName, string dimensionUniqueName)
        {
            return Single(ReadDimensions(cubeName, dimensionUniqueName), "dimension", dimensionUniqueName);
        }

        public Dictionary<string, HierarchyInfo> GetHierarchies(string cubeName, string dimensionUniqueName)
        {
            // A null dimensionUniqueName leaves that restriction open, so every hierarchy of the
            // cube comes back, each with its levels.
            return ReadHierarchies(cubeName, dimensionUniqueName, null);
        }

        public HierarchyInfo GetHierarchy(string cubeName, string dimensionUniqueName, string hierarchyUniqueName)
        {
            return Single(ReadHierarchies(cubeName, dimensionUniqueName, hierarchyUniqueName), "hierarchy", hierarchyUniqueName);
        }

        public Dictionary<string, LevelInfo> GetLevels(string cubeName, string dimensionUniqueName, string hierarchyUniqueName)
        {
            // ParentHirerachyId takes the row's own HIERARCHY_UNIQUE_NAME, so it stays correct
            // when hierarchyUniqueName is null and the levels of several hierarchies come back
            // together.
            return Rows(AdomdSchemaGuid.Levels, Unbracket(cubeName), dimensionUniqueName, hierarchyUniqueName).ToDictionary(r => (string)r["LEVEL_UNIQUE_NAME"], r => new LevelInfo
            {
                Name = (string)r["LEVEL_NAME"],
                UniqueName = (string)r["LEVEL_UNIQUE_NAME"],
                Caption = Text(r, "LEVEL_CAPTION"),
                LevelNumber = Convert.ToInt32(r["LEVEL_NUMBER"]),
                LevelType = Convert.ToInt32(r["LEVEL_TYPE"]) == AllLevelType ? LevelInfoTypeEnum.All : LevelInfoTypeEnum.Regular,
                MemberCount = Convert.ToInt64(r["LEVEL_CARDINALITY"]),
                ParentHirerachyId = (string)r["HIERARCHY_UNIQUE_NAME"]
            });
        }

        /// <summary>
        /// The member properties of all the hierarchy's levels; IsSystem marks those that are not
        /// user-defined.
        /// </summary>
        public List<LevelPropertyInfo> GetLevelProperties(string cubeName, string dimensionUniqueName, string hierarchyUniqueName)
        {
            return ReadLevelProperties(cubeName, dimensionUniqueName, hierarchyUniqueName, null).ToList();
        }

        public Dictionary<string, LevelPropertyInfo> GetLevelProperties(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName)
        {
            // Keyed by property name; ToDictionary throws ArgumentException if the rows return the
            // same name twice.
            return ReadLevelProperties(cubeName, dimensionUniqueName, hierarchyUniqueName, levelUniqueName).ToDictionary(p => p.Name);
        }

        /// <summary>
        /// Custom_Kpi* hold the names of the KPI's value, goal, status and trend as the server gives them.
        /// </summary>
        public Dictionary<string, KpiInfo> GetKPIs(string cubeName)
        {
            // Keyed by KPI_NAME, the same value that GetMeasureGroups lists in each group's Kpis,
            // so those entries can be looked up here.
            return Rows(AdomdSchemaGuid.Kpis, Unbracket(cubeName)).ToDictionary(r => (string)r["KPI_NAME"], r => new KpiInfo
            {
                Name = (string)r["KPI_NAME"],
                Caption = Text(r, "KPI_CAPTION"),
                DisplayFolder = Text(r, "KPI_DISPLAY_FOLDER"),
                Custom_KpiValue = Text(r, "KPI_VALUE"),
                Custom_KpiGoal = Text(r, "KPI_GOAL"),
                Custom_KpiStatus = Text(r, "KPI_STATUS"),
                Custom_KpiTrend = Text(r, "KPI_TREND"),
                StatusGraphic = Text(r, "KPI_STATUS_GRAPHIC"),
                TrendGraphic = Text(r, "KPI_TREND_GRAPHIC")
            });
        }

        public Dictionary<string, MeasureInfo> GetMeasures(string cubeName)
        {
            // DESCRIPTION is read only when the rowset has that column, because indexing a missing
            // column would throw ArgumentException; otherwise Description stays null.
            return Rows(AdomdSchemaGuid.Measures, Unbracket(cubeName)).ToDictionary(r => (string)r["MEASURE_UNIQUE_NAME"], r => new MeasureInfo
            {
                Name = (string)r["MEASURE_NAME"],
                UniqueName = (string)r["MEASURE_UNIQUE_NAME"],
                Caption = Text(r, "MEASURE_CAPTION"),
                MeasureGroup = Text(r, "MEASUREGROUP_NAME"),
                DisplayFolder = Text(r, "MEASURE_DISPLAY_FOLDER"),
                Expression = Text(r, "EXPRESSION"),
                Description = r.Table.Columns.Contains("DESCRIPTION") ? Text(r, "DESCRIPTION") : null
            });
        }

        /// <summary>
        /// The measure groups with the unique names of their dimensions and measures and the names
        /// of their KPIs.
        /// </summary>
        public List<MeasureGroupInfo> GetMeasureGroups(string cubeName)
        {
            var cube = Unbracket(cubeName);
            // The four rowsets are each read once and matched in memory by MEASUREGROUP_NAME,
            // rather than queried per group. Text turns a DBNull group name into null, which never
            // equals name, so an ungrouped measure or KPI belongs to no group.
            var dimensions = Rows(AdomdSchemaGuid.MeasureGroupDimensions, cube).ToList();
            var measures = Rows(AdomdSchemaGuid.Measures, cube).ToList();
            var kpis = Rows(AdomdSchemaGuid.Kpis, cube).ToList();
            return Rows(AdomdSchemaGuid.MeasureGroups, cube).Select(r =>
            {
                var name = (string)r["MEASUREGROUP_NAME"];
                Func<DataRow, bool> inGroup = row => Text(row, "MEASUREGROUP_NAME") == name;
                return new MeasureGroupInfo
                {
                    Name = name,
                    Caption = Text(r, "MEASUREGROUP_CAPTION") ?? name,
                    Dimensions = dimensions.Where(inGroup).Select(d => (string)d["DIMENSION_UNIQUE_NAME"]).ToList(),
                    Measures = measures.Where(inGroup).Select(m => (string)m["MEASURE_UNIQUE_NAME"]).ToList(),
                    Kpis = kpis.Where(inGroup).Select(k => (string)k["KPI_NAME"]).ToList()
                };
            }).ToList();
        }

        /// <summary>
        /// The named sets; Properties hold every column of the set's row (DIMENSIONS among them).
        /// </summary>
        private List<NamedSetInfo> GetNamedSets(string cubeName)
        {
            // Properties copies every column through Text, so numeric columns become strings and
            // DBNull ones become null.
            return Rows(AdomdSchemaGuid.Sets, Unbracket(cubeName)).Select(r => new NamedSetInfo
            {
                Name = (string)r["SET_NAME"],
                UniqueName = OlapHelper.ConvertToQueryStyle((string)r["SET_NAME"]),
                Caption = Text(r, "SET_CAPTION") ?? (string)r["SET_NAME"],
                Expression = Text(r, "EXPRESSION"),
                Properties = r.Table.Columns.Cast<DataColumn>().Select(c => new PropertyInfo { Name = c.ColumnName, Value = Text(r, c.ColumnName) }).ToList()
            }).ToList();
        }

        private Dictionary<string, DimensionInfo> ReadDimensions(string cubeName, string dimensionUniqueName)
        {
            // The null fills the DIMENSION_NAME restriction so that dimensionUniqueName lands on
            // DIMENSION_UNIQUE_NAME; each dimension row then triggers a hierarchy query of its
            // own.
            return Rows(AdomdSchemaGuid.Dimensions, Unbracket(cubeName), null, dimensionUniqueName).ToDictionary(r => (string)r["DIMENSION_UNIQUE_NAME"], r => new DimensionInfo
            {
                Name = (string)r["DIMENSION_NAME"],
                UniqueName = (string)r["DIMENSION_UNIQUE_NAME"],
                Caption = Text(r, "DIMENSION_CAPTION"),
                // MD_DIMTYPE_UNKNOWN, _TIME, _MEASURE and _OTHER are 0 to 3; the finer kinds count as other.
                DimensionType = (DimensionInfoTypeEnum)Math.Min(Convert.ToInt32(r["DIMENSION_TYPE"]), (int)DimensionInfoTypeEnum.Other),
                Hierarchies = ReadHierarchies(cubeName, (string)r["DIMENSION_UNIQUE_NAME"], null).Values.ToList()
            });
        }

        private Dictionary<string, HierarchyInfo> ReadHierarchies(string cubeName, string dimensionUniqueName, string hierarchyUniqueName)
        {
            // The null skips HIERARCHY_NAME so that hierarchyUniqueName lands on
            // HIERARCHY_UNIQUE_NAME. An origin of 1 or 3 has the bit set and gives UserHierarchy,
            // while 2 gives AttributeHierarchy.
            return Rows(AdomdSchemaGuid.Hierarchies, Unbracket(cubeName), dimensionUniqueName, null, hierarchyUniqueName).ToDictionary(r => (string)r["HIERARCHY_UNIQUE_NAME"], r => new HierarchyInfo
            {
                Name = (string)r["HIERARCHY_NAME"],
                UniqueName = (string)r["HIERARCHY_UNIQUE_NAME"],
                Caption = Text(r, "HIERARCHY_CAPTION"),
                DisplayFolder = Text(r, "HIERARCHY_DISPLAY_FOLDER"),
                DefaultMember = Text(r, "DEFAULT_MEMBER"),
                HierarchyOrigin = (Convert.ToInt32(r["HIERARCHY_ORIGIN"]) & UserDefinedOrigin) != 0 ? HierarchyInfoOrigin.UserHierarchy : HierarchyInfoOrigin.AttributeHierarchy,
                Levels = GetLevels(cubeName, dimensionUniqueName, (string)r["HIERARCHY_UNIQUE_NAME"]).Values.ToList()
            });
        }

        private IEnumerable<LevelPropertyInfo> ReadLevelProperties(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName)
        {
            // UniqueName joins the level's unique name and the query-style property name with a
            // dot. IsSystem compares by equality, so a PROPERTY_ORIGIN of 2 or 3 counts as system.
            return Rows(AdomdSchemaGuid.Properties, Unbracket(cubeName), dimensionUniqueName, hierarchyUniqueName, levelUniqueName, null, MemberPropertyType).Select(r => new LevelPropertyInfo
            {
                Name = (string)r["PROPERTY_NAME"],
                Caption = Text(r, "PROPERTY_CAPTION"),
                UniqueName = (string)r["LEVEL_UNIQUE_NAME"] + "." + OlapHelper.ConvertToQueryStyle((string)r["PROPERTY_NAME"]),
                ParentLevelId = (string)r["LEVEL_UNIQUE_NAME"],
                IsSystem = Convert.ToInt32(r["PROPERTY_ORIGIN"]) != UserDefinedOrigin
            });
        }

        /// <summary>
        /// The rows of a schema rowset of the connection's database, restricted from CUBE_NAME on.
        /// </summary>
        private IEnumerable<DataRow> Rows(Guid schema, params object[] restrictions)
        {
            // CATALOG_NAME and SCHEMA_NAME stay null, so the restrictions start at CUBE_NAME. For
            // example, Rows(Levels, "Sales", dim, hier) sends {null, null, "Sales", dim, hier},
            // and a null anywhere leaves that column unrestricted.
            var all = new object[] { null, null }.Concat(restrictions).ToArray();
            return _connection.GetSchemaDataSet(schema, all).Tables[0].Rows.Cast<DataRow>();
        }

        private static string Text(DataRow row, string column)
        {
            // Maps DBNull to null; any other value goes through Convert.ToString, so numbers come
            // back as text.
            return row[column] == DBNull.Value ? null : Convert.ToString(row[column]);
        }

        private static string Unbracket(string name)
        {
            // "[Sales]" becomes "Sales" and "[A]]B]" becomes "A]B", since a doubled closing
            // bracket escapes one; "Sales", "[Sales" and null pass through unchanged.
            return name != null && name.StartsWith("[") && name.EndsWith("]") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
        }

        private static T Single<T>(Dictionary<string, T> found, string kind, string uniqueName)
        {
            // An empty result throws with the kind and name, for example "The dimension [Store]
            // was not found."; otherwise the first value of the dictionary is returned.
            if (found.Count == 0)
                throw new OlapMetadataResponseException(string.Format("The {0} {1} was not found.", kind, uniqueName));
            return found.Values.First();
        }
    }
}
