using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.PivotEditor;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class PivotEditorScriptTests
    {
        private class Providers : ISlicerProvider, IParamsProvider
        {
            public Providers()
            {
                Slicer = new Collection<MdxSliceItem>();
                Params = new Dictionary<string, string>();
            }

            public ICollection<MdxSliceItem> Slicer { get; private set; }

            public IDictionary<string, string> Params { get; private set; }
        }

        private static AxisData Axis(string hierarchy, params string[] members)
        {
            var axis = new AxisData();
            for (int i = 0; i < members.Length; i++)
            {
                axis.Members.Add(i, new MemberData { UniqueName = members[i], HierarchyUniqueName = hierarchy });
                var position = new PositionData();
                position.Members.Add(new PositionMemberData(i));
                axis.Positions.Add(position);
            }
            return axis;
        }

        /// <summary>
        /// Two measures on columns by two years on rows.
        /// </summary>
        private static CellSetData Layout()
        {
            return new CellSetData(new[]
            {
                Axis("[Measures]", "[Measures].[Sales Amount]", "[Measures].[Order Count]"),
                Axis("[Date].[Calendar]", "[Date].[Calendar].[Year].&[2023]", "[Date].[Calendar].[Year].&[2024]"),
            }, null, new CellData[0]);
        }

        private static string Text(string script)
        {
            return script.Replace("\r\n", "\n");
        }

        [Fact]
        public void PivotEditor_MdxGenerator_AsksForTheLayoutsAxesWithCalculatedMembersSubCubeAndSlicer()
        {
            var providers = new Providers();
            providers.Slicer.Add(new MdxSliceItem { MemberUniqueName = "[Geography].[Country].&[France]", HierarchyUniqueName = "[Geography].[Country]" });
            var generator = new MdxGenerator("Sales", new SubSelectProvider("SELECT {[Product].[Products].[Category].&[Bikes]} ON 0 FROM [Sales]"), providers,
                new[] { new CalculatedMemberDesign { Name = "[Measures].[Margin]", Expression = "[Measures].[Sales Amount] * 0.1" } }, null);

            const string Properties = " DIMENSION PROPERTIES PARENT_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, CUSTOM_ROLLUP, UNARY_OPERATOR, KEY0";
            Assert.Equal(
                "WITH\nMEMBER [Measures].[Margin] AS [Measures].[Sales Amount] * 0.1\nSELECT\n" +
                "{([Measures].[Sales Amount]), ([Measures].[Order Count])}" + Properties + " ON 0,\n" +
                "{([Date].[Calendar].[Year].&[2023]), ([Date].[Calendar].[Year].&[2024])}" + Properties + " ON 1\n" +
                "FROM (SELECT\n{[Product].[Products].[Category].&[Bikes]} ON 0\nFROM [Sales])\n" +
                "WHERE ([Geography].[Country].&[France])\n" +
                "CELL PROPERTIES BACK_COLOR, FORE_COLOR, FONT_NAME, FONT_SIZE, FONT_FLAGS, FORMAT_STRING, VALUE, FORMATTED_VALUE, UPDATEABLE, ACTION_TYPE, CELL_ORDINAL",
                Text(generator.GetMdxForCells(Layout(), null)));
        }

        [Fact]
        public void PivotEditor_UpdateScript_WritesTheChangedCellsTuple_PlainOrThroughTheTemplate()
        {
            var providers = new Providers();
            // Order Count (column 1) of 2024 (row 1): ordinal 1 + 1 * 2.
            var cell = new CellData(Layout(), 3, new CellValueData(14, "14", null) { CanUpdateOverride = true });
            var clause = UpdateClause.CreateDeleteClauses(new[] { cell }).Single();
            clause.NewValue = "15,5";

            Assert.Equal("UPDATE CUBE [Sales] SET\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024])=15.5\n",
                Text(new UpdateSource("[Sales]", providers, providers, null).GenerateTemplateUpdateScript(new[] { clause })));

            // The slicer's members join the tuple, and fill the template's hierarchy variables as the
            // parameters fill theirs.
            providers.Slicer.Add(new MdxSliceItem { MemberUniqueName = "[Geography].[Country].&[France]", HierarchyUniqueName = "[Geography].[Country]" });
            providers.Params.Add("weight", "[Measures].[Order Count]");
            Assert.Equal("UPDATE CUBE [Sales] SET\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024], [Geography].[Country].&[France])=15.5\n",
                Text(new UpdateSource("[Sales]", providers, providers, null).GenerateTemplateUpdateScript(new[] { clause })));
            var template = "([Measures].[Order Count], <%[Date].[Calendar]%>, <%[Geography].[Country]%>) = <%newValue%> USE_WEIGHTED_ALLOCATION BY <%weight%> / <%oldValue%>";
            Assert.Equal("UPDATE CUBE [Sales] SET \n\n([Measures].[Order Count], [Date].[Calendar].[Year].&[2024], [Geography].[Country].&[France]) = 15.5 USE_WEIGHTED_ALLOCATION BY [Measures].[Order Count] / 14\n",
                Text(new UpdateSource("[Sales]", providers, providers, template).GenerateTemplateUpdateScript(new[] { clause })));
        }
    }
}
