/*
 * Exercises the OLAP core's data types without the web layer. A layout holding one of each area
 * item and filter kind is round-tripped through XML and JSON, and a calculated member is turned
 * into its MDX script. A zipped result descriptor is serialised and read back, a three-axis cell
 * set is looked up by coordinates, and the pivot editor's design query is narrowed. Two tests hand
 * MDX to DefaultQueryTransformEvaluatorTests.Run and check the cell set it returns.
 * SampleConnection is also shared with the data service tests.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Common.Utilities.ColorBrush;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.PivotEditor;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.ZipLib;
using Newtonsoft.Json;
using Xunit;

namespace Lanvafen.Tests
{
    public class OlapCoreTests
    {
        /// <summary>
        /// Shared by the data service tests, so changing it moves both test classes to another
        /// catalog.
        /// </summary>
        internal const string SampleConnection = "Data Source=localhost;Catalog=Sample";

        [Fact]
        public void MdxLayoutWrapper_WithEveryWrapperKind_SurvivesXmlAndJson()
        {
            // The filter tree puts a logical OR inside a level filter. Deserialisation therefore
            // has to rebuild the right concrete filter class at each depth, and the assertion
            // after the XML round trip walks down to the innermost Label filter to check that.
            var levelFilter = new LevelFilter_FilterWrapper { Level = new LevelInfo { UniqueName = "[Product].[Products].[Product]", LevelNumber = 2 } };
            levelFilter.Filters.Add(new Top_FilterWrapper { FilterType = TopFilterTypes.Bottom, Count = 3, FilterTarget = TopFilterTargetTypes.Percent, MeasureUniqueName = "[Measures].[Order Count]" });
            levelFilter.Filters.Add(new LogicalOperation_FilterWrapper
            {
                Operation = OperationTypes.Or,
                Filters =
                {
                    new Value_FilterWrapper { FilterType = ValueFilterTypes.Between, Num1 = 1, Num2 = 5, MeasureUniqueName = "[Measures].[Sales Amount]" },
                    new Label_FilterWrapper { FilterType = LabelFilterTypes.BeginWith, Text1 = "B", LevelPropertyName = "Caption" }
                }
            });
            var hierarchy = new Hierarchy_AreaItemWrapper { UniqueName = "[Product].[Products]", Caption = "Products" };
            hierarchy.CompositeFilter.IsUsed = true;
            hierarchy.CompositeFilter.Filters.Add(levelFilter);
            hierarchy.CompositeFilter.Filter.CurrentFilter = FilterFamilyTypes.Label;
            hierarchy.CompositeFilter.MembersFilter.SelectedInfo.Add(new MemberChoiceSettings(new MemberData { UniqueName = "[Product].[Products].&[Bikes]" }, SelectStates.Selected_Self));
            // The same member object goes both into the Data area and into CalculatedMembers, so
            // it is serialised twice within one graph.
            var member = new CalcMemberInfo { Name = "[Measures].[Double]", Expression = "[Measures].[Sales Amount] * 2", BackColor = new Color(255, 1, 2, 3), Order = 1 };
            var layout = new MdxLayoutWrapper { Id = Guid.NewGuid(), LayoutName = "Page", CubeName = "Sales" };
            layout.DesignerSetting.WriteBackSetting.MethodAllocation = WritebackMethodAllocationType.Weighted;
            layout.Rows.Add(hierarchy);
            layout.Rows.Add(new Level_AreaItemWrapper { UniqueName = "[Date].[Calendar].[Year]", HierarchyUniqueName = "[Date].[Calendar]" });
            layout.Columns.Add(new Values_AreaItemWrapper());
            layout.Columns.Add(new NamedSet_AreaItemWrapper { Name = "Top Products", Expression = "{}" });
            layout.Columns.Add(new CalculatedNamedSet_AreaItemWrapper(new CalculatedNamedSetInfo { Name = "[Set]" }));
            layout.Data.Add(new Measure_AreaItemWrapper(new MeasureInfo { UniqueName = "[Measures].[Sales Amount]" }));
            layout.Data.Add(new Kpi_AreaItemWrapper { Type = KpiControlType.KpiGoal, Custom_KpiGoal = "KPIGoal(\"Sales\")" });
            layout.Data.Add(new CalculatedMember_AreaItemWrapper(member));
            layout.CalculatedMembers.Add(member);

            var xml = XmlSerializationUtility.Obj2XmlStr(layout);
            var fromXml = XmlSerializationUtility.XmlStr2Obj<MdxLayoutWrapper>(xml);
            // Comparing the re-serialised XML with the first string checks that every field
            // written survives the trip, without writing an equality check for each wrapper class.
            Assert.Equal(xml, XmlSerializationUtility.Obj2XmlStr(fromXml));
            Assert.IsType<Label_FilterWrapper>(((LogicalOperation_FilterWrapper)((Hierarchy_AreaItemWrapper)fromXml.Rows[0]).CompositeFilter.Filters[0].Filters[1]).Filters[1]);
            // The Kpi wrapper was built with KpiGoal, and the test expects it to read back as Goal
            // after the XML round trip.
            Assert.Equal(KpiControlType.Goal, ((Kpi_AreaItemWrapper)fromXml.Data[1]).Type);

            // With TypeNameHandling.Auto, Json.NET writes a $type entry wherever the runtime type
            // differs from the declared one. That is how the area item and filter lists get their
            // subclasses back.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            var fromJson = JsonConvert.DeserializeObject<MdxLayoutWrapper>(JsonConvert.SerializeObject(layout, settings), settings);
            // The JSON copy is checked by turning it into XML as well, so both formats have to
            // carry the same fields.
            Assert.Equal(xml, XmlSerializationUtility.Obj2XmlStr(fromJson));
        }

        [Fact]
        public void CalcMemberInfo_GetScript_WritesTheExpressionAndTheCellPropertiesThatAreSet()
        {
            var member = new CalcMemberInfo
            {
                Expression = "[Measures].[Sales Amount] * 2",
                FormatString = "#,0.00 \"EUR\"",
                NonEmptyBehavior = { "[Measures].[Sales Amount]", "[Measures].[Order Count]" },
                BackColor = new Color(255, 0x10, 0x20, 0x30),
                ForeColor = Color.FromInt(0x0000FF)
            };

            // The format string's inner quotes are doubled inside the quoted value. BACK_COLOR
            // packs the colour as blue*65536 + green*256 + red: 0x30*65536 + 0x20*256 + 0x10 =
            // 3145728 + 8192 + 16 = 3153936.
            Assert.Equal("[Measures].[Sales Amount] * 2, FORMAT_STRING = \"#,0.00 \"\"EUR\"\"\", " +
                "NON_EMPTY_BEHAVIOR = {[Measures].[Sales Amount], [Measures].[Order Count]}, BACK_COLOR = 3153936, FORE_COLOR = 255",
                member.GetScript());
            // With no Expression the script is empty, and a FormatString that is set still isn't
            // written.
            Assert.Equal(string.Empty, new CalcMemberInfo { FormatString = "#" }.GetScript());
        }

        [Fact]
        public void InvokeResultDescriptor_KeepsArchivedContentAndHeaders()
        {
            // The content is zipped and Base64-encoded before it goes in, and IsArchive marks it
            // as packed that way. The Cyrillic text checks that non-ASCII characters survive both
            // steps.
            var descriptor = new InvokeResultDescriptor(ZipCompressor.CompressAndConvertToBase64String("<csd>Привет</csd>"), InvokeContentType.MultidimData)
            {
                IsArchive = true
            };
            descriptor.Headers.Add(new Header("SessionId", "42"));

            var read = InvokeResultDescriptor.Deserialize(InvokeResultDescriptor.Serialize(descriptor));

            Assert.True(read.IsArchive);
            Assert.Equal(InvokeContentType.MultidimData, read.ContentType);
            Assert.Equal("42", read.Headers["SessionId"].Value);
            // Looking up a header name that was never added gives null rather than throwing.
            Assert.Null(read.Headers["ConnectionId"]);
            Assert.Equal("<csd>Привет</csd>", ZipCompressor.DecompressFromBase64String(read.Content));
            // Reading the descriptor's XML as a different type gives null instead of an exception.
            Assert.Null(XmlSerializationUtility.XmlStr2Obj<ExportOptions>(InvokeResultDescriptor.Serialize(descriptor)));
        }

        [Fact]
        public void CellSetData_OfThreeAxes_FindsCellsByCoordinatesAndSurvivesSerialisation()
        {
            // Three axes give 2 measures × 2 years × 3 categories = 12 cells.
            var cellSet = new CellSetData(DefaultQueryTransformEvaluatorTests.Run(
                "SELECT {[Measures].[Sales Amount], [Measures].[Order Count]} ON 0, " +
                "{[Date].[Calendar].[Year].Members} ON 1, {[Product].[Products].[Category].Members} ON 2 FROM [Sales]"))
            {
                Connection = new ConnectionInfo("c1", SampleConnection)
            };
            var read = CellSetData.Deserialize(cellSet.Serialize());

            // The same checks run on the live cell set and on its deserialised copy, so
            // serialisation has to keep the cells, the axes and their member tables.
            foreach (var data in new[] { cellSet, read })
            {
                Assert.Equal(2 * 2 * 3, data.Cells.Count);
                // Order Count (axis 0: 1) of 2024 (axis 1: 1) for Bikes (axis 2: 0): ordinal 1 + 1 * 2 + 0 * 4.
                var cell = data.GetCellDescription(1, 1, 0);
                Assert.Equal(3, cell.CellOrdinal);
                Assert.Equal(14, Convert.ToInt32(cell.Value.Value));
                Assert.Equal(1, data.GetAxis0_Coord(cell.CellOrdinal));
                Assert.Equal(1, data.GetAxis1_Coord(cell.CellOrdinal));
                // Axis 0 has only positions 0 and 1, so coordinate 2 finds no cell and the ordinal
                // comes back as -1.
                Assert.Equal(-1, data.GetCellDescription(2, 0, 0).CellOrdinal);
                // Position members hold an Id that indexes into the axis's own Members list, where
                // the caption is kept.
                Assert.Equal("Bikes", data.Axes[2].Members[data.Axes[2].Positions[0].Members[0].Id].Caption);
            }
            Assert.Equal("Sales", read.CubeName);
        }

        [Fact]
        public void PivotEditorMdxGenerator_NarrowsTheDesignQueryToTheSubCubeAndTheSlicer()
        {
            // The sub-cube keeps only Bikes and the slicer fixes 2024, so the design query should
            // return a single Sales Amount.
            var generator = new PivotEditorMdxGenerator(new PivotEditorQueryData
            {
                CubeName = "Sales",
                ColumnMdxSelect = "{[Measures].[Sales Amount]}",
                SubCubeMdxSelect = "SELECT {[Product].[Products].[Category].&[Bikes]} ON 0 FROM [Sales]",
                Slicer = new List<MdxSliceItem> { new MdxSliceItem { MemberUniqueName = "[Date].[Calendar].[Year].&[2024]" } }
            });

            var mdx = generator.GetMdxDesignColumns();

            Assert.Contains("FROM (SELECT", mdx);
            var cellSet = DefaultQueryTransformEvaluatorTests.Run(mdx);
            // 18600 is Bikes' 2024 Sales Amount, the same figure the pivot grid tests read for
            // that row and year.
            Assert.Equal(18600.0, Convert.ToDouble(cellSet.Cells[0].Value));
        }
    }
}
