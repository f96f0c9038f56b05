/*
 * How an export is handed back: as file content or as a download link.
 */
namespace Lanvafen.Olap.Core.Common
{
    public enum ExcelExportDeliveryKind
    {
        Content,
        Link
    }
}
