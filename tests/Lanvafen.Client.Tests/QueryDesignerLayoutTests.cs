/*
 * Builds a pivot layout from the Sales cube's metadata, serializes it to XML and back, and takes
 * the captions back from the cube. It then generates a nested MDX query from the restored layout
 * and runs it against a local Analysis Services server. The metadata connection is closed before
 * the layout is built, and a second connection runs the query. The assertions tie the stored year
 * filter to the subselect in the FROM clause, and the rows, columns and cells to the cube's data.
 */
using System.Linq;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class QueryDesignerLayoutTests
    {
        private const string Connection = "Data Source=localhost;Catalog=Sample";

        [Fact]
        public void DesignerLayout_StoredAndImported_GivesTheQueryThatTheCubeAnswers()
        {
            CubeDefInfo cube;
            using (var connection = new AdomdConnection(Connection))
            {
                connection.Open();
                // The metadata is read once and the connection closed; everything up to the query
                // works from this CubeDefInfo.
                cube = new OlapMetadataProvider(new ConnectionInfo("c", Connection), connection).GetCubeMetadata("Sales", MetadataQueryType.Full);
            }

            // The items as the areas make them from the cube browser's nodes: a hierarchy on the
            // rows with two members dropped on it, a year dropped on the filters, a measure and a
            // KPI's value in the data area, whose second item puts the values in the columns.
            var geography = new Hierarchy_AreaItemWrapper(cube.GetHierarchy("[Geography].[Geography]"));
            var members = geography.CompositeFilter.MembersFilter;
            foreach (var country in new[] { "Germany", "France" })
            {
                var member = new MemberData { UniqueName = "[Geography].[Geography].[Country].&[" + country + "]", Caption = country, HierarchyUniqueName = "[Geography].[Geography]" };
                members.SelectedInfo.Add(new MemberChoiceSettings(member, SelectStates.Selected));
                // The set text grows one member at a time: from null it becomes
                // "{[Geography].[Geography].[Country].&[Germany]}", then the closing brace is
                // trimmed and France appended before a new brace.
                members.FilterSet = members.FilterSet == null ? "{" + member.UniqueName + "}" : members.FilterSet.TrimEnd('}') + ", " + member.UniqueName + "}";
            }
            members.IsUsed = true;
            var year = new Level_AreaItemWrapper(cube.GetHierarchy("[Date].[Calendar]").Levels.Single(l => l.Name == "Year"));
            // The year filter is replaced outright by a used members filter of one member, which
            // must come out as the subselect asserted below.
            year.CompositeFilter.MembersFilter = new Members_FilterWrapper { IsUsed = true, FilterSet = "{[Date].[Calendar].[Year].&[2024]}" };
            var layout = new MdxLayoutWrapper
            {
                CubeName = cube.Name,
                DesignerSetting = { QueryBuilderKind = QueryBuilderKind.Nested },
                Rows = { geography },
                Columns = { new Values_AreaItemWrapper() },
                Data = { new Measure_AreaItemWrapper(cube.GetMeasure("[Measures].[Order Count]")), new Kpi_AreaItemWrapper(cube.Kpis.Single(), KpiControlType.Value) },
                Filters = { year }
            };

            // Stored, read back and synced with the cube as ImportLayout does, then built as
            // GenerateMdxQuery(layout) builds it.
            var stored = XmlSerializationUtility.XmlStr2Obj<MdxLayoutWrapper>(XmlSerializationUtility.Obj2XmlStr(layout));
            // Clearing the caption makes the caption check depend on SyncCaption taking it from
            // the cube, not on the serialized value.
            stored.Rows[0].Caption = null;
            foreach (var wrapper in stored.Filters.Concat(stored.Rows).Concat(stored.Columns).Concat(stored.Data))
                wrapper.SyncCaption(cube);
            // The order is rows, filters, then data, so the KPI value item comes last, with the
            // caption "Sales Target".
            Assert.Equal(new[] { "Geography", "Year", "Order Count", "Sales Target" }, stored.Rows.Concat(stored.Filters).Concat(stored.Data).Select(w => w.Caption));
            // Every parameter is taken from the restored layout, so anything lost in serialization
            // shows up in the generated MDX.
            var mdx = MdxQueryBuilder.Nested.BuildQuery(new QueryBuilderParameters
            {
                CubeName = stored.CubeName,
                SubCube = stored.SubCubeGlobal,
                MdxDesignerSetting = stored.DesignerSetting,
                AreaWrappersRows = stored.Rows,
                AreaWrappersColumns = stored.Columns,
                AreaWrappersFilter = stored.Filters,
                AreaWrappersData = stored.Data,
                CalculatedMembers = stored.CalculatedMembers,
                CalculatedNamedSets = stored.CalculatedNamedSets
            });

            // Carriage returns are removed so the expected text, written with "\n" alone, matches
            // either line ending.
            Assert.Contains("FROM \n(SELECT ({{[Date].[Calendar].[Year].&[2024]}}) on COLUMNS FROM [Sales])", mdx.Replace("\r", string.Empty));
            CellSet cellSet;
            using (var connection = new AdomdConnection(Connection))
            {
                connection.Open();
                cellSet = new AdomdCommand(mdx, connection).ExecuteCellSet();
            }
            Assert.Equal(new[] { "Sales Amount", "Order Count" }, cellSet.Axes[0].Positions.Select(p => p.Members.Single().Caption));
            Assert.Equal(new[] { "Germany", "France" }, cellSet.Axes[1].Positions.Select(p => p.Members.Single().Caption));
            // Cells run along axis 0 first, so they read as Germany's two values, then France's,
            // in the column order asserted above.
            Assert.Equal(new[] { "5,291.00", "17", "6,098.00", "12" }, cellSet.Cells.Select(c => c.FormattedValue));
        }
    }
}
