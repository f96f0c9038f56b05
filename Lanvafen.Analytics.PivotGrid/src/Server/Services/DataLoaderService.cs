using System.Configuration;
using System.Web;
using Lanvafen.Web.Olap;

namespace Lanvafen.Analytics.PivotGrid.Server.Services
{
    /// <summary>
    /// The host of OlapDataService for the client controls (DataLoaderService.svc): each action
    /// goes to one shared OlapDataService for the calling user, and an exported file is kept for
    /// download under its key, which is the link that the export answers.
    /// </summary>
    public class DataLoaderService : OlapWebServiceBase, IDataLoaderService, IDownloadLinkBuilder
    {
        internal static readonly FileDownloadServiceStorage FileDownloadServiceStorage = new FileDownloadServiceStorage();

        internal static readonly OlapDataService OlapDataService = CreateOlapDataService();

        private static OlapDataService CreateOlapDataService()
        {
            log4net.Config.XmlConfigurator.Configure();
            var useCompression = ConfigurationManager.AppSettings["OlapDataService.UseCompression"] == "true";
            return new OlapDataService(useCompression, new AdomdConnectionPool())
            {
                Resolver = new ConnectionStringResolver(),
                FileDownloadService = new FileDownloadService(FileDownloadServiceStorage, new DataLoaderService())
            };
        }

        public string PerformOlapServiceAction(string schemaType, string schema)
        {
            var userName = HttpContext.Current != null ? HttpContext.Current.User.Identity.Name : string.Empty;
            return OlapDataService.PerformOlapServiceAction(schemaType, schema, userName);
        }

        public byte[] DownloadFile(string guid)
        {
            return FileDownloadServiceStorage.GetFileData(guid).Content;
        }

        public string GetDownloadLink(string key)
        {
            return key;
        }
    }
}
