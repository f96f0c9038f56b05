/*
 * Checks the MDX that DefaultQueryTransformEvaluator writes for grid actions: expand, collapse,
 * drill-down, value and property sorts, hiding empty rows, and axis rotation. Each test then runs
 * the MDX against the sample cube to compare row captions. Member builds action member info with
 * its ancestors, and Hierarchies supplies the column and row hierarchy lists that some transforms
 * take. Run executes a query, and Captions flattens each axis position into its member captions.
 * The tests assert both fragments of the generated text and the order of the resulting members.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace Lanvafen.Tests
{
    public class DefaultQueryTransformEvaluatorTests
    {
        private const string Calendar = "[Date].[Calendar]";
        /// <summary>
        /// An open key prefix: Year + "2024]" completes it to [Date].[Calendar].[Year].&amp;[2024].
        /// </summary>
        private const string Year = "[Date].[Calendar].[Year].&[";
        private const string Geography = "[Geography].[Geography]";
        private const string Products = "[Product].[Products]";

        /// <summary>
        /// Opens a new connection to the sample database for each query.
        /// </summary>
        internal static CellSet Run(string mdx)
        {
            using (var connection = new AdomdConnection(OlapCoreTests.SampleConnection))
            {
                connection.Open();
                return new AdomdCommand(mdx, connection).ExecuteCellSet();
            }
        }

        internal static List<string> Captions(CellSet cellSet, int axis)
        {
            // Each position becomes one string, e.g. "Germany / Bikes" for a row crossing two
            // hierarchies.
            return cellSet.Axes[axis].Positions.Select(p => string.Join(" / ", p.Members.Select(m => m.Caption))).ToList();
        }

        // As the grid's controller makes them: the ancestors are the member's parents and the other members of its tuple.
        private static ActionMemberInfo Member(AxisType axis, string uniqueName, string hierarchy, params string[] ancestors)
        {
            // An ancestor whose name starts with [Date] is given the calendar hierarchy; every
            // other ancestor is given the geography hierarchy. Ancestors get no ancestors of their
            // own.
            return new ActionMemberInfo(axis, uniqueName, hierarchy, string.Empty, 3,
                ancestors.Select(a => new ActionMemberInfo(axis, a, a.StartsWith("[Date]") ? Calendar : Geography, string.Empty, 3,
                    new ActionMemberInfo[0])));
        }

        private static QueryHierarchiesInfo Hierarchies(List<string> columns, List<string> rows)
        {
            return new QueryHierarchiesInfo { ColumnHierarchies = columns, RowHierarchies = rows };
        }

        [Fact]
        public void TransformedQueryShowsTheExpandedChildrenInValueOrderWithoutCollapsedAndEmptyRows()
        {
            const string query = "SELECT {[Measures].[Sales Amount]} ON 0,\n" +
                "HIERARCHIZE({[Date].[Calendar].[Year].Members, [Date].[Calendar].[Quarter].Members}) ON 1\n" +
                "FROM [Sales] WHERE ([Geography].[Geography].[Country].&[France])";
            var transform = new QueryTransform();
            // The quarter is expanded with its year as ancestor, while 2023 is collapsed even
            // though the query lists its quarters.
            transform.AddAction(new MemberActionExpand(Member(AxisType.Rows, "[Date].[Calendar].[Quarter].&[2024-Q2]", Calendar, Year + "2024]")));
            transform.AddAction(new MemberActionCollapse(Member(AxisType.Rows, Year + "2023]", Calendar)));
            // HideEmpty turns into NON EMPTY, and the measure sort into Order(..., DESC), both
            // wrapped around the row set.
            transform.RowTransformInfo.HideEmpty = true;
            transform.RowTransformInfo.MeasuresSort = new SortByValueDescriptor
            {
                Measure = new ShortMemberInfo { UniqueName = "[Measures].[Sales Amount]" },
                Type = SortTypes.Desc
            };

            var mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Improved)
                .ApplyTransform(query, transform, Hierarchies(new List<string> { "[Measures]" }, new List<string> { Calendar }));

            Assert.Contains("NON EMPTY Order({{DrillDownMember(HIERARCHIZE(", mdx);
            // The collapse becomes a set difference with Descendants(..., AFTER), which removes
            // 2023's descendants but keeps 2023 itself.
            Assert.Contains("Hierarchize({([Date].[Calendar].[Quarter].&[2024-Q2])}), [Date].[Calendar], RECURSIVE)} - " +
                "{(Descendants([Date].[Calendar].[Year].&[2023], , AFTER))}}, ([Measures].[Sales Amount]), DESC) ON 1", mdx);
            // Q2 2024 opens into its months, ordered by descending sales within the quarter. 2023
            // stands alone because its quarters were subtracted.
            Assert.Equal(new[] { "2024", "Q2 2024", "June 2024", "April 2024", "Q3 2024", "Q4 2024", "2023" }, Captions(Run(mdx), 1));
        }

        [Fact]
        public void ActionTuplesTakeTheAncestorsOfEarlierHierarchiesAndCollapsesSpanTheLaterOnes()
        {
            const string query = "SELECT {[Measures].[Sales Amount]} ON 0, " +
                "{[Geography].[Geography].[Country].&[Germany], [Geography].[Geography].[Country].&[Germany].Children} * " +
                "[Product].[Products].[Category].Members ON 1 FROM [Sales]";
            var transform = new QueryTransform();
            // The Bikes expand carries Germany as ancestor, matching its row tuple Germany ×
            // Bikes.
            transform.AddAction(new MemberActionExpand(Member(AxisType.Rows, "[Product].[Products].[Category].&[Bikes]", Products,
                "[Geography].[Geography].[Country].&[Germany]")));
            // Collapsing Germany removes its children's rows. The later Products hierarchy is
            // spanned with .Members, so every product row under those cities goes too.
            transform.AddAction(new MemberActionCollapse(Member(AxisType.Rows, "[Geography].[Geography].[Country].&[Germany]", Geography)));
            // An expand whose tuple misses the member of an earlier hierarchy is left out.
            transform.AddAction(new MemberActionExpand(Member(AxisType.Rows, "[Product].[Products].[Category].&[Clothing]", Products)));

            var mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Default)
                .ApplyTransform(query, transform, Hierarchies(new List<string> { "[Measures]" }, new List<string> { Geography, Products }));

            Assert.Contains("(Descendants([Geography].[Geography].[Country].&[Germany], , AFTER), [Product].[Products].Members)", mdx);
            // Only Germany rows remain. Bikes opens into its two products, and Clothing stays
            // closed because its expand lacked the Geography member.
            Assert.Equal(new[] { "Germany / Bikes", "Germany / Mountain Bike", "Germany / Road Bike", "Germany / Accessories", "Germany / Clothing" },
                Captions(Run(mdx), 1));
        }

        [Fact]
        public void DrillDownReplacesTheHierarchysSetByTheChildren()
        {
            const string query = "SELECT {[Measures].[Sales Amount]} ON 0, [Date].[Calendar].[Year].Members * [Product].[Products].[Category].Members ON 1 FROM [Sales]";
            // The row hierarchies are listed in query order, so the evaluator knows Calendar comes
            // before Products.
            var hierarchies = Hierarchies(new List<string> { "[Measures]" }, new List<string> { Calendar, Products });

            var full = new QueryTransform();
            // Full mode puts the year's children in the Calendar part, or keeps the year through
            // Iif when it has none. That part is crossed with the Products part extracted from the
            // original set.
            full.AddAction(new MemberActionDrillDown(Member(AxisType.Rows, Year + "2023]", Calendar), DrillDownMode.Full));
            Assert.Contains("Extract({Iif([Date].[Calendar].[Year].&[2023].Children.Count = 0, [Date].[Calendar].[Year].&[2023], " +
                "[Date].[Calendar].[Year].&[2023].Children)} * Extract([Date].[Calendar].[Year].Members * [Product].[Products].[Category].Members, " +
                "[Product].[Products]), [Date].[Calendar], [Product].[Products]) ON 1",
                new DefaultQueryTransformEvaluator(QueryBuilderKind.Default).ApplyTransform(query, full, hierarchies));

            var withParent = new QueryTransform();
            // Base mode with calculated members keeps 2023 plus its children through
            // AddCalculatedMembers. The expected axis holds only the Calendar set, and no
            // hierarchies are passed to ApplyTransform.
            withParent.AddAction(new MemberActionDrillDown(Member(AxisType.Rows, Year + "2023]", Calendar), DrillDownMode.Base));
            var evaluator = new DefaultQueryTransformEvaluator(QueryBuilderKind.Default) { IncludeCustomCalculationsInDrillDown = true };
            Assert.Contains("ON 0,\n{{[Date].[Calendar].[Year].&[2023]} + {AddCalculatedMembers([Date].[Calendar].[Year].&[2023].Children)}} ON 1",
                evaluator.ApplyTransform(query, withParent));
        }

        [Fact]
        public void PropertySortOfTheSortDialogOrdersTheMembersByThePropertyUnderTheirParents()
        {
            const string query = "SELECT {[Measures].[Sales Amount]} ON 0, [Product].[Products].Members ON 1 FROM [Sales]";
            var transform = new QueryTransform();
            // The dialog's property sort is keyed by hierarchy; here Products is sorted by
            // ListPrice, descending.
            transform.ImportSortDetails(new PivotGridSortDetails
            {
                Rows_SortByProperty = new Dictionary<string, SortByPropertyDescriptor>
                {
                    { Products, new SortByPropertyDescriptor { Property = "ListPrice", Type = SortTypes.Desc } }
                }
            });

            var mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Default).ApplyTransform(query, transform);

            // Order with DESC, not BDESC, keeps the hierarchy: each member stays under its parent,
            // and siblings are ranked by the property.
            Assert.Contains("Order([Product].[Products].Members, [Product].[Products].CurrentMember.Properties(\"ListPrice\", TYPED), DESC) ON 1", mdx);
            Assert.Equal(new[] { "All Products", "Bikes", "Road Bike", "Mountain Bike", "Accessories", "Helmet", "Bottle", "Clothing", "Jersey", "Gloves" },
                Captions(Run(mdx), 1));
        }

        [Fact]
        public void ValueSortOpenedFromAMeasuresCellOrdersByTheTupleThatHoldsTheMeasure()
        {
            const string query = "SELECT [Date].[Calendar].[Year].Members * {[Measures].[Sales Amount], [Measures].[Order Count]} ON 0, " +
                "[Product].[Products].[Category].Members ON 1 FROM [Sales]";
            var transform = new QueryTransform();
            // As the sort dialog files the cell's column tuple: the measure in the tuple, no Measure of its own.
            transform.ImportSortDetails(new PivotGridSortDetails
            {
                Rows_SortByValue = new SortByValueDescriptor
                {
                    Type = SortTypes.Desc,
                    Tuple =
                    {
                        { Calendar, new ShortMemberInfo(Calendar, Year + "2024]", "2024") },
                        { "[Measures]", new ShortMemberInfo("[Measures]", "[Measures].[Order Count]", "Order Count") }
                    }
                }
            });

            var mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Default).ApplyTransform(query, transform);

            // Descending order puts Bikes last, the category with the fewest 2024 orders of the
            // three.
            Assert.Equal(new[] { "Accessories", "Clothing", "Bikes" }, Captions(Run(mdx), 1));
        }

        [Fact]
        public void RotationMovesTheAxesWithTheirActionsAndProperties()
        {
            const string query = "SELECT [Product].[Products].[Category].Members ON COLUMNS, {[Measures].[Sales Amount]} ON ROWS FROM [Sales]";
            // RotateAxes swaps the two axes in the generated query, so the categories end up on
            // axis 1.
            var transform = new QueryTransform { RotateAxes = true };
            // The grid shows the categories on rows; their properties are kept with the layout's columns.
            transform.AddAction(new MemberActionExpand(Member(AxisType.Rows, "[Product].[Products].[Category].&[Bikes]", Products)));
            // In the layout, Products sits on columns before rotation, so its properties are filed
            // under ColumnTransformInfo and move with the axis.
            transform.ColumnTransformInfo.CustomDimensionProperties = new Dictionary<string, List<string>>
            {
                { Products, new List<string> { "[Product].[Products].[Product].[Color]" } }
            };

            var cellSet = Run(new DefaultQueryTransformEvaluator(QueryBuilderKind.Improved).ApplyTransform(query, transform));

            Assert.Equal(new[] { "Sales Amount" }, Captions(cellSet, 0));
            Assert.Equal(new[] { "Bikes", "Mountain Bike", "Road Bike", "Accessories", "Clothing" }, Captions(cellSet, 1));
            // Position 2 is Road Bike, and its Color property, requested through the custom
            // properties, is Red.
            Assert.Equal("Red", cellSet.Axes[1].Positions[2].Members[0].MemberProperties.Find("Color").Value);
        }
    }
}
