using System;
using System.IO;
using System.Web;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Web.Olap;

namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// The export handlers that the client controls' HandlerManager calls (&lt;Name&gt;.ashx?fileName=...).
    /// A POST exports its body into a file kept in the download storage of DataLoaderService, answers
    /// it and sets a cookie, named after the handler, with its key; a later GET (the link that
    /// opens the file) answers the file of that cookie, under the fileName it gives, else its own.
    /// </summary>
    public abstract class ExportHandlerBase : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            var fileName = request.QueryString["fileName"];
            string key;
            if (request.HttpMethod == "POST")
            {
                using (var body = new MemoryStream())
                {
                    request.InputStream.CopyTo(body);
                    key = this.Export(body.ToArray(), fileName);
                }
                context.Response.Cookies.Add(new HttpCookie(this.GetType().Name, key));
            }
            else
            {
                var cookie = request.Cookies[this.GetType().Name];
                key = cookie != null ? cookie.Value : null;
            }

            var file = key != null ? DataLoaderService.FileDownloadServiceStorage.GetFileData(key) : null;
            if (file == null)
                throw new HttpException(404, "No exported file is kept for this request.");
            this.Answer(context.Response, file, string.IsNullOrEmpty(fileName) ? file.FileName : fileName);
        }

        /// <summary>
        /// Exports the posted body into a file of that name kept in the download storage; returns its key.
        /// </summary>
        protected abstract string Export(byte[] body, string fileName);

        /// <summary>
        /// Keeps the content as the exports of DataLoaderService keep theirs; returns its key.
        /// </summary>
        protected static string Keep(string fileName, byte[] content)
        {
            return DataLoaderService.OlapDataService.FileDownloadService.GetDownloadLink(fileName, content,
                TimeSpan.FromMinutes(2), Lanvafen.Olap.Core.Localization.ExcelExportError);
        }

        /// <summary>
        /// Answers the file as an attachment; its content throws the storage's error once it is dropped.
        /// </summary>
        protected virtual void Answer(HttpResponse response, FileData file, string fileName)
        {
            var content = file.Content;
            response.ContentType = MimeMapping.GetMimeMapping(fileName);
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.BinaryWrite(content);
        }
    }
}
