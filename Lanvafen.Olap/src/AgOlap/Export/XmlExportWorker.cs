/*
 * Builds the full pivot grid model from the cell set provider and writes it as indented XML into
 * memory, returning the bytes. The document is one PivotTable root carrying the cube name, then
 * the Header lines, one Filter element per active filter, the Row and Cell grid, and the Footer
 * lines. Each table slot becomes exactly one Cell element, left empty when none of the three cases
 * applies, so every Row holds the same number of Cells as the table has columns.
 */
using System.IO;
using System.Text;
using System.Xml;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Providers;

namespace Lanvafen.AgOlap.Export
{
    /// <summary>
    /// Writes the grid as plain XML: the header lines, the active filters, one Row per row of the
    /// pivot table (header rows first, the row captions in the first one) with one Cell per
    /// column, and the footer lines. A data cell carries its value as an attribute and its
    /// formatted value as text.
    /// </summary>
    public class XmlExportWorker : IExportExcelWorker
    {
        public byte[] Export(CellSetDataProvider cellSetDataProvider, ExportOptions exportOptions)
        {
            // The provider and the stream are both disposed on leaving the block, so the model and
            // the bytes must be taken out inside it.
            using (var provider = new PivotGridModelProvider(cellSetDataProvider, true, null))
            using (var stream = new MemoryStream())
            {
                var pivotGridModel = provider.GetFullPivotGrid();
                var table = pivotGridModel.PivotTable;
                // UTF8Encoding(false) leaves out the byte-order mark, so the returned bytes start
                // directly with the XML declaration.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("PivotTable");
                    writer.WriteAttributeString("Cube", cellSetDataProvider.CellSet_Description.CubeName);
                    WriteLines(writer, "Header", exportOptions.Header);
                    foreach (var filter in exportOptions.Filters)
                    {
                        writer.WriteStartElement("Filter");
                        writer.WriteAttributeString("Hierarchy", filter.Hierarchy);
                        writer.WriteString(filter.Description);
                        writer.WriteEndElement();
                    }
                    for (int row = 0; row < table.GetLength(0); row++)
                    {
                        writer.WriteStartElement("Row");
                        for (int col = 0; col < table.GetLength(1); col++)
                        {
                            writer.WriteStartElement("Cell");
                            var member = table[row, col] as RowColMember;
                            var data = table[row, col] as DataCellMember;
                            // A member that IsEmpty falls through to the checks below, so an empty
                            // header slot in the top-left corner can still receive a row caption.
                            if (member != null && !member.IsEmpty)
                            {
                                writer.WriteString(member.Caption);
                            }
                            else if (data != null)
                            {
                                // The Value attribute is left out when the raw value is null, so
                                // such a cell carries only its formatted text.
                                if (data.Value != null)
                                    writer.WriteAttributeString("Value", data.Value);
                                writer.WriteString(data.DisplayValue);
                            }
                            else if (row == 0 && col < pivotGridModel.FixedColumnSize && pivotGridModel.FixedRowSize > 0)
                            {
                                writer.WriteString(provider.ListCaptions[col]);
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    WriteLines(writer, "Footer", exportOptions.Footer);
                    writer.WriteEndElement();
                }
                // The bytes are read after the writer's using block has ended, because disposing
                // the writer flushes its buffered output into the stream; read inside it, the
                // array could be incomplete.
                return stream.ToArray();
            }
        }

        private static void WriteLines(XmlWriter writer, string name, string text)
        {
            // Null or empty text writes no elements at all.
            if (string.IsNullOrEmpty(text))
                return;
            // Splitting is on '\n' only and blank lines are skipped, so "A\n\nB" gives two
            // elements, A and B.
            foreach (var line in text.Split('\n'))
            {
                if (line.Length > 0)
                    writer.WriteElementString(name, line);
            }
        }
    }
}
