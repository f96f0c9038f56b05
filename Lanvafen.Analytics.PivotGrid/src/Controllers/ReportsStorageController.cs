/*
 * Exposes HTTP POST endpoints that list, read, save and delete stored reports and folders, and
 * that export or import a report as XML. Each endpoint turns the client description into a storage
 * entry with GetStorageEntry and passes it to the shared storage provider, or turns stored entries
 * back into client shapes through ServerClientStorageConverter. Errors are logged and rethrown
 * unchanged. Export reuses GetReport and import reuses SaveReport, so both go through the same
 * conversion and version stamping as the direct endpoints.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Lanvafen.Analytics.PivotGrid.Server.Storage;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models.Report;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Olap.Common.Utilities.Serialization;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Cors;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
	[RoutePrefix("api/reportsStorage")]
	[EnableCors(origins: "*", headers: "*", methods: "*")]
	public class ReportsStorageController : ApiController
	{
		private static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");

		private readonly IStorageProvider _storageProvider;

		public ReportsStorageController()
		{
			try
			{
				// The provider is the shared instance from ReportStorageProvider.Instance; a
				// failure to obtain it is logged and aborts construction of the controller.
				_storageProvider = ReportStorageProvider.Instance;
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		[Route("getReports")]
		[HttpPost]
		public List<FolderStorageDescription> GetReports(JObject args)
		{
			try
			{
				// A missing filterKey property yields null rather than an exception, and that null
				// is passed on to the provider.
				var filterKey = (string)args["filterKey"];
				var items = _storageProvider.GetDescriptionItems(filterKey);
				List<FolderStorageDescription> report = ServerClientStorageConverter.ConvertStorageDescriptionsToReportsTree(items);

				return report;
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		[Route("getReport")]
		[HttpPost]
		public ReportStorageDescription GetReport(ReportStorageDescription reportDescription)
		{
			try
			{
				// The cast throws InvalidCastException when the stored item is not a
				// DescriptionStorageEntry.
				DescriptionStorageEntry storage = (DescriptionStorageEntry)_storageProvider.GetItem(reportDescription.GetStorageEntry());
				ReportStorageDescription report = ServerClientStorageConverter.ConvertStorageEntryToReport(storage);

				return report;
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

        [Route("validateReport")]
        [HttpPost]
        public ReportStorageDescription ValidateReport(ReportStorageDescription report)
		{
            // Converts the report to a storage entry and back without reading or writing storage.
            DescriptionStorageEntry storage = (DescriptionStorageEntry)report.GetStorageEntry();
			return ServerClientStorageConverter.ConvertStorageEntryToReport(storage);
		}

		[HttpPost]
		[Route("saveReport")]
		public void SaveReport(ReportStorageDescription reportDescription)
		{
			try
			{
				// Every save is stamped with the current report version, which overwrites any
				// version the client sent; this includes imported reports.
				reportDescription.Version = VersionReportController.CurrentVersion.ToString();
				_storageProvider.Save(reportDescription.GetStorageEntry());
			}
			catch (Exception e)
			{
				// On failure the whole report is serialized into the diagnostics context so that
				// the error entries carry it.
				MappedDiagnosticsContext.Set("Report", JsonConvert.SerializeObject(reportDescription));
				Log.Error(reportDescription);
				Log.Error(e, e.Message);
				throw;
			}
		}

		[HttpPost]
		[Route("deleteReport")]
		public void DeleteReport(ReportStorageDescription reportDescription)
		{
			try
			{
				_storageProvider.Delete(reportDescription.GetStorageEntry());
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		[HttpPost]
		[Route("deleteFolder")]
		public void DeleteFolder(FolderStorageDescription folderStorageDescriptionDescription)
		{
			try
			{
				_storageProvider.Delete(folderStorageDescriptionDescription.GetStorageEntry());
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		[Route("saveFolder")]
		[HttpPost]
		public void SaveFolder(FolderStorageDescription folderStorageDescription)
		{
			try
			{
				_storageProvider.Save(folderStorageDescription.GetStorageEntry());
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		#region Import Report

		[Route("convertReportToXmlFile")]
		[HttpPost]
		public string ConvertReportToXmlFile(ReportStorageDescription reportDescription)
		{
			try
			{
				// Loads the stored copy that matches the given description, so the exported XML
				// comes from storage rather than from the request body.
				ReportStorageDescription report = this.GetReport(reportDescription);
				string reportXmlStr = XmlSerializationUtility.Obj2XmlStr(report);

				return reportXmlStr;
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		[Route("convertXmlFileToReport")]
		[HttpPost]
		public void ConvertXmlFileToReport(LocalUserReportRequest request)
		{
			try
			{
				string gridXmlString = request.Content;
				ReportStorageDescription grid = null;

				grid = XmlSerializationUtility.XmlStr2Obj<ReportStorageDescription>(gridXmlString);

				// A fresh Id makes every import a new report, placed in the chosen folder and
				// given that folder's visibility.
				grid.Id = Guid.NewGuid().ToString();
				grid.ParentId = request.Folder.Id;
				grid.IsPublic = request.Folder.IsPublic;

				ReportStorageDescription reportDescription = grid;
				this.SaveReport(reportDescription);
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw;
			}
		}

		#endregion Import Report
	}
}
