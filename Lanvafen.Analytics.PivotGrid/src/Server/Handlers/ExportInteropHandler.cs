namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// ExportInteropHandler.ashx: the same export as ExportXLSXHandler, which the client posts for
    /// the grid's layout workbook (PivotTableLayout.xlsx); its link, kept under this handler's own
    /// cookie, opens the layout apart from the last ExportXLSXHandler file.
    /// </summary>
    public class ExportInteropHandler : ExportXLSXHandler
    {
    }
}
