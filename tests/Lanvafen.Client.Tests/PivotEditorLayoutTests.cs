/*
 * Builds one axis of three positions over two hierarchies and checks how
 * PivotGridMemberCellRangeProvider lays its member headers out for columns and for rows, where a
 * repeated outer member becomes one merged header. It then adds a measure through
 * UpdateSkeletonManager.AddElements and checks that the new positions keep each year's headers
 * together. Members are keyed by id, and each position lists one member id for each hierarchy, in
 * hierarchy order.
 */
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Mdx;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class PivotEditorLayoutTests
    {
        [Fact]
        public void MemberHeaders_LayPositionsAlongTheirAxis_MergingARepeatedOuterMember()
        {
            // (2023, Sales), (2023, Count), (2024, Sales).
            var axis = new AxisData();
            axis.Hierarchies.Add(new HierarchyDescription("[Date].[Calendar]", "Calendar", null, null, "Calendar"));
            axis.Hierarchies.Add(new HierarchyDescription("[Measures]", "Measures", null, null, "Measures"));
            // Ids 0 and 1 are the years and 2 and 3 the measures; the positions refer to these
            // ids.
            axis.Members.Add(0, new MemberData { UniqueName = "[Date].[Calendar].&[2023]", HierarchyUniqueName = "[Date].[Calendar]" });
            axis.Members.Add(1, new MemberData { UniqueName = "[Date].[Calendar].&[2024]", HierarchyUniqueName = "[Date].[Calendar]" });
            axis.Members.Add(2, new MemberData { UniqueName = "[Measures].[Sales]", HierarchyUniqueName = "[Measures]" });
            axis.Members.Add(3, new MemberData { UniqueName = "[Measures].[Count]", HierarchyUniqueName = "[Measures]" });
            // 2023 is the outer member of the first two positions, the repeat that the merged
            // header comes from.
            foreach (var ids in new[] { new[] { 0, 2 }, new[] { 0, 3 }, new[] { 1, 2 } })
            {
                var position = new PositionData();
                position.Members.AddRange(ids.Select(id => new PositionMemberData(id)));
                axis.Positions.Add(position);
            }

            // The same axis is laid out once as columns and once as rows, with the same sizes.
            var columns = new PivotGridMemberCellRangeProvider(AxisType.Columns);
            columns.Init(axis, null, null, true, 60f, 24f);
            var rows = new PivotGridMemberCellRangeProvider(AxisType.Rows);
            rows.Init(axis, null, null, true, 60f, 24f);

            // Column headers: one column for each position, as the data cells below them; rows
            // headers: one row for each position, and a column for each hierarchy.
            Assert.Equal(new[] { 3, 2 }, new[] { columns.ColumnCount, columns.RowCount });
            // The provider's Definition agrees with its own counts.
            Assert.Equal(new[] { 3, 2 }, new[] { columns.Definition.ColumnsCount, columns.Definition.RowsCount });
            // On rows the counts swap: a column for each of the two hierarchies and a row for each
            // of the three positions.
            Assert.Equal(new[] { 2, 3 }, new[] { rows.ColumnCount, rows.RowCount });
            // Asking for the single cell at column 0, row 0 gives the range that covers it: 2023
            // spans positions 0 and 1, so 2 columns by 1 row.
            var year2023 = columns.EnumerateCellRanges(0, 0, 1, 1).Cast<MemberCellRange>().Single();
            Assert.Equal(new[] { 0, 0, 2, 1 }, new[] { year2023.Column, year2023.Row, year2023.ColumnSpan, year2023.RowSpan });
            Assert.Equal(AxisType.Columns, year2023.AxisType);
            // Column 1, row 2 is the measure of the third position, Sales of 2024.
            var sales2024 = (MemberCellRange)rows.EnumerateCellRanges(1, 2, 1, 1).Single();
            Assert.Equal("[Measures].[Sales]", sales2024.MemberData.UniqueName);
            year2023 = rows.EnumerateCellRanges(0, 1, 1, 1).Cast<MemberCellRange>().Single();
            // On rows the same merge becomes a row span of 2.
            Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { year2023.Column, year2023.Row, year2023.ColumnSpan, year2023.RowSpan });

            // A measure added from the measures' header goes after the first measure of each year, so each year keeps
            // one header over its measures.
            new UpdateSkeletonManager(null, () => { }, null, null, null, null, "[Sales]", null).AddElements(
                new HierarchyHeaderEventArgs(axis.Hierarchies[1], axis), new[] { new MeasureInfo { UniqueName = "[Measures].[Margin]" } });
            // The second member of each position is the measure; the Substring strips
            // "[Measures]." so the short names compare.
            Assert.Equal(new[] { "[Sales]", "[Margin]", "[Count]", "[Sales]", "[Margin]" },
                axis.Positions.Select(p => axis.Members[p.Members[1].Id].UniqueName.Substring("[Measures].".Length)));
            // Init is called again so the ranges reflect the changed positions.
            columns.Init(axis, null, null, true, 60f, 24f);
            year2023 = columns.EnumerateCellRanges(0, 0, 1, 1).Cast<MemberCellRange>().Single();
            // 2023 now heads Sales, Margin and Count, so its header spans 3 columns.
            Assert.Equal(3, year2023.ColumnSpan);
        }
    }
}
