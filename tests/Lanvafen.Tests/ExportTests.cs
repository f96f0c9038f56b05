using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using AdomdConnection = Microsoft.AnalysisServices.AdomdClient.AdomdConnection;
using Xunit;

namespace Lanvafen.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Each row of the first sheet as the texts and numbers of its cells.
        /// </summary>
        private static List<string[]> ReadRows(byte[] xlsx, out string sheetName)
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
