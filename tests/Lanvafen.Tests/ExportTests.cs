using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Managers.Svg;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using Svg;
using UILibrary.Olap.UITestApplication.Web.Svg;
using AdomdConnection = Microsoft.AnalysisServices.AdomdClient.AdomdConnection;
using Xunit;

namespace Lanvafen.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Each row of the first sheet as the texts and numbers of its cells.
        /// </summary>
        internal static List<string[]> ReadRows(byte[] xlsx, out string sheetName)
        {
            using (var document = SpreadsheetDocument.Open(new MemoryStream(xlsx), false))
            {
                sheetName = document.WorkbookPart.Workbook.Descendants<Sheet>().Single().Name;
                var sheetId = document.WorkbookPart.Workbook.Descendants<Sheet>().Single().Id;
                var worksheet = ((WorksheetPart)document.WorkbookPart.GetPartById(sheetId)).Worksheet;
                return worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.CellValue != null ? c.CellValue.Text : c.InnerText).ToArray())
                    .ToList();
            }
        }

        [Fact]
        public void XlsxExport_WritesTheSumsOfTheGrid()
        {
            var bytes = new XlsxOpenXmlExportManager().Export(PivotGridModelProviderTests.Execute(), new ExportOptions { Header = "Sales by year" });

            string sheetName;
            var rows = ReadRows(bytes, out sheetName);

            Assert.Equal("Sales", sheetName);
            Assert.Contains(rows, r => r.FirstOrDefault() == "Sales by year");
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Bikes", "24000", "17", "18600", "14" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "       Mountain Bike", "6000", "5", "9600", "8" }));
            Assert.Contains(rows, r => r.SequenceEqual(new[] { "Clothing", "660", "20", "515", "15" }));
        }

        [Fact]
        public void DrillThroughRows_AreExportedUnderTheCellAndItsTuple()
        {
            const string connectionString = "Data Source=localhost;Catalog=Sample";
            var connection = new AdomdConnection(connectionString);
            connection.Open();
            var sessionId = string.Empty;
            var table = new DefaultQueryExecuter(new ConnectionInfo("sales", connectionString), connection).ExecuteReader(
                "DRILLTHROUGH SELECT {[Measures].[Sales Amount]} ON 0, {[Product].[Products].[Product].&[Road Bike]} ON 1 FROM [Sales]", ref sessionId);
            var wrapper = new DrillThroughWrapper
            {
                CellValue = "27,000.00",
                TupleDescriptions = { new TupleDescription { Hierarchy = "Products", Caption = "Road Bike" } },
                DataTableWrapper = DataTableHelper.Create(table)
            };

            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                new DrillThroughExportManager().ExportToExcel(stream, wrapper);
                bytes = stream.ToArray();
            }
            string sheetName;
            var rows = ReadRows(bytes, out sheetName);

            Assert.Equal(connection.SessionID, sessionId);
            Assert.Equal(new[] { "27,000.00" }, rows[0]);
            Assert.Equal(new[] { "Products", "Road Bike" }, rows[1]);
            Assert.Equal(table.Columns.Count, rows[3].Length);
            Assert.Equal(6, rows.Count - 4);
            Assert.Equal(27000, rows.Skip(4).Sum(r => double.Parse(r[Array.IndexOf(rows[3], "[Sales Facts].[Sales Amount]")], System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void PivotGrid_DrawnAsSvg_HasACellForEachHeaderAndValue()
        {
            using (var provider = new PivotGridModelProvider(PivotGridModelProviderTests.Execute(), false))
            {
                var svg = new SvgBuilder(new PivotGridOptions()).GenerateSvgDocument(provider);

                // Two header rows over four rows, one header column beside four values, in cells of 104 x 22.
                Assert.Equal(new[] { 5 * 104f, 6 * 22f }, new[] { svg.Width.Value, svg.Height.Value });
                var texts = svg.Descendants().OfType<SvgText>().ToList();
                Assert.Subset(new HashSet<string>(texts.Select(t => t.Text)), new HashSet<string> { "Product.Products", "2023", "Sales Amount", "Mountain Bike" });
                var value = texts.Single(t => t.Text == "24,000.00");
                Assert.Equal(new[] { 2 * 104 - 104 / 12f, 2 * 22 + 22 / 1.5f }, new[] { value.X[0].Value, value.Y[0].Value });
                using (var bitmap = svg.Draw())
                    Assert.Equal(new System.Drawing.Size(520, 132), bitmap.Size);
            }
        }

        [Theory]
        [InlineData("$1,234.50", "\"$\"#,##0.00")]
        [InlineData("3 600,5", "#,##0.0")]
        [InlineData("1,234,567", "#,##0")]
        [InlineData("12.50%", "0.00%")]
        [InlineData("n/a", "")]
        public void NumberFormat_FollowsTheFormattedValue(string displayValue, string format)
        {
            Assert.Equal(format, ExcelExportUtils.GetNumberFormat(displayValue));
            Assert.True(ExcelExportUtils.IsValidFormat(format));
        }

        [Fact]
        public void ServerNamedFormats_AreNotExcelFormats()
        {
            Assert.False(ExcelExportUtils.IsValidFormat("Standard"));
            Assert.True(ExcelExportUtils.IsValidFormat("dd.mm.yyyy hh:mm"));
        }
    }
}
