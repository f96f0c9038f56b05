/*
 * Exposes an HTTP API under api/reportsStorage for listing, loading, saving and deleting stored
 * reports and folders. Each POST action reads a wrapper property ("report" or "folder") from the
 * posted JSON and deserializes it into a client model. It then turns that model into a storage
 * entry with GetStorageEntry and hands the entry to the storage provider. Every action logs any
 * exception and rethrows it with its original stack trace, so the failure still reaches the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Controllers
{
    [RoutePrefix("api/reportsStorage")]
    public class ReportsStorageController : ApiController
    {
        /// <summary>
        /// The logger is named after the declaring type, here ReportsStorageController.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IStorageProvider _storageProvider;

        public ReportsStorageController()
        {
            try
            {
                // Every controller instance takes its provider from
                // ReportStorageProvider.Instance.
                _storageProvider = ReportStorageProvider.Instance;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // Rethrowing means a provider that cannot be obtained fails the request instead of
                // leaving a controller with a null provider.
                throw;
            }
        }

        [HttpGet]
        [Route("getReports")]
        public List<Folder> GetReports()
        {
            try
            {
                IEnumerable<DescriptionStorageItem> items = _storageProvider.GetDescriptionItems();
                // The flat description items are regrouped into a folder tree for the client.
                var folders = ServerClientStorageConverter.ConvertStorageDescriptionsToTreeClient(items);
                return folders;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        [Route("getReport")]
        [HttpPost]
        public Report GetReport(JObject report)
        {
            try
            {
                // The dynamic view lets the code read the nested "report" property by name. If the
                // body or that property is missing, the member access or ToString throws, and the
                // catch block handles it.
                dynamic json = report;
                ReportDescription reportDescription = Newtonsoft.Json.JsonConvert.DeserializeObject<ReportDescription>(json.report.ToString());
                // The cast assumes the provider returns a DescriptionStorageEntry for a report
                // description. Any other type throws InvalidCastException.
                var entry = (DescriptionStorageEntry)_storageProvider.GetItem(reportDescription.GetStorageEntry());
                Report result = ServerClientStorageConverter.ConvertStorageEntryToReport(entry);

                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        [Route("saveReport")]
        [HttpPost]
        public void SaveReport(JObject report)
        {
            try
            {
                dynamic json = report;
                Report desReport = Newtonsoft.Json.JsonConvert.DeserializeObject<Report>(json.report.ToString());
                _storageProvider.Save(desReport.GetStorageEntry());
            }
            catch (Exception ex)
            {
                // This sets the raw request body as a log context property before logging the
                // error, so the failing payload can be recorded with it. A null body is stored as
                // an empty string.
                log4net.LogicalThreadContext.Properties["Report"] = report == null ? string.Empty : report.ToString();
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        [Route("deleteReport")]
        [HttpPost]
        public void DeleteReport(JObject report)
        {
            try
            {
                dynamic json = report;
                // Deletion needs only enough of the posted report for GetStorageEntry to identify
                // the entry.
                Report desReport = Newtonsoft.Json.JsonConvert.DeserializeObject<Report>(json.report.ToString());
                _storageProvider.Delete(desReport.GetStorageEntry());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        [HttpPost]
        [Route("deleteFolder")]
        public void DeleteFolder(JObject folder)
        {
            try
            {
                dynamic json = folder;
                // Folder requests wrap their data in a "folder" property instead of "report".
                Folder desFolder = Newtonsoft.Json.JsonConvert.DeserializeObject<Folder>(json.folder.ToString());
                _storageProvider.Delete(desFolder.GetStorageEntry());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        [Route("saveFolder")]
        [HttpPost]
        public void SaveFolder(JObject folder)
        {
            try
            {
                dynamic json = folder;
                Folder desFolder = Newtonsoft.Json.JsonConvert.DeserializeObject<Folder>(json.folder.ToString());
                _storageProvider.Save(desFolder.GetStorageEntry());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }
    }
}
