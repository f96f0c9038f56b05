using System;
using System.IO;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.ZipLib;

namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// ExportDataTableWrapperHandler.ashx: the body is the client's DataTableWrapper as XML, zipped by
    /// ZipCompressor.Compress; the answer is the table as xlsx, written by DrillThroughExportManager.
    /// </summary>
    public class ExportDataTableWrapperHandler : ExportHandlerBase
    {
        protected override string Export(byte[] body, string fileName)
        {
            var table = XmlSerializationUtility.XmlStr2Obj<DataTableWrapper>(
                ZipCompressor.DecompressFromBase64String(Convert.ToBase64String(body)));
            using (var stream = new MemoryStream())
            {
                new DrillThroughExportManager().ExportToExcel(stream, new DrillThroughWrapper { DataTableWrapper = table });
                return Keep(fileName, stream.ToArray());
            }
        }
    }
}
