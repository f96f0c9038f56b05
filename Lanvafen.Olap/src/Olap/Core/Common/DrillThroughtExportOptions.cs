namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A drill-through export: the zipped DrillThroughWrapper and the file kind and delivery.
    /// </summary>
    public class DrillThroughtExportOptions
    {
        public string CompressedCellSetDataString { get; set; }

        public ExcelExportKind ExcelExportKind { get; set; }

        public string FileName { get; set; }

        public ExcelExportDeliveryKind DeliveryKind { get; set; }
    }
}
