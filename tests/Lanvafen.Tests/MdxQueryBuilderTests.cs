/*
 * Builds MDX from designer area items with MdxQueryBuilder.Default. The text is checked for the
 * expected fragments, then run on the test evaluator from DefaultQueryTransformEvaluatorTests,
 * whose captions and cells must match the layout. One test covers a calculated measure and a
 * members filter. The other checks that a KPI part with no expression is left out of the values
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Xunit;

namespace Lanvafen.Tests
{
    public class MdxQueryBuilderTests
    {
        [Fact]
        public void BuildQueryMakesTheQueryOfALayout()
        {
            var germany = new Hierarchy_AreaItemWrapper { UniqueName = "[Geography].[Geography]" };
            // A members filter with one selected country, placed in the filter area, not on an
            // axis.
            germany.CompositeFilter.MembersFilter = new Members_FilterWrapper
            {
                IsUsed = true,
                FilterSet = "{[Geography].[Geography].[Country].&[Germany]}",
                SelectedInfo = { new MemberChoiceSettings { UniqueName = "[Geography].[Geography].[Country].&[Germany]", SelectState = SelectStates.Selected_Self } }
            };
            // Years on rows and the Values item on columns put the measures on axis 0 and years on
            // axis 1.
            var parameters = new QueryBuilderParameters
            {
                CubeName = "Sales",
                MdxDesignerSetting = new MDXDesignerSettingWrapper { HideEmptyRows = true },
                AreaWrappersRows = new List<AreaItemWrapper> { new Level_AreaItemWrapper { UniqueName = "[Date].[Calendar].[Year]", HierarchyUniqueName = "[Date].[Calendar]" } },
                AreaWrappersColumns = new List<AreaItemWrapper> { new Values_AreaItemWrapper() },
                AreaWrappersData = new List<AreaItemWrapper>
                {
                    new Measure_AreaItemWrapper { UniqueName = "[Measures].[Sales Amount]" },
                    new CalculatedMember_AreaItemWrapper { Name = "[Measures].[Average Order]" }
                },
                AreaWrappersFilter = new List<AreaItemWrapper> { germany },
                CalculatedMembers = new List<CalcMemberInfo>
                {
                    new CalcMemberInfo { Name = "[Measures].[Average Order]", Expression = "[Measures].[Sales Amount] / [Measures].[Order Count]", FormatString = "#,##0.00" }
                },
                CalculatedNamedSets = new List<CalculatedNamedSetInfo>()
            };

            var mdx = MdxQueryBuilder.Default.BuildQuery(parameters);

            Assert.Contains("MEMBER [Measures].[Average Order] AS [Measures].[Sales Amount] / [Measures].[Order Count], FORMAT_STRING = \"#,##0.00\"", mdx);
            // The filter set is written both as a subselect over the cube and as the WHERE slice.
            // Carriage returns are removed so the match does not depend on line-ending style.
            Assert.Contains("FROM \n(SELECT ({{[Geography].[Geography].[Country].&[Germany]}}) on COLUMNS FROM [Sales]) \nWHERE ({{[Geography].[Geography].[Country].&[Germany]}})",
                mdx.Replace("\r", string.Empty));
            var cellSet = DefaultQueryTransformEvaluatorTests.Run(mdx);
            Assert.Equal(new[] { "Sales Amount", "Average Order" }, DefaultQueryTransformEvaluatorTests.Captions(cellSet, 0));
            Assert.Equal(new[] { "2023", "2024" }, DefaultQueryTransformEvaluatorTests.Captions(cellSet, 1));
            // Cells run row by row: the 2023 sales and average, then the 2024 pair.
            Assert.Equal(new[] { "10,593.00", "460.57", "5,291.00", "311.24" }, cellSet.Cells.Select(c => c.FormattedValue));
        }

        [Fact]
        public void ValuesSetLeavesOutAKpiPartWithNoExpression()
        {
            // The cube's KPI has no trend; the designer's data area holds its value and its trend.
            var kpi = new KpiInfo { Name = "Sales Target", Custom_KpiValue = "[Measures].[Sales Amount]" };
            // Both KPI parts share one KpiInfo whose Custom_KpiValue is the only expression set.
            var mdx = MdxQueryBuilder.Default.BuildQuery(new QueryBuilderParameters
            {
                CubeName = "Sales",
                MdxDesignerSetting = new MDXDesignerSettingWrapper(),
                AreaWrappersRows = new List<AreaItemWrapper> { new Level_AreaItemWrapper { UniqueName = "[Date].[Calendar].[Year]", HierarchyUniqueName = "[Date].[Calendar]" } },
                AreaWrappersColumns = new List<AreaItemWrapper> { new Values_AreaItemWrapper() },
                AreaWrappersData = new List<AreaItemWrapper> { new Kpi_AreaItemWrapper(kpi, KpiControlType.Value), new Kpi_AreaItemWrapper(kpi, KpiControlType.Trend) },
                AreaWrappersFilter = new List<AreaItemWrapper>(),
                CalculatedMembers = new List<CalcMemberInfo>(),
                CalculatedNamedSets = new List<CalculatedNamedSetInfo>()
            });

            // Only the value expression reaches the values set, so axis 0 ends with a single
            // caption.
            Assert.Contains("{[Measures].[Sales Amount]}", mdx);
            Assert.Equal(new[] { "Sales Amount" }, DefaultQueryTransformEvaluatorTests.Captions(DefaultQueryTransformEvaluatorTests.Run(mdx), 0));
        }
    }
}
