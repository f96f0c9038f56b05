using System.IO;
using System.Text;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// ExportXLSXHandler.ashx: the body is the client's ExportOptions as UTF-8 XML (the grid zipped in
    /// CompressedCellSetDataString, else its Query on ConnectionId); the answer is the grid as xlsx
    /// (or the XML of ExcelExportKind Xml), exported by OlapDataService.
    /// </summary>
    public class ExportXLSXHandler : ExportHandlerBase
    {
        protected override string Export(byte[] body, string fileName)
        {
            string xml;
            using (var reader = new StreamReader(new MemoryStream(body), Encoding.UTF8))
                xml = reader.ReadToEnd();
            var exportOptions = XmlSerializationUtility.XmlStr2Obj<ExportOptions>(xml);
            if (!string.IsNullOrEmpty(fileName))
                exportOptions.FileName = fileName;
            exportOptions.DeliveryKind = ExcelExportDeliveryKind.Link;
            return DataLoaderService.OlapDataService.ExportExcel(exportOptions).Url;
        }
    }
}
