using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// What to export and how: the grid (as a zipped cell set, or a query to run on a connection),
    /// the file kind and delivery, the header, footer and filters written with it, and the cell
    /// conditions (Options) that colour it.
    /// </summary>
    public class ExportOptions
    {
        public ExportOptions()
        {
            Filters = new List<ExportFilter>();
            Options = new List<string>();
        }

        public string CompressedCellSetDataString { get; set; }

        public string ConnectionId { get; set; }

        public string Query { get; set; }

        public DataReorganizationTypes DataReorganizationType { get; set; }

        public List<string> MeasureItemsOrder { get; set; }

        public ExcelExportKind ExcelExportKind { get; set; }

        public ExcelExportDeliveryKind DeliveryKind { get; set; }

        public string FileName { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public List<ExportFilter> Filters { get; set; }

        public List<string> Options { get; set; }

        /// <summary>
        /// The look of the client's grid in its current theme (its PivotGridOptions as XML).
        /// </summary>
        public string PivotGridOptionsStr { get; set; }
    }
}
