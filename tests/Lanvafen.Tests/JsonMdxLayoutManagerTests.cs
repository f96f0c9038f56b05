/*
 * Takes a JSON layout of the form the client sends, turns it into an MdxLayoutWrapper the way the
 * OLAP service does, and round-trips that through XML serialization. The assertions run on the
 * deserialized copy. They therefore check both the conversion from JSON and that each area item
 * keeps its concrete wrapper type and settings through the stored form.
 */
using System.Linq;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Newtonsoft.Json;
using Xunit;

namespace Lanvafen.Tests
{
    public class JsonMdxLayoutManagerTests
    {
        /// <summary>
        /// Only the members filter is in use, and the later asserts read only its FilterSet.
        /// Json.NET accepts the single-quoted JSON.
        /// </summary>
        private const string Filter = "{'IsUsed': true, 'MembersFilter': {'IsUsed': true, 'FilterSet': '{[Date].[Calendar].[Year].&[2024]}'}, " +
            "'Filter': {'IsUsed': false, 'CurrentFilter': 0, 'TopFilter': {'FilterType': 0, 'Count': 10, 'FilterTarget': 0, 'MeasureUniqueName': null}, " +
            "'ValueFilter': {'FilterType': 0, 'Num1': 0, 'Num2': 0, 'MeasureUniqueName': null}, " +
            "'LabelFilter': {'FilterType': 0, 'Text1': null, 'Text2': null, 'LevelPropertyName': null}}}";

        /// <summary>
        /// Data holds a measure given by UniqueName and a calculated member given only by Name. The
        /// Columns item with AreaItemType 2 is asserted to come back as a Values wrapper, and
        /// MethodAllocation 1 as Weighted.
        /// </summary>
        private const string Layout = "{'CubeName': 'Sales', 'SubCubeGlobal': null, 'HeaderXamlTextGrid': 'Header', 'FooterXamlTextGrid': null, " +
            "'DesignerSetting': {'SubsetCount': 0, 'UseVisualTotals': false, 'GenerateCustomCalculated': false, 'HideEmptyColumns': true, " +
            "'HideEmptyRows': true, 'IncludeAllMembers': false, 'LoadQueryState': false, " +
            "'WriteBackSetting': {'MethodAllocation': 1, 'ValueAllocate': 0, 'WeighExpression': '[Measures].[Order Count]'}}, " +
            "'Rows': [{'UniqueName': '[Date].[Calendar]', 'Caption': 'Calendar', 'HierarchyUniqueName': '[Date].[Calendar]', 'CompositeFilter': " + Filter + "}], " +
            "'Columns': [{'AreaItemType': 2, 'Caption': 'Values'}], " +
            "'Data': [{'UniqueName': '[Measures].[Sales Amount]', 'Caption': 'Sales Amount'}, {'Name': '[Measures].[Calculated Average]', 'Caption': 'Average'}], " +
            "'Filters': [], " +
            "'CalculatedMembers': [{'Name': '[Measures].[Calculated Average]', 'Expression': '[Measures].[Sales Amount] / [Measures].[Order Count]', " +
            "'FormatString': '#,##0.00', 'BackColor': {'A': 255, 'R': 255, 'G': 0, 'B': 0}, 'ForeColor': {'A': 255, 'R': 0, 'G': 0, 'B': 0}}], " +
            "'CalculatedNamedSets': [], 'CustomCellsConditions': []}";

        [Fact]
        public void JsonLayoutBecomesAStoredLayout()
        {
            // As the OLAP service turns the client's JSON layout into the stored (XML) one.
            var body = new JsonMdxLayoutManager().GenerateMdxLayoutBody(JsonConvert.DeserializeObject(Layout));
            // Each area list and calculated list goes through the manager's static builders,
            // because the body holds them in its own shapes.
            var layout = new MdxLayoutWrapper
            {
                CubeName = body.CubeName,
                DesignerSetting = body.DesignerSetting,
                HeaderXamlTextGrid = body.HeaderXamlTextGrid,
                Rows = JsonMdxLayoutManager.BuildAreaWrappers(body.AreaWrappersRows),
                Columns = JsonMdxLayoutManager.BuildAreaWrappers(body.AreaWrappersColumns),
                Filters = JsonMdxLayoutManager.BuildAreaWrappers(body.AreaWrappersFilter),
                Data = JsonMdxLayoutManager.BuildAreaWrappers(body.AreaWrappersData),
                CalculatedMembers = JsonMdxLayoutManager.BuildListCalcMemberInfo(body.CalculatedMembers),
                CalculatedNamedSets = JsonMdxLayoutManager.BuildListCalculatedNamedSetInfo(body.CalculatedNamedSets)
            };
            // Serializing to XML and reading it back makes every assert below run on what a stored
            // layout would load.
            var stored = XmlSerializationUtility.XmlStr2Obj<MdxLayoutWrapper>(XmlSerializationUtility.Obj2XmlStr(layout));

            // The row item carries a UniqueName and a HierarchyUniqueName and comes back as a
            // hierarchy item with its filter set intact.
            var rows = Assert.IsType<Hierarchy_AreaItemWrapper>(stored.Rows.Single());
            Assert.Equal("[Date].[Calendar]", rows.UniqueName);
            Assert.Equal("{[Date].[Calendar].[Year].&[2024]}", rows.CompositeFilter.MembersFilter.FilterSet);
            Assert.IsType<Values_AreaItemWrapper>(stored.Columns.Single());
            Assert.Equal("[Measures].[Sales Amount]", Assert.IsType<Measure_AreaItemWrapper>(stored.Data[0]).UniqueName);
            Assert.Equal("[Measures].[Calculated Average]", Assert.IsType<CalculatedMember_AreaItemWrapper>(stored.Data[1]).Name);
            Assert.Equal(AreaItemWrapperType.CalculatedMember_AreaItemWrapper, stored.Data[1].AreaItemType);
            // The script is the expression followed by FORMAT_STRING, BACK_COLOR and FORE_COLOR.
            // The red back colour (A 255, R 255, G 0, B 0) is written as 255 and the black fore
            // colour as 0.
            Assert.Equal("[Measures].[Sales Amount] / [Measures].[Order Count], FORMAT_STRING = \"#,##0.00\", BACK_COLOR = 255, FORE_COLOR = 0",
                stored.CalculatedMembers.Single().GetScript());
            Assert.True(stored.DesignerSetting.HideEmptyRows);
            Assert.Equal(WritebackMethodAllocationType.Weighted, stored.DesignerSetting.WriteBackSetting.MethodAllocation);
            Assert.Equal("[Measures].[Order Count]", stored.DesignerSetting.WriteBackSetting.WeighExpression);
        }
    }
}
