/*
 * Exercises the api/export routes end to end through WebApiHost against the sample cube. A grid or
 * drill-through table is first fetched from the api/olap routes, then posted to an export route,
 * which answers a file id as JSON. That id is then fed to api/export/download to fetch the file's
 * bytes. The chart routes take an SVG string and answer the converted image or PDF bytes directly.
 * Every call reads the whole response body before asserting, so a failing route's message shows up
 * in the test output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvafen.Tests
{
    /// <summary>The routes of api/export, called as Web API calls them, on the sample cube.</summary>
    public class ExportRoutesTests
    {
        /// <summary>
        /// The sample cube's connection string. It goes in the body of each api/olap call that
        /// feeds an export.
        /// </summary>
        private const string Connection = "Data Source=localhost;Catalog=Sample";

        public ExportRoutesTests()
        {
            // Gives code that reads HttpContext.Current a request to find, with the temp folder as
            // its physical directory. xUnit builds a new instance for each test, so each test
            // starts with a fresh context.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "api", null, new StringWriter()));
        }

        /// <summary>A POST of the body as JSON, or a GET without one.</summary>
        private static HttpResponseMessage Send(string url, object body = null)
        {
            // A null body sends no content. Any other body is serialized to JSON by the Web API
            // formatter.
            return WebApiHost.Send(url, body == null ? null : new ObjectContent<object>(body, new JsonMediaTypeFormatter()));
        }

        private static byte[] Bytes(string url, object body = null)
        {
            var response = Send(url, body);
            // The body is read before the status check, so a failed call's assert message carries
            // the server's error text.
            var bytes = response.Content.ReadAsByteArrayAsync().Result;
            Assert.True(response.IsSuccessStatusCode, url + ": " + Encoding.UTF8.GetString(bytes));
            return bytes;
        }

        private static JToken Call(string url, object body)
        {
            // The export routes answer a bare JSON string, so callers cast the parsed token to
            // string to get the file id.
            return JToken.Parse(Encoding.UTF8.GetString(Bytes(url, body)));
        }

        internal static byte[] Download(string fileId)
        {
            // Fetches the bytes stored under an id that an export route returned.
            return Bytes("api/export/download/" + fileId);
        }

        [Fact]
        public void Grid_ExportedToExcelAndXml_IsDownloadedByItsIdWithItsSums()
        {
            // Years go on columns and product categories on rows, so each grid row is a category
            // followed by its yearly sums.
            var grid = Call("api/olap/select", new { connection = Connection,
                query = "SELECT [Date].[Calendar].[Year].Members ON 0, [Product].[Products].[Category].Members ON 1 FROM [Sales] WHERE [Measures].[Sales Amount]" });
            // The filter descriptions are key/value pairs. They are expected as a two-cell row in
            // the sheet.
            var export = new { captionPage = "Sales", headerText = "Sales by year", cellSetData = grid,
                descriptionActiveFilters = new[] { new KeyValuePair<string, string>("Geography", "All countries") } };

            string sheetName;
            // The export answers an id, not the file, so the workbook is fetched by downloading
            // that id.
            var rows = ExportTests.ReadRows(Download((string)Call("api/export/excel", export)), out sheetName);
            Assert.Contains(rows, r => r.Take(2).SequenceEqual(new[] { "Geography", "All countries" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Products", "2023", "2024" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Bikes", "24000", "18600" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Clothing", "660", "515" }));

            var xml = XDocument.Load(new MemoryStream(Download((string)Call("api/export/xml", export)))).Root;
            Assert.Equal("Sales by year", xml.Element("Header").Value);
            // Row elements in the XML carry the formatted values as cell text. The second Row is
            // Bikes.
            Assert.Equal(new[] { "Bikes", "24,000.00", "18,600.00" }, xml.Elements("Row").ElementAt(1).Elements("Cell").Select(c => c.Value));
            // The last row is Clothing and its last cell is 2024. Its Value attribute holds the
            // raw number, 515, not the formatted text.
            Assert.Equal("515", xml.Elements("Row").Last().Elements("Cell").Last().Attribute("Value").Value);

            // A date value is written as the ISO text of a date cell.
            grid["cells"]["values"][0][0] = "2024-01-02T00:00:00";
            // This second export sends no header text or filters. Only the changed first cell,
            // Bikes in 2023, is checked.
            rows = ExportTests.ReadRows(Download((string)Call("api/export/excel", new { captionPage = "Sales", cellSetData = grid })), out sheetName);
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Bikes", "2024-01-02T00:00:00", "18600" }));
        }

        [Fact]
        public void DrillThroughRows_ExportedToExcel_AreDownloadedUnderTheCellAndItsTuple()
        {
            var table = Call("api/olap/selectDrillThroughQuery", new { connection = Connection,
                query = "DRILLTHROUGH SELECT {[Measures].[Sales Amount]} ON 0, {[Product].[Products].[Product].&[Road Bike]} ON 1 FROM [Sales]" });
            // The drill-through table travels as JSON text in dataString, next to the clicked
            // cell's value and its tuple.
            var id = (string)Call("api/export/exportDrillthroughData", new { cellValue = "27,000.00",
                tuples = new[] { new { hierarchyCaption = "Products", memberCaption = "Road Bike" } }, dataString = table.ToString() });

            string sheetName;
            var rows = ExportTests.ReadRows(Download(id), out sheetName);
            // The sheet starts with the cell value on row 0 and its tuple as caption pairs on row
            // 1. Column headers are on row 3 and data rows begin at row 4.
            Assert.Equal(new[] { "27,000.00" }, rows[0]);
            Assert.Equal(new[] { "Products", "Road Bike" }, rows[1]);
            var amount = Array.IndexOf(rows[3], "[Sales Facts].[Sales Amount]");
            // The amount column is found by its header. Its rows must add up to the 27,000 of the
            // drilled cell.
            Assert.Equal(27000, rows.Skip(4).Sum(r => double.Parse(r[amount], CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void Download_OfAnIdTheStorageNoLongerHolds_Fails()
        {
            // An expired file's entry is removed by the storage's cleanup; its id is then unknown.
            Assert.Equal(HttpStatusCode.InternalServerError, Send("api/export/download/" + Guid.NewGuid()).StatusCode);
        }

        [Fact]
        public void Chart_ConvertedToPng_HasTheSvgsSize_AndToPdf_HoldsItAcrossTheLandscapePage()
        {
            const string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='400' height='200'><rect x='10' y='10' width='180' height='120' fill='#3366cc'/></svg>";

            // The SVG is posted as a plain string body.
            using (var png = new Bitmap(new MemoryStream(Bytes("api/export/convertToPng", svg))))
            {
                // The PNG keeps the SVG's 400 x 200 size. Point (50, 50) lies inside the
                // rectangle, which spans 10..190 by 10..130, so it has the fill colour.
                Assert.Equal(new Size(400, 200), png.Size);
                Assert.Equal(Color.FromArgb(0x33, 0x66, 0xCC).ToArgb(), png.GetPixel(50, 50).ToArgb());
            }

            // Decoding as ASCII is enough to search the PDF's plain-text markers.
            var pdf = Encoding.ASCII.GetString(Bytes("api/export/convertToPdf", svg));
            Assert.StartsWith("%PDF", pdf);
            // The chart drawn 2000 pixels wide onto a landscape A4-wide page cut to the chart's ratio.
            Assert.Contains("/MediaBox[0 0 842 441]", pdf);
            Assert.Contains("/Subtype/Image", pdf);
            // The embedded image is 2000 x 1000, which is the 400 x 200 chart scaled by 5 so its
            // ratio stays 2:1.
            Assert.Contains("/Width 2000/Height 1000", pdf);
        }
    }
}
