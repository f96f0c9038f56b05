namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// An exported file: its content (zipped, base64) or the link that downloads it.
    /// </summary>
    public class ExcelExportResult
    {
        public ExcelExportKind ExcelExportKind { get; set; }

        public string FileName { get; set; }

        public string ResultContent { get; set; }

        public string Url { get; set; }
    }
}
