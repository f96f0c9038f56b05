/*
 * Drives the data loader service end to end. Each client action schema is serialized to XML, sent
 * with the action name to PerformOlapServiceAction, and the returned descriptor is deserialized.
 * Perform does this round trip, Content unzips archived answers, and Query reads the first cell of
 * a select so later steps can check values after writes. The tests cover metadata, select,
 * drill-through, writeback transactions, cube actions, Excel export by link and inline, layout
 * storage, cube processing and connection checks against the sample database, along with the error
 * content types returned for bad input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.ZipLib;
using Xunit;

namespace Lanvafen.Tests
{
    /// <summary>
    /// Each action of the client controls' service, sent as they send it (the schema in the
    /// Lanvafen.UILibrary.Olap namespace) to the service class of the site.
    /// </summary>
    public class DataLoaderServiceTests
    {
        /// <summary>
        /// Shared with OlapCoreTests, so every test here talks to the same sample database.
        /// </summary>
        private const string Sample = OlapCoreTests.SampleConnection;
        private const string CategoriesQuery = "SELECT {[Measures].[Sales Amount]} ON 0, [Product].[Products].[Category].Members ON 1 FROM [Sales]";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly DataLoaderService _service = new DataLoaderService();

        /// <summary>
        /// The action travels by its enum name, and the schema is serialized with the namespace the
        /// client controls use. The service therefore parses it as it would a real client request.
        /// </summary>
        private InvokeResultDescriptor Perform(OlapActionTypes action, object schema)
        {
            var answer = _service.PerformOlapServiceAction(action.ToString(), XmlSerializationUtility.Obj2XmlStr(schema, "Lanvafen.UILibrary.Olap"));
            return InvokeResultDescriptor.Deserialize(answer);
        }

        /// <summary>
        /// Archived answers carry a base64 string of zipped text; other answers carry the text
        /// directly.
        /// </summary>
        private static string Content(InvokeResultDescriptor result)
        {
            return result.IsArchive ? ZipCompressor.DecompressFromBase64String(result.Content) : result.Content;
        }

        /// <summary>
        /// Runs a select and reads cell (0,0) as a double. The writeback test uses it to observe
        /// updates, rollbacks and commits.
        /// </summary>
        private double Query(string connection, string mdx)
        {
            var result = Perform(OlapActionTypes.ExecuteQuery, new MdxQueryArgs { Connection = connection, Type = QueryTypes.Select, Query = mdx });
            return Convert.ToDouble(CellSetData.Deserialize(Content(result)).GetCellDescription(0, 0).Value.Value);
        }

        [Fact]
        public void GetMetadata_AnswersTheLevelsOfAHierarchy()
        {
            // GetLevels needs both the dimension and the hierarchy unique names to pick the
            // hierarchy whose levels are returned.
            var result = Perform(OlapActionTypes.GetMetadata, new MetadataQuery
            {
                Connection = Sample, CubeName = "Sales", QueryType = MetadataQueryType.GetLevels,
                DimensionUniqueName = "[Product]", HierarchyUniqueName = "[Product].[Products]"
            });

            Assert.Equal(InvokeContentType.MultidimData, result.ContentType);
            // The levels come back as an XML list of LevelInfo in level order, with the All level
            // first.
            Assert.Equal(new[] { "(All)", "Category", "Product" },
                XmlSerializationUtility.XmlStr2Obj<List<LevelInfo>>(Content(result)).Select(l => l.Name));

            // A cube that the database lacks answers the error.
            var error = Perform(OlapActionTypes.GetMetadata, new MetadataQuery { Connection = Sample, CubeName = "Budget", QueryType = MetadataQueryType.GetCubeMetadata });
            // A cube the database lacks answers Error as the content type, not an exception out of
            // the service.
            Assert.Equal(InvokeContentType.Error, error.ContentType);
        }

        [Fact]
        public void ExecuteQuery_Select_AnswersTheZippedCellSetAndItsSession()
        {
            var result = Perform(OlapActionTypes.ExecuteQuery, new MdxQueryArgs { Connection = Sample, Type = QueryTypes.Select, Query = CategoriesQuery });

            // Select answers come zipped, so Content must unzip them before the cell set can be
            // read.
            Assert.True(result.IsArchive);
            var cellSet = CellSetData.Deserialize(Content(result));
            // Cell (0,0) is the first category row; 42600 is also the starting value in the
            // writeback test and in the exported grid.
            Assert.Equal(42600, Convert.ToDouble(cellSet.GetCellDescription(0, 0).Value.Value));
            // The last '='-separated piece of the echoed connection string must be the catalog
            // name, Sample.
            Assert.Equal("Sample", cellSet.Connection.ConnectionString.Split('=').Last());
            // Single fails if the SessionId header is missing or repeated, so exactly one
            // non-empty session id must be present.
            Assert.False(string.IsNullOrEmpty(result.Headers.Single(h => h.Name == "SessionId").Value));

            // A query without a connection answers the error instead of an empty cell set.
            var error = Perform(OlapActionTypes.ExecuteQuery, new MdxQueryArgs { Type = QueryTypes.Select, Query = CategoriesQuery });
            Assert.Equal(InvokeContentType.Error, error.ContentType);
        }

        [Fact]
        public void ExecuteQuery_DrillThrough_AnswersTheFactRowsOfTheCell()
        {
            var result = Perform(OlapActionTypes.ExecuteQuery, new MdxQueryArgs
            {
                Connection = Sample, Type = QueryTypes.DrillThrough,
                Query = "DRILLTHROUGH SELECT {[Measures].[Sales Amount]} ON 0, {[Product].[Products].[Product].&[Road Bike]} ON 1 FROM [Sales]"
            });

            var table = XmlSerializationUtility.XmlStr2Obj<DataTableWrapper>(Content(result));
            // Drilling through the Road Bike cell returns six fact rows.
            Assert.Equal(6, table.Rows.Count);
        }

        [Fact]
        public void ExecuteQuery_UpdateCommitAndRollback_WriteBackOnTheConnectionsSession()
        {
            // A connection of its own, so that the committed value stays out of the other tests.
            const string connection = Sample + ";Application Name=writeback";
            // Traced values for the Bikes cell: writing 1000 to one leaf tuple gives 43600;
            // rolling back returns 42600; writing 500 and committing leaves 43100.
            const string cell = "SELECT {[Measures].[Sales Amount]} ON 0, {[Product].[Products].[Category].&[Bikes]} ON 1 FROM [Sales]";
            const string update = "UPDATE CUBE [Sales] SET ([Measures].[Sales Amount], [Date].[Calendar].[Month].&[2023-01], " +
                "[Product].[Products].[Product].&[Road Bike], [Geography].[Geography].[City].&[Berlin]) = ";
            // Every call uses the same connection string, so the update, the reads and the
            // transaction commands act on that connection's session.
            Func<QueryTypes, string, InvokeResultDescriptor> execute = (type, mdx) =>
                Perform(OlapActionTypes.ExecuteQuery, new MdxQueryArgs { Connection = connection, Type = type, Query = mdx });

            // The update answers UpdateResult, and its effect shows in the next select on the same
            // connection before any commit.
            Assert.Equal(InvokeContentType.UpdateResult, execute(QueryTypes.Update, update + "1000").ContentType);
            Assert.Equal(43600, Query(connection, cell));
            execute(QueryTypes.RollbackTransaction, "ROLLBACK TRANSACTION");
            Assert.Equal(42600, Query(connection, cell));
            execute(QueryTypes.Update, update + "500");
            execute(QueryTypes.CommitTransaction, "COMMIT TRANSACTION");
            Assert.Equal(43100, Query(connection, cell));

            // After the commit, a further rollback is answered with the AdomdException content
            // type rather than Error.
            var error = execute(QueryTypes.RollbackTransaction, "ROLLBACK TRANSACTION");
            Assert.Equal(InvokeContentType.AdomdException, error.ContentType);
        }

        [Fact]
        public void LoadActions_AnswersTheCubesActionsOfTheCell()
        {
            var result = Perform(OlapActionTypes.LoadActions, new LoadActionsSchema
            {
                Connection = Sample, CubeName = "Sales", TupleString = "([Measures].[Sales Amount], [Product].[Products].[Category].&[Bikes])"
            });

            // Action lists come back as plain XML with content type Unknown, so Content is read
            // without unzipping.
            Assert.Equal(InvokeContentType.Unknown, result.ContentType);
            // The sample cube defines no actions.
            Assert.Empty(XmlSerializationUtility.XmlStr2Obj<List<ActionObj>>(result.Content));
        }

        [Fact]
        public void ExportExcel_AsXmlLink_IsDownloadedByItsKey()
        {
            var result = Perform(OlapActionTypes.ExportExcel, new ExportOptions
            {
                ConnectionId = Sample, Query = CategoriesQuery, ExcelExportKind = ExcelExportKind.Xml,
                DeliveryKind = ExcelExportDeliveryKind.Link, FileName = "sales.xml", Header = "Sales by category",
                Filters = { new ExportFilter { Hierarchy = "Date", Description = "All periods" } }
            });
            // With Link delivery, the result names a Url key instead of carrying the file.
            var export = XmlSerializationUtility.XmlStr2Obj<ExcelExportResult>(result.Content);

            // DownloadFile takes that key and returns the file bytes, loaded here as the XML grid.
            var grid = XDocument.Load(new MemoryStream(_service.DownloadFile(export.Url))).Root;

            Assert.Equal("Sales by category", grid.Element("Header").Value);
            Assert.Equal("Date", grid.Element("Filter").Attribute("Hierarchy").Value);
            // Each Row becomes its array of cell texts. The first row is the header, whose leading
            // corner cell is skipped in the next check.
            var rows = grid.Elements("Row").Select(r => r.Elements("Cell").Select(c => c.Value).ToArray()).ToList();
            Assert.Equal(new[] { "Sales Amount" }, rows[0].Skip(1));
            // The cell text is formatted with a thousands separator and two decimals, while the
            // Value attribute keeps the raw number 42600.
            Assert.Equal(new[] { "Bikes", "42,600.00" }, rows[1]);
            Assert.Equal("42600", grid.Elements("Row").ElementAt(1).Elements("Cell").Last().Attribute("Value").Value);
            // Four Row elements in all, the header row included.
            Assert.Equal(4, rows.Count);
        }

        [Fact]
        public void ExportExcel_OfADrillThrough_AnswersTheWorkbookInline()
        {
            // An empty table with only the cell value is enough for the workbook to contain that
            // value text.
            var wrapper = new DrillThroughWrapper { CellValue = "27,000.00", DataTableWrapper = new DataTableWrapper() };
            var result = Perform(OlapActionTypes.ExportExcel, new DrillThroughtExportOptions
            {
                CompressedCellSetDataString = ZipCompressor.CompressAndConvertToBase64String(XmlSerializationUtility.Obj2XmlStr(wrapper)),
                ExcelExportKind = ExcelExportKind.Xlsx, DeliveryKind = ExcelExportDeliveryKind.Content, FileName = "drill.xlsx"
            });
            var export = XmlSerializationUtility.XmlStr2Obj<ExcelExportResult>(result.Content);

            // Inline xlsx content is base64 of the workbook bytes, wrapped again as a base64 zip.
            // It is unzipped first, then decoded to bytes.
            var bytes = Convert.FromBase64String(ZipCompressor.DecompressFromBase64String(export.ResultContent));
            using (var document = SpreadsheetDocument.Open(new MemoryStream(bytes), false))
            {
                Assert.Contains("27,000.00", document.WorkbookPart.WorksheetParts.Single().Worksheet.InnerText);
            }
            // Inline delivery leaves Url null, unlike the link export.
            Assert.Null(export.Url);
        }

        [Fact]
        public void StorageAction_SavesListsLoadsAndDeletesALayout()
        {
            // A fresh name keeps this layout apart from any other stored layout, including ones
            // left by earlier runs.
            var name = "Layout " + Guid.NewGuid().ToString("N");
            // Every storage action sends the same file description, so Load and Delete find the
            // saved layout by it. Content is null for all actions except Save.
            Func<StorageActionTypes, string, InvokeResultDescriptor> storage = (action, content) =>
                Perform(OlapActionTypes.StorageAction, new StorageActionArgs
                {
                    ActionType = action, ContentType = StorageContentTypes.PivotTable, Content = content,
                    FileDescription = new StorageFileDescription
                    {
                        Description = new ObjectDescription { Name = name },
                        ContentFileName = name + ".content.pivottable"
                    }
                });
            Func<string, IEnumerable<string>> names = xml =>
                XmlSerializationUtility.XmlStr2Obj<List<StorageFileDescription>>(xml).Select(d => d.Description.Name);

            storage(StorageActionTypes.Save, "<MdxLayoutWrapper />");

            // GetList answers an XML list of descriptions; the new layout's name must be among
            // them.
            Assert.Contains(name, names(storage(StorageActionTypes.GetList, null).Content));
            Assert.Equal("<MdxLayoutWrapper />", storage(StorageActionTypes.Load, null).Content);
            // Delete answers the list left after deleting, which must no longer hold the name; a
            // later Load then answers null content.
            Assert.DoesNotContain(name, names(storage(StorageActionTypes.Delete, null).Content));
            Assert.Null(storage(StorageActionTypes.Load, null).Content);
        }

        [Fact]
        public void ProcessCubeAction_ProcessesTheCubeThroughAmoAndTracesIt()
        {
            // The arguments are serialized on their own into SerializedArgs, and only the answer's
            // Content text is returned.
            Func<ProcessCubeActionKind, object, string> process = (kind, args) =>
                Perform(OlapActionTypes.ProcessCubeAction, new ProcessCubeControlAction
                {
                    Connection = Sample, ProcessCubeActionKind = kind, SerializedArgs = XmlSerializationUtility.Obj2XmlStr(args)
                }).Content;

            var error = process(ProcessCubeActionKind.ProcessCube, new ProcessCubeControlActionArgs { ConnectionId = Sample, DatabaseName = "Sample", CubeName = "Sales" });
            var date = process(ProcessCubeActionKind.GetProcessCubeDate, new GetProcessCubeDateArgs { ConnectionId = Sample, DatabaseName = "Sample", CubeName = "Sales", UICultureName = "en-US" });

            // Processing answers empty content when it completes without error.
            Assert.Equal(string.Empty, error);
            // The date is formatted "MM/dd/yyyy HH:mm", so minutes are truncated and now minus it
            // is never negative. It must lie within two minutes, showing the cube was processed by
            // the call just made.
            Assert.InRange(DateTime.Now - DateTime.ParseExact(date, "MM/dd/yyyy HH:mm", CultureInfo.CurrentCulture), TimeSpan.Zero, TimeSpan.FromMinutes(2));
            // The trace read after processing holds the completion message for the Sales cube.
            Assert.Contains("Finished processing the 'Sales' cube.", process(ProcessCubeActionKind.GetTrace, null));
        }

        [Fact]
        public void CheckConnectionString_AnswersTheConnectionOrTheError()
        {
            // A working connection string is echoed back unchanged as the content.
            Assert.Equal(Sample, Perform(OlapActionTypes.CheckConnectionString, new OlapActionBase { Connection = Sample }).Content);

            var error = Perform(OlapActionTypes.CheckConnectionString, new OlapActionBase { Connection = "Data Source=localhost;Catalog=None" });
            Assert.Equal(InvokeContentType.Error, error.ContentType);
            // The error content names the missing catalog, here None.
            Assert.Contains("'None' does not exist", error.Content);
        }
    }
}
