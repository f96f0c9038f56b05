/*
 * Exposes stored report pages and folders through POST endpoints, delegating to the page storage
 * provider and converting between server storage entries and client description objects. Every
 * action logs any exception to the shared NLog logger and rethrows it, so callers still receive
 * the failure. Pages can also be exported to an XML string and imported from one; import goes
 * through SavePage, which stamps the current report version before storing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Results;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.PivotGrid.Server.Storage;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models.Report;
using Lanvafen.Olap.Common.Utilities.Serialization;
using System.Web.Http.Cors;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
    [RoutePrefix("api/pagesStorage")]
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class PagesStorageController : ApiController
    {
        private static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");

        /// <summary>
        /// Set once in the constructor from the PageStorageProvider singleton and shared by all
        /// actions.
        /// </summary>
        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// If the provider singleton cannot be obtained, the error is logged and rethrown, so the
        /// controller cannot be created.
        /// </summary>
        public PagesStorageController()
        {
            try
            {
                _storageProvider = PageStorageProvider.Instance;
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }

        /// <summary>
        /// args is raw JSON; reading a missing filterKey property gives null, which is passed on to
        /// the provider unchanged.
        /// </summary>
        [Route("getPages")]
        [HttpPost]
        public List<FolderStorageDescription> GetPages(JObject args)
        {
            try
            {
                var filterKey = (string)args["filterKey"];
                var storageDescriptions = _storageProvider.GetDescriptionItems(filterKey);
                var result =
                    ServerClientStorageConverter.ConvertStorageDescriptionsToPagesTree(storageDescriptions);
                return result;
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }

        [Route("getPage")]
        [HttpPost]
        public PageStorageDescription GetPage(PageStorageDescription pageDescription)
        {
            try
            {
                // The provider result is cast to DescriptionStorageEntry, so any other entry type
                // ends in an InvalidCastException that is logged and rethrown.
                var serverStorageEntry = (DescriptionStorageEntry)_storageProvider.GetItem(pageDescription.GetStorageEntry());
                var page = ServerClientStorageConverter.ConvertStorageEntryToPage(serverStorageEntry);
                return page;
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }

        [Route("savePage")]
        [HttpPost]
        public void SavePage(PageStorageDescription pageStorageDescription)
        {
            try
            {
                // Overwrites whatever version the client sent, so every saved page, including
                // imported ones, carries the current report version.
                pageStorageDescription.Version = VersionReportController.CurrentVersion.ToString();
                _storageProvider.Save(pageStorageDescription.GetStorageEntry());
            }
            catch (Exception exp)
            {
                // The failing page is serialized into the mapped diagnostics context under "Page",
                // so a log layout can include the payload with this error.
                var json = JsonConvert.SerializeObject(pageStorageDescription);
                NLog.MappedDiagnosticsContext.Set("Page", json);
                Log.Error(exp, exp.Message);
                throw;
            }
        }


        [Route("deletePage")]
        [HttpPost]
        public void DeletePage(PageStorageDescription pageDescription)
        {
            try
            {
                _storageProvider.Delete(pageDescription.GetStorageEntry());
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }


        [Route("deleteFolder")]
        [HttpPost]
        public void DeleteFolder(FolderStorageDescription folderStorageDescriptionDescription)
        {
            try
            {
                _storageProvider.Delete(folderStorageDescriptionDescription.GetStorageEntry());
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }
     
        [Route("saveFolder")]
        [HttpPost]
        public void SaveFolder(FolderStorageDescription folderStorageDescriptionDescription)
        {
            try
            {
                _storageProvider.Save(folderStorageDescriptionDescription.GetStorageEntry());
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }

        [Route("convertPageOfReportToXmlFile")]
        [HttpPost]
        public string ConvertPageOfReportToXmlFile(PageStorageDescription reportDescription)
        {
            try
            {
                // A failure inside GetPage is logged there and logged again by this action's
                // handler.
                var page = GetPage(reportDescription);
                var pageXmlString = XmlSerializationUtility.Obj2XmlStr(page);
                return pageXmlString;
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }

        [Route("convertXmlFileToPageOfReport")]
        [HttpPost]
        public void ConvertXmlFileToPageOfReport(LocalUserReportRequest request)
        {
            try
            {
                var page = XmlSerializationUtility.XmlStr2Obj<PageStorageDescription>(request.Content);
                // A new id is assigned, so the imported page does not reuse the id carried in the
                // XML.
                page.Id = Guid.NewGuid().ToString();
                // The page is placed in the target folder and takes that folder's visibility.
                page.ParentId = request.Folder.Id;
                page.IsPublic = request.Folder.IsPublic;
                SavePage(page);
            }
            catch (Exception exp)
            {
                Log.Error(exp, exp.Message);
                throw;
            }
        }
    }
}
