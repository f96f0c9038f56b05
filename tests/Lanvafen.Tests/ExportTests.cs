/*
 * Checks export helpers that work without a server: the SVG drawing of a pivot grid and the choice
 * of Excel number formats. It also holds ReadRows, the xlsx reader that ExportRoutesTests uses on
 * downloaded workbooks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Managers.Svg;
using Lanvafen.Olap.Core.Providers;
using Svg;
using UILibrary.Olap.UITestApplication.Web.Svg;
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
            // The package is opened read-only (false), so the byte array is never written to.
            using (var document = SpreadsheetDocument.Open(new MemoryStream(xlsx), false))
            {
                // Single() makes any workbook with more than one sheet fail the read.
                sheetName = document.WorkbookPart.Workbook.Descendants<Sheet>().Single().Name;
                var sheetId = document.WorkbookPart.Workbook.Descendants<Sheet>().Single().Id;
                // The Sheet element holds only a relationship id. The worksheet part is resolved
                // through it.
                var worksheet = ((WorksheetPart)document.WorkbookPart.GetPartById(sheetId)).Worksheet;
                return worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.CellValue != null ? c.CellValue.Text : c.InnerText).ToArray())
                    .ToList();
            }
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
                // The value is placed inside its cell. x = 2 * 104 - 104 / 12 ≈ 199.3 sits near
                // the right edge of the second column, and y = 2 * 22 + 22 / 1.5 ≈ 58.7 sits
                // inside the third row.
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
            // The format is read from the display text alone. "n/a" yields an empty format, which
            // still counts as valid.
            Assert.Equal(format, ExcelExportUtils.GetNumberFormat(displayValue));
            Assert.True(ExcelExportUtils.IsValidFormat(format));
        }

        [Fact]
        public void ServerNamedFormats_AreNotExcelFormats()
        {
            // A named server format such as "Standard" is rejected, while a pattern of date and
            // time codes is accepted.
            Assert.False(ExcelExportUtils.IsValidFormat("Standard"));
            Assert.True(ExcelExportUtils.IsValidFormat("dd.mm.yyyy hh:mm"));
        }
    }
}
