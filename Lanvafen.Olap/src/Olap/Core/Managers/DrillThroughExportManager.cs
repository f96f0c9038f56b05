/*
 * Fills an xlsx in the caller's stream: a template package is written into it, reopened for
 * editing, and rows are appended in order to the first worksheet's sheet data. Each value becomes
 * a numeric or an inline-string cell by ExcelExportUtils.GetTypeForExcel.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// Writes the rows under a drilled-through cell into an xlsx: the cell's value in A1, a row
    /// for each member of its tuple (hierarchy, caption), an empty row, then the table: the
    /// column captions and a row for each row of data, numbers as numbers.
    /// </summary>
    public class DrillThroughExportManager
    {
        public void ExportToExcel(MemoryStream stream, DrillThroughWrapper wrapper)
        {
            new OpenXmlExportTemplate().CreatePackage(stream);
            // Back to the start, so Open reads the package from its first byte.
            stream.Seek(0, SeekOrigin.Begin);
            using (var document = SpreadsheetDocument.Open(stream, true))
            {
                var worksheetPart = document.WorkbookPart.WorksheetParts.First();
                var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

                sheetData.AppendChild(TextRow(wrapper.CellValue));
                foreach (var tuple in wrapper.TupleDescriptions)
                    sheetData.AppendChild(TextRow(tuple.Hierarchy, tuple.Caption));
                sheetData.AppendChild(new Row());

                var table = wrapper.DataTableWrapper ?? new DataTableWrapper();
                // A column without a caption is headed by its name.
                sheetData.AppendChild(TextRow(table.Columns.Select(c => c.Caption ?? c.Name).ToArray()));
                foreach (var dataRow in table.Rows)
                {
                    var row = new Row();
                    foreach (var column in table.Columns)
                    {
                        // Cells are matched by column name, not by position, so every row follows
                        // the header's column order; a missing cell gives an empty text cell.
                        var cell = dataRow.Cells.FirstOrDefault(c => c.ColumnName == column.Name);
                        row.AppendChild(ValueCell(cell == null ? null : cell.Value));
                    }
                    sheetData.AppendChild(row);
                }
                // Writes the changed worksheet into its part; disposing the document then saves
                // the package into the stream.
                worksheetPart.Worksheet.Save();
            }
        }

        private static Row TextRow(params string[] texts)
        {
            return new Row(texts.Select(ValueCell));
        }

        private static Cell ValueCell(object value)
        {
            // Invariant culture keeps "." as the decimal point that xlsx needs: 1234.5m gives
            // "1234.5" under any culture.
            if (value != null && ExcelExportUtils.GetTypeForExcel(value) == "Number")
                return new Cell(new CellValue(((System.IFormattable)value).ToString(null, CultureInfo.InvariantCulture))) { DataType = CellValues.Number };
            // Everything else, dates included, is text; null is empty text.
            return new Cell(new InlineString(new Text(value == null ? string.Empty : value.ToString()))) { DataType = CellValues.InlineString };
        }
    }
}
