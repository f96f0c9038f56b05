/*
 * Calls OlapDataService the way a library caller would, against the Sample cube. The tests convert
 * layouts between JSON, XML and MDX, drill down a member, build pivot grid models that are kept
 * and cut to a range, read metadata, actions and an Excel export, and check database and cube
 * names. xUnit creates a new instance for each test, so each test gets its own service and
 * connection pool. The pivot grid test creates its own temporary directory and deletes it at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Web.Olap;
using Lanvafen.ZipLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvafen.Tests
{
    /// <summary>
    /// OlapDataService's calls for a caller of the library, grouped by what they give.
    /// </summary>
    public class OlapDataServiceTests
    {
        private const string Sample = OlapCoreTests.SampleConnection;
        private const string YearsQuery = "SELECT {[Measures].[Sales Amount]} ON 0, [Date].[Calendar].[Year].Members ON 1 FROM [Sales]";
        /// <summary>
        /// Json.NET accepts the single-quoted names. The Rows item gives no AreaItemType and comes
        /// back as a hierarchy wrapper, while the Columns item's AreaItemType 2 comes back as the
        /// Values wrapper.
        /// </summary>
        private const string JsonLayout = "{'CubeName': 'Sales', 'SubCubeGlobal': null, 'HeaderXamlTextGrid': null, 'FooterXamlTextGrid': null, " +
            "'DesignerSetting': {'SubsetCount': 0, 'UseVisualTotals': false, 'GenerateCustomCalculated': false, 'HideEmptyColumns': true, " +
            "'HideEmptyRows': true, 'IncludeAllMembers': false, 'LoadQueryState': false}, " +
            "'Rows': [{'UniqueName': '[Date].[Calendar]', 'Caption': 'Calendar', 'HierarchyUniqueName': '[Date].[Calendar]'}], " +
            "'Columns': [{'AreaItemType': 2, 'Caption': 'Values'}], 'Data': [{'UniqueName': '[Measures].[Sales Amount]', 'Caption': 'Sales Amount'}], " +
            "'Filters': [], 'CalculatedMembers': [], 'CalculatedNamedSets': [], 'CustomCellsConditions': []}";

        /// <summary>
        /// The resolver is set at construction, so every call below can turn the connection strings
        /// it is given into connections.
        /// </summary>
        private readonly OlapDataService _service = new OlapDataService(false, new AdomdConnectionPool()) { Resolver = new ConnectionStringResolver() };

        [Fact]
        public void Layouts_TurnBetweenJsonAndXml_AndIntoMdx()
        {
            var xml = _service.GenerateMdxLayoutFromJsonLayout(JsonLayout);
            var layout = XmlSerializationUtility.XmlStr2Obj<MdxLayoutWrapper>(xml);
            var json = JObject.Parse(_service.GenerateJsonLayoutFromMdxLayout(xml));
            // The body names each area item's wrapper type explicitly, unlike the untyped JSON
            // handed to RunGeneratorMdx.
            var body = JsonConvert.SerializeObject(new MdxLayoutBody
            {
                CubeName = "Sales",
                AreaWrappersRows = new List<MdxItemWrapper> { new MdxItemWrapper { UniqueName = "[Product].[Products]", AreaItemType = AreaItemWrapperType.Hierarchy_AreaItemWrapper } },
                AreaWrappersData = new List<MdxItemWrapper> { new MdxItemWrapper { UniqueName = "[Measures].[Order Count]", AreaItemType = AreaItemWrapperType.Measure_AreaItemWrapper } }
            });
            // This JSON names the cube under 'Cube' and lists area wrappers without a type.
            var generated = _service.RunGeneratorMdx("{'Cube': 'Sales', 'AreaWrappersRows': [{'UniqueName': '[Geography].[Geography]'}], 'AreaWrappersColumns': [], " +
                "'AreaWrappersData': [{'UniqueName': '[Measures].[Sales Amount]'}], 'AreaWrappersFilter': []}");

            Assert.Equal("[Date].[Calendar]", Assert.IsType<Hierarchy_AreaItemWrapper>(layout.Rows.Single()).UniqueName);
            Assert.IsType<Values_AreaItemWrapper>(layout.Columns.Single());
            Assert.Equal("Sales", (string)json["CubeName"]);
            Assert.Equal("[Measures].[Sales Amount]", (string)json["Data"][0]["UniqueName"]);
            var mdx = _service.GenerateMdxQuery(body);
            Assert.Contains("{[Measures].[Order Count]} DIMENSION PROPERTIES", mdx);
            // A hierarchy placed on rows is expanded from its Levels(0) members, once for the
            // typed body and once for the generated query.
            Assert.Contains("HIERARCHIZE(HIERARCHIZE([Product].[Products].Levels(0).Members))", mdx);
            Assert.Contains("HIERARCHIZE(HIERARCHIZE([Geography].[Geography].Levels(0).Members))", generated);
            Assert.Contains("[Sales]", generated);
        }

        [Fact]
        public void DrillDownMember_ExpandsTheMemberInTheQuery()
        {
            // The 1 passed after the member JSON is the rows axis that YearsQuery puts the years
            // on.
            var mdx = _service.DrillDownMember(YearsQuery,
                "{'UniqueName': '[Date].[Calendar].[Year].&[2024]', 'HierarchyUniqueName': '[Date].[Calendar]', 'LevelName': 'Year', 'LevelDepth': 1}",
                1, MemberActionType.Expand);

            // Expanding 2024 adds its four quarters directly after it and leaves 2023 unexpanded.
            Assert.Equal(new[] { "2023", "2024", "Q1 2024", "Q2 2024", "Q3 2024", "Q4 2024" },
                DefaultQueryTransformEvaluatorTests.Captions(DefaultQueryTransformEvaluatorTests.Run(mdx), 1));
        }

        [Fact]
        public void PivotGridModels_AreBuiltFromTheQuery_AndKeptForTheUser()
        {
            // The query schema is the MdxQueryArgs object serialised to XML under the
            // "Lanvafen.UILibrary.Olap" namespace.
            var schema = XmlSerializationUtility.Obj2XmlStr(new MdxQueryArgs { Connection = Sample }, "Lanvafen.UILibrary.Olap");
            // A directory with a fresh GUID in its name keeps this run's kept models apart from
            // other runs.
            var upgPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upg-" + Guid.NewGuid().ToString("N"))).FullName;

            var full = JsonConvert.DeserializeObject<PivotGridModel>(_service.GeneratePivotGridModel(true, false, DataReorganizationTypes.MergeHeader, schema, YearsQuery, null, null, "user", upgPath));
            // Kept in upgPath: read back from there, not run again.
            var kept = _service.GeneratePivotGridModel(false, false, DataReorganizationTypes.MergeHeader, schema, YearsQuery, null, null, "user", upgPath);
            // The range 1, 2, 1, 2 cuts the model down to one cell and one row member: row 1 of
            // the full model, 2024 with 19,631.00.
            var ranged = JObject.Parse(_service.GenerateRangedPivotGridModel(true, false, DataReorganizationTypes.MergeHeader, schema, YearsQuery, 1, 2, 1, 2, null, null, "user", upgPath));

            // Cells are indexed [row, column]. The full model has 2023 in row 0 and 2024 in row 1,
            // with the one measure in column 0.
            Assert.Equal(new[] { "25,040.00", "19,631.00" }, new[] { full.cellsData[0, 0].DisplayValue, full.cellsData[1, 0].DisplayValue });
            Assert.Equal("2024", full.rowsMembers[1, 0].Caption);
            Assert.Equal("19,631.00", JsonConvert.DeserializeObject<PivotGridModel>(kept).cellsData[1, 0].DisplayValue);
            Assert.Equal("19,631.00", (string)ranged["cellsData"].Single()["DisplayValue"]);
            Assert.Equal("2024", (string)ranged["rowsMembers"].Single()["Caption"]);
            // Directory.Delete without recursion throws on a directory that isn't empty, so the
            // clear has to come first and leave upgPath empty.
            _service.ClearCacheUniversalPivotGrid();
            Directory.Delete(upgPath);
        }

        [Fact]
        public void MetadataActionsAndExport_AreAnsweredForTheCube()
        {
            var metadata = XmlSerializationUtility.XmlStr2Obj<CubeDefInfo>(_service.GetCubeMetadata(
                new MetadataQuery { Connection = Sample, CubeName = "Sales", QueryType = MetadataQueryType.GetCubeMetadata }));
            var actions = InvokeResultDescriptor.Deserialize(_service.GetActions(XmlSerializationUtility.Obj2XmlStr(
                new LoadActionsSchema { Connection = Sample, CubeName = "Sales", TupleString = "([Measures].[Sales Amount])" })));
            var export = _service.ExportExcel(new ExportOptions { ConnectionId = Sample, Query = YearsQuery, ExcelExportKind = ExcelExportKind.Xml, FileName = "years.xml" });
            // The export content is unpacked in two steps: decompressing gives Base64 text, and
            // decoding that gives the XML document's bytes.
            var grid = XDocument.Load(new MemoryStream(Convert.FromBase64String(ZipCompressor.DecompressFromBase64String(export.ResultContent)))).Root;

            Assert.Equal(new[] { "Measures", "Date", "Product", "Geography" }, metadata.Dimensions.Select(d => d.Name));
            Assert.Equal(InvokeContentType.Unknown, actions.ContentType);
            Assert.Equal("years.xml", export.FileName);
            // The last Row holds the 2024 year caption and its formatted Sales Amount, in that
            // order.
            Assert.Equal(new[] { "2024", "19,631.00" }, grid.Elements("Row").Last().Elements("Cell").Select(c => c.Value));
        }

        [Fact]
        public void CubeProcessing_ChecksTheDatabaseAndTheCube()
        {
            // With null as the second argument, the name checked is the Catalog from the
            // connection string.
            Assert.Equal("Sample", _service.CheckDataBaseName(Sample, null));
            Assert.True(_service.CanProcessCube(Sample, "Sample", "Sales"));
            Assert.False(_service.CanProcessCube(Sample, "Sample", "None"));
        }
    }
}
