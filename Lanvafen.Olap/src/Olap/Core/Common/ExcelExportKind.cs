/*
 * The file format an export writes: an XLSX workbook or XML.
 */
namespace Lanvafen.Olap.Core.Common
{
    public enum ExcelExportKind
    {
        Xlsx,
        Xml
    }
}
