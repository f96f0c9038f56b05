using System;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// ExportDrillThroughHandler.ashx: the body is the client's DrillThroughWrapper as XML, zipped by
    /// ZipCompressor.Compress; the answer is the cell, its tuple and its rows as xlsx, exported by
    /// OlapDataService's drill-through export.
    /// </summary>
    public class ExportDrillThroughHandler : ExportHandlerBase
    {
        protected override string Export(byte[] body, string fileName)
        {
            return DataLoaderService.OlapDataService.ExportExcel(new DrillThroughtExportOptions
            {
                CompressedCellSetDataString = Convert.ToBase64String(body),
                ExcelExportKind = ExcelExportKind.Xlsx,
                FileName = fileName,
                DeliveryKind = ExcelExportDeliveryKind.Link
            }).Url;
        }
    }
}
