/*
 * Parses MDX through MdxDomProvider, prints the tree back to text, and parses that text again. Two
 * trees are compared through Dump, a text form of their shape. The sample queries copy the shapes
 * that the query builders emit. Further asserts pin down how particular constructs land in the
 * tree: WITH items, nested subselects, aliases, empty arguments and property chains. A theory
 * checks that malformed queries raise MdxParseException naming a line and column.
 */
using System.Linq;
using System.Text;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Mdx.Compiler;
using Xunit;

namespace Lanvafen.Tests
{
    public class MdxDomProviderTests
    {
        /// <summary>
        /// Ends with " ON " so that the axis number can follow it in the queries below.
        /// </summary>
        private const string DimensionProperties =
            " DIMENSION PROPERTIES PARENT_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, CUSTOM_ROLLUP, UNARY_OPERATOR, KEY0 ON ";

        /// <summary>
        /// Eleven cell properties, matching the count asserted on the parsed query.
        /// </summary>
        private const string CellProperties =
            "CELL PROPERTIES BACK_COLOR, CELL_ORDINAL, FORE_COLOR, FONT_NAME, FONT_SIZE, FONT_FLAGS, FORMAT_STRING, VALUE, FORMATTED_VALUE, UPDATEABLE, ACTION_TYPE\n";

        // MdxQueryBuilder's default mode: WITH members and sets, subset totals, visual totals, and
        // filter subselects (top, value and label filters) nested in FROM.
        private const string DefaultQuery =
            "WITH \n" +
            "MEMBER [Measures].[Margin] AS [Measures].[Sales] - [Measures].[Cost], FORMAT_STRING = \"#,0.00\", NON_EMPTY_BEHAVIOR = {[Measures].[Sales]} \n" +
            "MEMBER [Date].[Year].[!MEMBER_SUBSET_FILTER_TOTAL_COLS!] AS Aggregate([!SET_SUBSET_FILTER_COLS!]) \n" +
            "SET [!SET_SUBSET_FILTER_COLS!] AS {SUBSET(HIERARCHIZE({[Date].[Year].Members}), 0, 8)} \n" +
            "SET [!SET_SUBSET_FILTER_TOTAL_COLS!] AS {[!SET_SUBSET_FILTER_COLS!], [Date].[Year].[!MEMBER_SUBSET_FILTER_TOTAL_COLS!]} \n" +
            "SELECT \n" +
            "NON EMPTY HIERARCHIZE([!SET_SUBSET_FILTER_TOTAL_COLS!])" + DimensionProperties + "0, \r\n" +
            "VISUALTOTALS(HIERARCHIZE(CrossJoin(HIERARCHIZE({[Geo].[Country].&[DE], [Geo].[Country].&[FR]}), " +
            "CrossJoin([Product].[Category].Levels(0).AllMembers, {[Measures].[Sales], [Measures].[Margin]}))), '* - Total')" +
            DimensionProperties + "1 \n" +
            "FROM \n" +
            "(SELECT ({[Customer].[Type].&[Retail]}, {[Customer].[Type].&[Web]}) on COLUMNS FROM " +
            "(SELECT { TopCount({[Geo].[Country].Members}, 10, [Measures].[Sales])} on COLUMNS\n FROM " +
            "(SELECT { Filter([Product].[Category].Members, ( ([Measures].[Sales] >= 10 AND [Measures].[Sales] <= 2E+20) OR " +
            "(InStr(1, [Product].[Category].CurrentMember.Properties(\"Caption\"), \"O\"\"Neil\") = 0)))} on COLUMNS\n FROM " +
            "(SELECT {Generate([Geo].[Country].Levels(0).Members, TopCount(Filter([Geo].[Country].CurrentMember.Children, " +
            "Not IsEmpty([Measures].[Sales])), 5, [Measures].[Sales]))} on COLUMNS\n FROM " +
            "(SELECT {BottomPercent(Generate([Geo].Levels(0).Members, Descendants( [Geo],,LEAVES)), 20, [Measures].[Sales])} on COLUMNS\n FROM " +
            "[Sales]\nWHERE ([Date].[Year].&[2020])))))) \n" +
            "WHERE ([Date].[Year].&[2020]) \n" +
            CellProperties;

        // The nested mode: member actions written into the axis (drill-down with an alias and
        // EXTRACT, expand through DrillDownMember, collapse through Descendants, HideSelf).
        private const string NestedQuery =
            "SELECT \n" +
            "{[Measures].[Sales]}" + DimensionProperties + "0, \r\n" +
            "NON EMPTY HIERARCHIZE({{DrillDownMember([Geo].[Country].Levels(0).Members * " +
            "{Extract({{[Date].[Year].&[2020]}+{AddCalculatedMembers([Date].[Year].&[2020].Children)}} * " +
            "Extract(HIERARCHIZE({[Date].[Year].Members * [Date].[Quarter].Members}), [Date].[Quarter]), [Date].[Year],[Date].[Quarter])} " +
            "AS [3f2504e0-4f89-11d3-9a0c-0305e82c3301],Hierarchize({([Geo].[Country].&[DE],EXTRACT([3f2504e0-4f89-11d3-9a0c-0305e82c3301], [Date].[Year]))})," +
            "[Geo].[Country], RECURSIVE, INCLUDE_CALC_MEMBERS)} - {([Geo].[Country].&[FR],AddCalculatedMembers(Descendants([Date].[Year].&[2019], , AFTER)))}} * " +
            "Iif([Product].[Category].&[4].Children.Count=0,[Product].[Category].&[4],[Product].[Category].&[4].Children))" +
            DimensionProperties + "1 \n" +
            "FROM \n[Sales] \n" +
            CellProperties;

        // AreaItemWrapperHelper's probe for the hierarchies of named sets.
        private const string ProbeQuery =
            "WITH \n\tMEMBER [Measures].[X] AS [Measures].[Sales] * -2\n\tSET [Top5] AS {TopCount([Geo].[Country].Members, 5, [Measures].[Sales])}" +
            "\nSELECT {} ON 0,\n{} ON 1,\n[Top5] ON 2,\n[Europe] ON 3 FROM [Sales]";

        // PivotEditorMdxGenerator's custom properties query.
        private const string PropertiesQuery =
            " SELECT {} ON 0, {} ON 1,  {[Geo].[Country].&[DE], [Geo].[Country].&[FR]}  DIMENSION PROPERTIES [Geo].[Country].[Population], MEMBER_CAPTION ON 2 FROM [Sales]";

        private static MdxObject Parse(string mdx)
        {
            // A provider is created and disposed for each parse, so no state carries over between
            // calls.
            using (var provider = MdxDomProvider.CreateProvider())
                return provider.ParseMdx(mdx);
        }

        private static string Generate(MdxObject mdxObject)
        {
            using (var provider = MdxDomProvider.CreateProvider())
            {
                var builder = new StringBuilder();
                // Prints with default generator options, appending to the builder.
                provider.GenerateMdxFromDom(mdxObject, builder, new MdxGeneratorOptions());
                return builder.ToString();
            }
        }

        /// <summary>
        /// The tree's shape as text, so two trees can be compared.
        /// </summary>
        private static string Dump(MdxObject o)
        {
            // A missing node prints as "_", so empty arguments such as in Descendants(x, , AFTER)
            // still show up in the shape.
            if (o == null)
                return "_";
            var select = o as MdxSelectStatement;
            if (select != null)
                return "select(with[" + string.Join(" ", select.With.Select(Dump)) + "] axes[" + string.Join(" ", select.Axes.Select(Dump)) +
                       "] from(" + Dump(select.CubeSpecification ?? select.Cube) + ") where(" + Dump(select.Where == null ? null : select.Where.Expression) +
                       ") cell[" + string.Join(" ", select.CellProperties.Select(Dump)) + "])";
            var item = o as MdxWithClauseItem;
            if (item != null)
                return item.GetType().Name + "(" + Dump(item.Name) + " " + Dump(item.Expression) + " " +
                       string.Join(" ", (item as MdxWithMemberItem)?.CalcProperties.Select(p => p.Name + "=" + Dump(p.Expression)) ?? new string[0]) + ")";
            var axis = o as MdxAxis;
            if (axis != null)
                return "axis(" + axis.Name + " " + axis.NonEmpty + " " + Dump(axis.Expression) + " " + string.Join(" ", axis.DimensionProperties.Select(Dump)) + ")";
            var constant = o as MdxConstantExpression;
            if (constant != null)
                return "c:" + constant.Value;
            var reference = o as MdxObjectReferenceExpression;
            if (reference != null)
                return "r:" + reference.UniqueName;
            var tuple = o as MdxTupleExpression;
            if (tuple != null)
                return "(" + string.Join(" ", tuple.Members.Select(Dump)) + ")";
            var set = o as MdxSetExpression;
            if (set != null)
                return "{" + string.Join(" ", set.Elements.Select(Dump)) + "}";
            var function = o as MdxFunctionExpression;
            if (function != null)
                return "f:" + function.Name + "(" + string.Join(" ", function.Arguments.Select(Dump)) + ")";
            var property = o as MdxPropertyExpression;
            if (property != null)
                return "p:" + Dump(property.Target) + "." + property.Name +
                       (property.Arguments == null ? "" : "(" + string.Join(" ", property.Arguments.Select(Dump)) + ")");
            var unary = o as MdxUnaryExpression;
            if (unary != null)
                return "u:" + unary.Operator + "(" + Dump(unary.Operand) + ")";
            // Any node kind not matched above fails this cast, so an unhandled kind throws instead
            // of printing wrongly.
            var binary = (MdxBinaryExpression)o;
            return "b:" + binary.Operator + "(" + Dump(binary.Left) + " " + Dump(binary.Right) + ")";
        }

        [Fact]
        public void QueryBuilderShapes_ParseIntoTrees_AndPrintBackToTheSameTrees()
        {
            foreach (var mdx in new[] { DefaultQuery, NestedQuery, ProbeQuery, PropertiesQuery })
            {
                var parsed = Parse(mdx);
                var printed = Generate(parsed);
                // Trees are compared instead of texts, so differences of spacing or layout in the
                // printed MDX don't matter.
                Assert.Equal(Dump(parsed), Dump(Parse(printed)));
            }

            var query = (MdxSelectStatement)Parse(DefaultQuery);
            Assert.Equal(new[] { "[Measures].[Margin]", "[Date].[Year].[!MEMBER_SUBSET_FILTER_TOTAL_COLS!]", "[!SET_SUBSET_FILTER_COLS!]", "[!SET_SUBSET_FILTER_TOTAL_COLS!]" },
                query.With.Select(w => w.Name.UniqueName));
            Assert.IsType<MdxWithSetItem>(query.With[2]);
            Assert.Equal(new[] { "FORMAT_STRING", "NON_EMPTY_BEHAVIOR" }, ((MdxWithMemberItem)query.With[0]).CalcProperties.Select(p => p.Name));
            // Only axis 0 carries NON EMPTY in DefaultQuery.
            Assert.Equal(new[] { true, false }, query.Axes.Select(a => a.NonEmpty));
            Assert.Equal(5, query.Axes[1].DimensionProperties.Count);
            var visualTotals = (MdxFunctionExpression)query.Axes[1].Expression;
            // A string constant keeps its surrounding quotes in Value.
            Assert.Equal("'* - Total'", ((MdxConstantExpression)visualTotals.Arguments[1]).Value);
            // FROM nests five subselects, one for each SELECT in DefaultQuery's FROM chain. The
            // fifth has no further subselect and names the cube and the inner WHERE.
            var innermost = query.SubSelect.SubSelect.SubSelect.SubSelect.SubSelect;
            Assert.Null(innermost.SubSelect);
            Assert.Equal("[Sales]", innermost.Cube.UniqueName);
            // The inner WHERE's parenthesised member parses as a tuple of one member.
            Assert.Equal("[Date].[Year].&[2020]", ((MdxObjectReferenceExpression)((MdxTupleExpression)innermost.Where.Expression).Members[0]).UniqueName);
            Assert.Equal(11, query.CellProperties.Count);

            var rows = ((MdxSelectStatement)Parse(NestedQuery)).Axes[1].Expression;
            // The outer HIERARCHIZE's only argument is the "*" crossjoin of the member-action set
            // with the Iif.
            var crossJoin = (MdxBinaryExpression)((MdxFunctionExpression)rows).Arguments[0];
            var collapse = (MdxBinaryExpression)((MdxSetExpression)crossJoin.Left).Elements[0];
            Assert.Equal("-", collapse.Operator);
            var drillDown = (MdxFunctionExpression)((MdxSetExpression)collapse.Left).Elements[0];
            // DrillDownMember's first argument is a "*" whose right side is the "AS" alias of the
            // Extract set.
            Assert.Equal("AS", ((MdxBinaryExpression)((MdxBinaryExpression)drillDown.Arguments[0]).Right).Operator);
            // The RECURSIVE flag parses as an object reference in the fourth argument.
            Assert.Equal("RECURSIVE", ((MdxObjectReferenceExpression)drillDown.Arguments[3]).UniqueName);
            var descendants = (MdxFunctionExpression)((MdxFunctionExpression)((MdxTupleExpression)((MdxSetExpression)collapse.Right).Elements[0]).Members[1]).Arguments[0];
            // The empty middle argument of Descendants parses as null.
            Assert.Null(descendants.Arguments[1]);
            var hideSelf = (MdxFunctionExpression)crossJoin.Right;
            // The Iif condition is an "=" whose left side is .Count over .Children over the member
            // reference.
            var count = (MdxPropertyExpression)((MdxBinaryExpression)hideSelf.Arguments[0]).Left;
            var children = (MdxPropertyExpression)count.Target;
            Assert.Equal("Children", children.Name);
            Assert.Equal("[Product].[Category].&[4]", ((MdxObjectReferenceExpression)children.Target).UniqueName);
        }

        [Theory]
        [InlineData("SELECT {[Geo].[Country].Members ON 0 FROM [Sales]", "line 1, column 33", "expected '}' but found 'ON'")]
        [InlineData("SELECT\n{} ON 0,\nHIERARCHIZE([Geo].Members ON 1\nFROM [Sales]", "line 3, column 27", "expected ')'")]
        [InlineData("SELECT {} ON 0 FROM [Sales", "line 1, column 21", "unclosed '['")]
        [InlineData("SELECT {} ON 0 FROM [Sales] WHERE", "line 1, column 34", "expected an expression but found the end")]
        public void MalformedQuery_RaisesAnErrorThatSaysWhere(string mdx, string where, string what)
        {
            var error = Assert.Throws<MdxParseException>(() => Parse(mdx));
            Assert.Contains(where, error.Message);
            Assert.Contains(what, error.Message);
        }
    }
}
