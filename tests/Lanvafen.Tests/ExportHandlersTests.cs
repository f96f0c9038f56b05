/*
 * Runs each export handler in process by wrapping a hand-made SimpleWorkerRequest in an
 * HttpContext. Each handler reads the posted body and query string and writes headers and output
 * that the test reads back. Call builds the request and flushes the response, and Rows checks the
 * attachment header and parses the workbook with the export tests' reader. POST tests cover the
 * grid, layout, drill-through and data-table exports. Follow-up GETs carrying the Set-Cookie value
 * from a POST check that a handler serves the earlier file again; a GET without that cookie gets
 * 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Lanvafen.Analytics.PivotGrid.Server.Handlers;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.ZipLib;
using Xunit;

namespace Lanvafen.Tests
{
    /// <summary>
    /// The .ashx handlers of the client controls, posted to as HandlerManager posts
    /// (?fileName=..., a form content type, the body as it builds it), and opened by a GET.
    /// </summary>
    public class ExportHandlersTests
    {
        /// <summary>A request of the web server: the POST of a body, or a GET with a cookie; it keeps the answer.</summary>
        private class WorkerRequest : SimpleWorkerRequest
        {
            /// <summary>
            /// A null body means GET; the verb, content length and content type all follow from
            /// whether a body was given.
            /// </summary>
            private readonly byte[] _body;
            private readonly string _cookie;
            /// <summary>
            /// Response headers by name; a repeated header keeps its last value.
            /// </summary>
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
            public readonly MemoryStream Output = new MemoryStream();

            /// <summary>
            /// The base writer is TextWriter.Null, so the response bytes are kept only through the
            /// SendResponseFromMemory override into Output.
            /// </summary>
            public WorkerRequest(string page, string query, byte[] body, string cookie)
                : base("/", Path.GetTempPath(), page, query, TextWriter.Null)
            {
                _body = body;
                _cookie = cookie;
            }

            public override string GetHttpVerbName() { return _body != null ? "POST" : "GET"; }
            public override byte[] GetPreloadedEntityBody() { return _body; }
            /// <summary>
            /// The whole body is handed over at once through GetPreloadedEntityBody.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentLength && _body != null)
                    return _body.Length.ToString();
                if (index == HeaderContentType && _body != null)
                    return "application/x-www-form-urlencoded";
                // The cookie goes on any request that was given one, POST or GET; any other header
                // falls back to the base class.
                return index == HeaderCookie ? _cookie : base.GetKnownRequestHeader(index);
            }

            /// <summary>
            /// Known headers are stored under their standard names, such as "Content-Type", which
            /// the tests look up.
            /// </summary>
            public override void SendKnownResponseHeader(int index, string value) { Headers[GetKnownResponseHeaderName(index)] = value; }
            public override void SendUnknownResponseHeader(string name, string value) { Headers[name] = value; }
            public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
        }

        private static WorkerRequest Call(IHttpHandler handler, string query, byte[] body, string cookie = null)
        {
            // The page is named after the handler type, e.g. ExportXLSXHandler.ashx.
            var request = new WorkerRequest(handler.GetType().Name + ".ashx", query, body, cookie);
            var context = new HttpContext(request);
            handler.ProcessRequest(context);
            // Flush pushes headers and body through the Send overrides, so Headers and Output are
            // filled before the test reads them.
            context.Response.Flush();
            return request;
        }

        private static List<string[]> Rows(WorkerRequest answer, string fileName)
        {
            // Content-Disposition must be an attachment with the exact quoted file name from the
            // query string.
            Assert.Equal("attachment; filename=\"" + fileName + "\"", answer.Headers["Content-Disposition"]);
            string sheetName;
            return ExportTests.ReadRows(answer.Output.ToArray(), out sheetName);
        }

        private static ExportOptions PostedGrid()
        {
            // The grid zipped as the client sends it; no connection, so only the posted grid can be exported.
            return new ExportOptions
            {
                Query = PivotGridModelProviderTests.Query, Header = "Sales by year",
                CompressedCellSetDataString = ZipCompressor.CompressAndConvertToBase64String(PivotGridModelProviderTests.Execute().CellSet_Description.Serialize())
            };
        }

        /// <summary>
        /// Raw zipped bytes, not base64, as the drill-through and table handlers receive their
        /// bodies here.
        /// </summary>
        private static byte[] Zipped(object wrapper)
        {
            return ZipCompressor.Compress(XmlSerializationUtility.Obj2XmlStr(wrapper));
        }

        [Fact]
        public void ExportXLSXHandler_AnswersThePostedGridAsAWorkbook_AndItsLinkOpensItUnderTheGivenName()
        {
            var post = Call(new ExportXLSXHandler(), "fileName=PivotTableToExcel.xlsx",
                Encoding.UTF8.GetBytes(XmlSerializationUtility.Obj2XmlStr(PostedGrid())));

            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", post.Headers["Content-Type"].Split(';')[0]);
            var rows = Rows(post, "PivotTableToExcel.xlsx");
            // The header text is the first cell of the third row.
            Assert.Equal("Sales by year", rows[2][0]);
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Bikes", "24000", "17", "18600", "14" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Clothing", "660", "20", "515", "15" }));

            // Only the name=value pair before ';' in the POST's Set-Cookie is sent back. With a
            // new id and another file name, the GET must return the same rows under the new name.
            var open = Call(new ExportXLSXHandler(), "fileName=Sales.xlsx&id=" + Guid.NewGuid(), null, post.Headers["Set-Cookie"].Split(';')[0]);
            Assert.Equal(rows, Rows(open, "Sales.xlsx"));
        }

        [Fact]
        public void ExportInteropHandler_AnswersThePostedGridAsTheLayoutWorkbook()
        {
            var rows = Rows(Call(new ExportInteropHandler(), "fileName=PivotTableLayout.xlsx",
                Encoding.UTF8.GetBytes(XmlSerializationUtility.Obj2XmlStr(PostedGrid()))), "PivotTableLayout.xlsx");
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Road Bike", "18000", "12", "9000", "6" }));
        }

        [Fact]
        public void ExportDrillThroughHandler_AnswersTheZippedCellTupleAndRows()
        {
            var table = new DataTableWrapper();
            table.Columns.Add(new DataTableColumnDefinition { Name = "Amount", Caption = "[Sales Facts].[Sales Amount]" });
            var row = new DataTableRowDefinition();
            row.Cells.Add(new DataTableCellDefinition { ColumnName = "Amount", Value = 4500.0 });
            table.Rows.Add(row);
            var wrapper = new DrillThroughWrapper { CellValue = "4,500.00", DataTableWrapper = table };
            wrapper.TupleDescriptions.Add(new TupleDescription { Hierarchy = "Products", Caption = "Road Bike" });

            var rows = Rows(Call(new ExportDrillThroughHandler(), "fileName=DrillThroughTable.xlsx", Zipped(wrapper)), "DrillThroughTable.xlsx");

            // Expected layout: the cell value, one row per tuple description, an empty row, the
            // column captions, then the values. The value 4500.0 is written as "4500".
            Assert.Equal(new[] { new[] { "4,500.00" }, new[] { "Products", "Road Bike" }, new string[0],
                new[] { "[Sales Facts].[Sales Amount]" }, new[] { "4500" } }, rows);
        }

        [Fact]
        public void ExportDataTableWrapperHandler_AnswersTheZippedTable()
        {
            var table = new DataTableWrapper();
            table.Columns.Add(new DataTableColumnDefinition { Name = "City", Caption = "City" });
            table.Columns.Add(new DataTableColumnDefinition { Name = "Population", Caption = "Population" });
            var row = new DataTableRowDefinition();
            row.Cells.Add(new DataTableCellDefinition { ColumnName = "City", Value = "Berlin" });
            row.Cells.Add(new DataTableCellDefinition { ColumnName = "Population", Value = 3645000 });
            table.Rows.Add(row);

            var rows = Rows(Call(new ExportDataTableWrapperHandler(), "fileName=DataGrid.xlsx", Zipped(table)), "DataGrid.xlsx");

            // Skip(2) passes over the first two rows before the table's caption row.
            Assert.Equal(new[] { new[] { "City", "Population" }, new[] { "Berlin", "3645000" } }, rows.Skip(2));
        }

        [Fact]
        public void AutoOpenFileHandler_KeepsThePostedFile_ForTheNextGetOfTheClient()
        {
            var xml = Encoding.UTF8.GetBytes("<Grid><Row><Cell>Bikes</Cell><Cell Value=\"42600\">42,600.00</Cell></Row></Grid>");
            var post = Call(new AutoOpenFileHandler(), "fileName=PivotTableToXML.xml", xml);

            // The GET gives no file name, yet the answer keeps the POST's name and returns exactly
            // the posted bytes.
            var open = Call(new AutoOpenFileHandler(), "id=" + Guid.NewGuid(), null, post.Headers["Set-Cookie"].Split(';')[0]);

            Assert.Equal("attachment; filename=\"PivotTableToXML.xml\"", open.Headers["Content-Disposition"]);
            Assert.StartsWith("text/xml", open.Headers["Content-Type"]);
            Assert.Equal(xml, open.Output.ToArray());
            // Without the cookie, the handler throws HttpException with code 404.
            Assert.Equal(404, Assert.Throws<HttpException>(() => Call(new AutoOpenFileHandler(), "id=" + Guid.NewGuid(), null, null)).GetHttpCode());
        }
    }
}
