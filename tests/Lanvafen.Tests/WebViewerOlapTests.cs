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
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Hierarchy = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Hierarchy;
using KpiInfo = Lanvafen.Olap.Core.Metadata.KpiInfo;
using Level = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Level;

namespace Lanvafen.Tests
{
    public class WebViewerOlapTests
    {
        // The metadata of the sample cube, as OlapMetadataProvider.GetCubeMetadata gives it.
        private static CubeDefInfo SampleCube()
        {
            Func<string, string, string[], DimensionInfo> dimension = (name, hierarchy, levels) => new DimensionInfo
            {
                Name = name, Caption = name, UniqueName = "[" + name + "]",
                Hierarchies =
                {
                    new HierarchyInfo
                    {
                        Caption = hierarchy, UniqueName = "[" + name + "].[" + hierarchy + "]", HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy,
                        Levels = levels.Select((l, i) => new LevelInfo { Caption = l, LevelNumber = i + 1, UniqueName = "[" + name + "].[" + hierarchy + "].[" + l + "]", ParentHirerachyId = "[" + name + "].[" + hierarchy + "]" }).ToList()
                    }
                }
            };
            return new CubeDefInfo
            {
                Dimensions =
                {
                    new DimensionInfo { Caption = "Measures", UniqueName = "[Measures]" },
                    dimension("Date", "Calendar", new[] { "Year", "Quarter", "Month" }),
                    dimension("Product", "Products", new[] { "Category", "Product" }),
                },
                Measures =
                {
                    new MeasureInfo { Caption = "Sales Amount", UniqueName = "[Measures].[Sales Amount]", MeasureGroup = "Sales Facts" },
                    new MeasureInfo { Caption = "Order Count", UniqueName = "[Measures].[Order Count]", MeasureGroup = "Sales Facts" },
                },
                Kpis = { new KpiInfo { Name = "Sales Target", Caption = "Sales Target", Custom_KpiValue = "KPIValue(\"Sales Target\")", Custom_KpiGoal = "KPIGoal(\"Sales Target\")" } },
                NamedSets = { new NamedSetInfo { Name = "Bike Products", Caption = "Bike Products", Properties = { new PropertyInfo { Name = "DIMENSIONS", Value = "[Product].[Products], [Date].[Calendar]" } } } },
                MeasureGroups = { new MeasureGroupInfo { Name = "Sales Facts", Caption = "Sales Facts", Measures = { "[Measures].[Sales Amount]", "[Measures].[Order Count]" } } },
            };
        }

        [Fact]
        public void MetadataConverter_GroupsTheSampleCubeAndNumbersItsNodesInOneRun()
        {
            var metadata = MetadataConverter.ToCustom(SampleCube());
            var tree = metadata.TreeMetadata;

            // Measures under their group, by caption; ids run through measures, the KPI and its four
            // indicators, the set, then each dimension before its hierarchy and levels.
            var group = Assert.IsType<MetadataFolder>(tree[0]);
            Assert.Equal(new[] { "Sales Facts", "measureFolder" }, new[] { group.Caption, group.Icon });
            Assert.Equal(new[] { "1 Order Count", "0 Sales Amount" }, group.Children.Cast<Measure>().Select(m => m.Id + " " + m.Caption));
            var kpi = Assert.IsType<Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.KpiInfo>(tree[1]);
            Assert.Equal(new[] { "2", "3 Value KPIValue(\"Sales Target\")", "4 Goal KPIGoal(\"Sales Target\")", "5 Status ", "6 Trend " },
                new[] { kpi.Id }.Concat(kpi.Indicators.Select(i => i.Id + " " + i.KpiType + " " + i.UniqueName)));
            var set = Assert.IsType<SetInfo>(tree[2]);
            Assert.Equal(new[] { "[Product].[Products]", "[Date].[Calendar]" }, set.Dimensions);
            Assert.Equal("7", set.Id);

            var dimensions = tree.Skip(3).Cast<Dimension>().ToList();
            Assert.Equal(new[] { "8 Date", "13 Product" }, dimensions.Select(d => d.Id + " " + d.Caption));
            var calendar = Assert.IsType<Hierarchy>(Assert.Single(dimensions[0].Hierarchies));
            Assert.Equal(new[] { "9", "10 [Date].[Calendar]", "11 [Date].[Calendar]", "12 [Date].[Calendar]" },
                new[] { calendar.Id }.Concat(calendar.Levels.Select(l => l.Id + " " + l.ParentHirerachyId)));
            Assert.Equal("Sales Facts", Assert.Single(metadata.MeasureGroups).Name);
        }

        [Fact]
        public void GetCustomCellSet_PutsParentsFirstAndAddsTheRowAndColumnTotals()
        {
            const string rows = "{[Product].[Products].[Category].&[Bikes].Children, [Product].[Products].[Category].&[Bikes], [Product].[Products].[Category].&[Clothing]}";
            var connection = new AdomdConnection("Data Source=localhost;Catalog=Sample");
            connection.Open();
            var provider = new OlapDataProvider(connection);

            var data = provider.GetCustomCellSet(
                "SELECT [Date].[Calendar].[Year].Members ON 0, " + rows + " ON 1 FROM [Sales] WHERE [Measures].[Sales Amount]",
                null, null, null,
                new AdditionalVisualCalculations { AdditionalVisualCalculationsType.RowTotal, AdditionalVisualCalculationsType.ColumnTotal },
                ClientLocalization.ResourceManager);

            var rowMembers = data.Rows.Positions.Select(p => data.Rows.Members[p.Positions[0].Id]).ToList();
            Assert.Equal(new[] { "Bikes", "Mountain Bike", "Road Bike", "Clothing" }, rowMembers.Select(m => m.Caption));
            Assert.Equal(new[] { "2023", "2024" }, data.Columns.Positions.Select(p => data.Columns.Members[p.Positions[0].Id].Caption));

            // A row's total is its member's value over all periods, so its cells moved with the row.
            var allPeriods = provider.GetAdomdCellSet("SELECT [Date].[Calendar].[All] ON 0, " + rows + " ON 1 FROM [Sales] WHERE [Measures].[Sales Amount]");
            var byMember = allPeriods.Axes[1].Positions.Cast<Position>().Select((p, i) => new { p.Members[0].UniqueName, allPeriods.Cells[i].Value })
                .ToDictionary(x => x.UniqueName, x => Convert.ToDouble(x.Value));
            Assert.Equal(rowMembers.Select(m => (double?)byMember[m.UniqueName]), data.RowTotals);
            Assert.Equal(new[] { 0, 1 }.Select(j => (double?)data.Cells.Values.Sum(r => Convert.ToDouble(r[j]))), data.ColumnTotals);
            Assert.Equal(ClientLocalization.ContextMenu_CalculationRowTotal, data.RowTotalCaption);

            // The client sends the grid back as it got it, for export.
            var back = JsonConvert.DeserializeObject<CellSetData>(JsonConvert.SerializeObject(data));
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
            var items = JsonConvert.DeserializeObject<Layout>("{ 'rows': " + Layout + " }").Rows;

            Assert.Equal(json.Select(j => (string)j["type"]), JArray.FromObject(items).Select(j => (string)j["type"]));
            var stored = XmlSerializationUtility.XmlStr2Obj<List<BaseItemMetadata>>(XmlSerializationUtility.Obj2XmlStr(items));
            Assert.Equal(items.Select(i => i.Type), stored.Select(i => i.Type));

            var filter = ((Hierarchy)stored[0]).Filter;
            Assert.Equal(3, filter.CustomFilter.TopFilter.Count);
            Assert.True(filter.MembersFilter.SelectionNodes[0].Self);
            var levelFilters = Assert.Single(filter.SmartCustomFilter.Levels).Filters;
            Assert.Equal(TopDataFilterTargetType.Percent, Assert.IsType<TopFilter>(levelFilters[0]).FilterTarget);
            var group = Assert.IsType<FilterGroupDescription>(levelFilters[1]);
            Assert.Equal(GroupOperation.NotAnd, group.Operation);
            Assert.Equal(LabelDataFilterType.Contain, Assert.IsType<LabelFilter>(group.Filters[0]).FilterType);
            Assert.Equal(20.0, Assert.IsType<ValueFilter>(group.Filters[1]).Num2);

            // A filter kind or an item type that the converters do not know fails the whole list.
            var unknown = "{ 'level': null, 'filters': [ { 'typeName': 'dateFilter' } ] }";
            Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<LevelFilterDescription>(unknown));
            Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<Layout>("{ 'rows': [ { 'type': 'chart' } ] }"));
        }

        [Fact]
        public void TopDataFilter_ReadsAsKindCountTargetAndMeasure()
        {
            var filter = new TopDataFilter(new Top_FilterWrapper
            {
                FilterType = TopFilterTypes.Bottom, Count = 5, FilterTarget = TopFilterTargetTypes.Percent, MeasureUniqueName = "[Measures].[Order Count]"
            });
            var rm = Lanvafen.AgOlap.Localization.ResourceManager;

            Assert.Equal(
                string.Format("{0} 5 {1} {2} [Measures].[Order Count]", rm.GetString("Filter_Type_Bottom"), (rm.GetString("Filter_Target_Percent") ?? "").ToLower(), rm.GetString("Filter_Label_By")),
                filter.Parse());

            // The scopes of the query designer have no words in the text.
            filter.FilterTarget = TopDataFilterTargetType.AllRows;
            Assert.Throws<NotImplementedException>(() => filter.Parse());
        }
    }
}
