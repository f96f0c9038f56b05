/*
 * Tests the web viewer's OLAP layer against a local Analysis Services Sample catalog and the
 * client's JSON model. The cell set test checks that the provider orders members and that the grid
 * survives a JSON round trip. The layout test reads every area item type through the JSON
 * converters, stores the items as XML and checks that their types and filter values survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Analytics.PivotGrid.Resource.AdditionallyClient;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Hierarchy = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Hierarchy;

namespace Lanvafen.Tests
{
    public class WebViewerOlapTests
    {
        [Fact]
        public void GetCustomCellSet_PutsParentsFirstAndSurvivesJson()
        {
            // One open connection is reused for both queries in this test.
            var connection = new AdomdConnection("Data Source=localhost;Catalog=Sample");
            connection.Open();

            var data = new OlapDataProvider(connection).GetCustomCellSet("SELECT [Date].[Calendar].[Year].Members ON 0, " +
                "{[Product].[Products].[Category].&[Bikes].Children, [Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Clothing]} ON 1 " +
                "FROM [Sales] WHERE [Measures].[Sales Amount]", null, null, null, null, ClientLocalization.ResourceManager);

            // Each position's first tuple entry holds an id that indexes the axis's Members to
            // find the member.
            var rowMembers = data.Rows.Positions.Select(p => data.Rows.Members[p.Positions[0].Id]).ToList();
            Assert.Equal(new[] { "Bikes", "Mountain Bike", "Road Bike", "Clothing" }, rowMembers.Select(m => m.Caption));
            Assert.Equal(new[] { "2023", "2024" }, data.Columns.Positions.Select(p => data.Columns.Members[p.Positions[0].Id].Caption));

            // On a cross-joined axis each category's year comes before all four of its quarters.
            var crossJoined = new OlapDataProvider(connection).GetCustomCellSet("SELECT {[Measures].[Sales Amount]} ON 0, " +
                "CrossJoin({[Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Clothing]}, " +
                "{[Date].[Calendar].[Year].&[2023].Children, [Date].[Calendar].[Year].&[2023]}) ON 1 FROM [Sales]", null, null, null, null, ClientLocalization.ResourceManager);
            // Positions[1] is the date member of each tuple. For each of the two categories, 2023
            // moves ahead of its four quarters, giving 2 × 5 = 10 rows.
            Assert.Equal(new[] { "2023", "Q1 2023", "Q2 2023", "Q3 2023", "Q4 2023", "2023", "Q1 2023", "Q2 2023", "Q3 2023", "Q4 2023" },
                crossJoined.Rows.Positions.Select(p => crossJoined.Rows.Members[p.Positions[1].Id].Caption));

            // The client sends the grid back as it got it, for export.
            var back = JsonConvert.DeserializeObject<CellSetData>(JsonConvert.SerializeObject(data));
            // The round trip has to keep both the member order and the cell display values.
            Assert.Equal(rowMembers.Select(m => m.Caption), back.Rows.Positions.Select(p => back.Rows.Members[p.Positions[0].Id].Caption));
            Assert.Equal(data.Cells.DisplayValues, back.Cells.DisplayValues);
        }

        // Every item type of a layout area, as the client sends it; the hierarchy's smart filter
        // holds every filter kind.
        private const string Layout = @"[
            { 'type': 'hierarchy', 'uniqueName': '[Product].[Products]', 'filter': {
                'customFilter': { 'isUsed': true, 'currentDataFilter': 2, 'topFilter': { 'filterType': 0, 'count': 3, 'filterTarget': 0, 'measureUniqueName': '[Measures].[Sales Amount]' } },
                'membersFilter': { 'isUsed': true, 'set': '{[Product].[Products].[Category].&[Bikes]}', 'selectionNodes': [ { 'uniqueName': '[Product].[Products].[Category].&[Bikes]', 'selectedSelf': true, 'childNodes': [] } ] },
                'smartCustomFilter': { 'isUsed': true, 'filterTreeDescription': [ { 'level': { 'type': 'level', 'uniqueName': '[Product].[Products].[Product]' }, 'filters': [
                    { 'typeName': 'topFilter', 'filterType': 1, 'count': 2, 'filterTarget': 1, 'measureUniqueName': '[Measures].[Order Count]' },
                    { 'typeName': 'filterGroup', 'operation': 2, 'filters': [
                        { 'typeName': 'labelFilter', 'filterType': 14, 'text1': 'Bike', 'levelPropertyName': 'Caption' },
                        { 'typeName': 'valueFilter', 'filterType': 6, 'num1': 10, 'num2': 20, 'measureUniqueName': '[Measures].[Sales Amount]' } ] } ] } ] } } },
            { 'type': 'level', 'uniqueName': '[Date].[Calendar].[Year]', 'parentHirerachyId': '[Date].[Calendar]' },
            { 'type': 'measure', 'uniqueName': '[Measures].[Sales Amount]' },
            { 'type': 'namedSet', 'name': 'Bike Products' },
            { 'type': 'kpiItem', 'uniqueName': 'KPIValue(""Sales Target"")', 'kpiType': 1 },
            { 'type': 'calculatedMember', 'name': '[Measures].[Margin]' },
            { 'type': 'calculatedNamedSet', 'name': '[Top Bikes]' },
            { 'type': 'values' } ]";

        [Fact]
        public void LayoutItems_KeepTheirTypeAndFiltersThroughJsonAndPageXml()
        {
            var json = JArray.Parse(Layout);
            // The array is wrapped as the rows of a Layout, so the converters pick each item's
            // class from its "type".
            var items = JsonConvert.DeserializeObject<Layout>("{ 'rows': " + Layout + " }").Rows;

            // Writing the items back to JSON gives the same type strings, in the same order.
            Assert.Equal(json.Select(j => (string)j["type"]), JArray.FromObject(items).Select(j => (string)j["type"]));
            // The XML round trip goes through the base item type, yet each item must keep its
            // concrete type.
            var stored = XmlSerializationUtility.XmlStr2Obj<List<BaseItemMetadata>>(XmlSerializationUtility.Obj2XmlStr(items));
            Assert.Equal(items.Select(i => i.Type), stored.Select(i => i.Type));

            // stored[0] is the hierarchy item, the only one that carries filters.
            var filter = ((Hierarchy)stored[0]).Filter;
            Assert.Equal(3, filter.CustomFilter.TopFilter.Count);
            // The JSON "selectedSelf" flag arrives as Self.
            Assert.True(filter.MembersFilter.SelectionNodes[0].Self);
            var levelFilters = Assert.Single(filter.SmartCustomFilter.Levels).Filters;
            // In the JSON, filterTarget 1 reads as Percent, operation 2 as NotAnd, filterType 14
            // as Contain, and num2 20 as 20.0.
            Assert.Equal(TopDataFilterTargetType.Percent, Assert.IsType<TopFilter>(levelFilters[0]).FilterTarget);
            var group = Assert.IsType<FilterGroupDescription>(levelFilters[1]);
            Assert.Equal(GroupOperation.NotAnd, group.Operation);
            Assert.Equal(LabelDataFilterType.Contain, Assert.IsType<LabelFilter>(group.Filters[0]).FilterType);
            Assert.Equal(20.0, Assert.IsType<ValueFilter>(group.Filters[1]).Num2);

            // A filter kind or an item type that the converters do not know fails the whole list.
            var unknown = "{ 'level': null, 'filters': [ { 'typeName': 'dateFilter' } ] }";
            // The unknown filter name "dateFilter" and the unknown item type "chart" both throw
            // InvalidOperationException, so nothing is partly read.
            Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<LevelFilterDescription>(unknown));
            Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<Layout>("{ 'rows': [ { 'type': 'chart' } ] }"));
        }
    }
}
