/*
 * Web API endpoints that turn pivot-grid data and chart markup into downloadable files. The Excel,
 * XML and drill-through actions build the file in memory, register its bytes in one static
 * FileDownloadServiceStorage shared by every controller instance, and return the id that
 * GetContentId hands back. A client later passes that id to download/{fileId}, which reads the
 * bytes back through GetContentById. The two chart actions convert posted SVG text to PDF or PNG
 * and stream the result directly, without using the storage. Each action logs a failure with its
 * elapsed time in NLog's mapped diagnostics context and rethrows the exception.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Web.Olap;
using Svg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Xml;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Net.Http.Headers;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
	/// <summary>
	/// Accepts requests from any origin, with any header and any method.
	/// </summary>
	[EnableCors("*", "*", "*")]
    [RoutePrefix("api/export")]
	public class ExportController : ApiController, IDownloadLinkBuilder
	{
		/// <summary>
		/// Static so that an id issued during one request is still found by a later download
		/// request, which Web API serves with a new controller instance.
		/// </summary>
		private static readonly FileDownloadServiceStorage FileDownloadServiceStorage = new FileDownloadServiceStorage();

		private static readonly NLog.Logger Log = NLog.LogManager.GetLogger("logLanvafenOlap");

		#region IDownloadLinkBuilder Members
		/// <summary>
		/// Hands back the identifier unchanged, so any link built through this controller is the
		/// bare id that DownloadFile accepts.
		/// </summary>
		public string GetDownloadLink(string guid)
		{
			return guid;
		}
		#endregion

		#region Actions
		[Route("exportDrillthroughData")]
		[HttpPost]
		public string ExportDrillthroughData(ExportDrillthroughRequest request)
		{
			// Start time, used only to log the elapsed time if the export fails.
			DateTime started = DateTime.Now;
			try
            {
				// DataString carries the drill-through table as JSON text. A literal null
				// deserializes to null, and ConvertToDataTableWrapper then throws when it reads
				// Columns.
				var simpleTable = JsonConvert.DeserializeObject<SimpleDataTable>(request.DataString);
				var drillthroughWrapper = new DrillThroughWrapper
				{
					CellValue = request.CellValue,
					TupleDescriptions = request.Tuples.Select(p => new Lanvafen.Olap.Core.Wrappers.TupleDescription { Caption = p.MemberCaption, Hierarchy = p.HierarchyCaption }).ToList(),
					DataTableWrapper = ConvertToDataTableWrapper(simpleTable),
				};
				byte[] bytes;
				// The workbook is written to a memory stream and copied out as a byte array before
				// the stream is disposed.
				using (MemoryStream stream = new MemoryStream())
				{
					var exportManager = new DrillThroughExportManager();
					exportManager.ExportToExcel(stream, drillthroughWrapper);
					bytes = stream.ToArray();
				}
				// Returns the storage id rather than the file; the client fetches the file through
				// download/{fileId} under the name DrillThroughData.xlsx.
				return GetContentId("DrillThroughData.xlsx", bytes);
			}
			catch (Exception ex)
			{
				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Error(ex, ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Copies the column definitions, then walks the rows in order. For each row it fills both
		/// a flat Items list holding every cell value as text and a per-row list of named cells.
		/// For 2 rows of 3 cells, Items gets 6 entries in row order, and Rows gets 2 entries of 3
		/// cells each.
		/// </summary>
		private static DataTableWrapper ConvertToDataTableWrapper(SimpleDataTable simpleTable)
		{
			var dataTableWrapper = new DataTableWrapper();

			foreach (var item in simpleTable.Columns)
			{
				dataTableWrapper.Columns.Add(new DataTableColumnDefinition { Caption = item.Caption, Name = item.ColumnName });
			}

			DataTableRowDefinition row;
			foreach (var item in simpleTable.Rows)
			{
				row = new DataTableRowDefinition();
				foreach (var cell in item.Cells)
				{
					// Casting to object lets the null-conditional apply, so a null cell value is
					// added as null rather than as text.
					dataTableWrapper.Items.Add(((object)cell.Value)?.ToString());
					row.Cells.Add(new DataTableCellDefinition{ ColumnName = cell.Name, Value = cell.Value });
				}
				dataTableWrapper.Rows.Add(row);
			}

			return dataTableWrapper;
		}

		[HttpPost]
		[Route("excel")]
		public string ExportToExcel(ExportDataModel exportDataModel)
		{
			DateTime started = DateTime.Now;
			try
			{
				// Converts the posted cell set, together with the page caption, into the
				// CellSetData form that the export provider reads.
				var cellSetData = DataSourceConverter.ToExportedCellSetData(exportDataModel.CaptionPage, exportDataModel.CellSetData);

				string url = GetUrl(
					cellSetData,
					new XlsxOpenXmlExportManager(),
					"LanvafenPivotTable.xlsx",
					exportDataModel.DescriptionActiveFilters, 
					exportDataModel.HeaderText,
					exportDataModel.FooterText);

				// On success the Excel and XML exports also record the elapsed time, before
				// writing the info log entry.
				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Info("Export to Excel");
				return url;
			}
			catch (Exception ex)
			{
				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Error(ex, ex.Message);
				throw;
			}
		}

		[Route("xml")]
		[HttpPost]
		public string ExportToXml(ExportDataModel exportDataModel)
		{
			DateTime started = DateTime.Now;
			try
			{
				var cellSetData = DataSourceConverter.ToExportedCellSetData(exportDataModel.CaptionPage, exportDataModel.CellSetData);

				string url = GetUrl(
					cellSetData,
					new AgOlap.Export.XmlExportWorker(),
					"LanvafenPivotTable.xml",
                    exportDataModel.DescriptionActiveFilters,
                    exportDataModel.HeaderText,
                    exportDataModel.FooterText);

				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Info("Export to XML");
				return url;
			}
			catch (Exception ex)
			{
				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Error(ex, ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Wraps the cell set in a provider that merges headers and copies the header, footer and
		/// filter descriptions into ExportOptions. It then runs the given worker and stores the
		/// resulting bytes under fileName, returning the storage id. The Excel and XML actions
		/// differ only in the worker and file name they pass.
		/// </summary>
		private string GetUrl(CellSetData cellSetData, IExportExcelWorker exportManager, string fileName, List<KeyValuePair<string, string>> activeFilters, string header, string footer)
		{
			CellSetDataProvider provider = new CellSetDataProvider(cellSetData, Lanvafen.Olap.Core.Types.DataReorganizationTypes.MergeHeader);

            ExportOptions exportOptions = new ExportOptions() { Footer = footer, Header = header };
            // A null filter list leaves Filters empty. Otherwise each pair becomes one filter: for
            // example, ("[Product]", "Bikes") gives Hierarchy "[Product]" and Description "Bikes".
            if (activeFilters != null)
            {
                activeFilters.ForEach(p => 
                {
                    exportOptions.Filters.Add(new ExportFilter() { Hierarchy = p.Key, Description = p.Value });
                });
            }

            byte[] bytes = exportManager.Export(provider, exportOptions);
            string securentity = GetContentId(fileName, bytes);
            return securentity;
		}

        [Route("convertToPdf")]
        [HttpPost]
        public HttpResponseMessage ConvertToPdf([FromBody] string svgImage)
        {
            DateTime started = DateTime.Now;
            try
            {
                PdfDocument document = new PdfDocument();
                PdfPage page = document.AddPage();
                XmlDocument xmlDocument = new XmlDocument();                           
                // With no resolver, XmlDocument does not fetch external DTDs or entities that the
                // posted markup refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(svgImage);
                SvgDocument svgDocument = SvgDocument.Open(xmlDocument);
                // Aspect ratio as height over width. An 800×600 SVG gives 0.75 and therefore a
                // 2000×1500 bitmap. A zero width makes the ratio infinite or NaN, and
                // Convert.ToInt32 then throws OverflowException, which is logged and rethrown.
                float ratio = (float)svgDocument.Height / (float)svgDocument.Width;
                var bitmap = svgDocument.Draw(2000, Convert.ToInt32(2000 * ratio));
                var memoryStream = new MemoryStream();
                // The temp path ends in a hyphen-free GUID with the file name appended directly,
                // so concurrent requests write to distinct files.
                var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                bitmap.Save(path + "temporaryImage.png", ImageFormat.Png);
                page.Orientation = PageOrientation.Landscape;
                // Sizes the page so the image, scaled to the page width less 20-point margins on
                // each side, fits with the same margins at top and bottom. For a width of 842 and
                // a ratio of 0.75, the height becomes 802 × 0.75 + 40 = 641.5.
                page.Height = (((page.Width - 40) * ratio) + 40);
                XGraphics gfx = XGraphics.FromPdfPage(document.Pages[0]);
                var image = XImage.FromFile(path + "temporaryImage.png");
                // Scale that maps the image width onto the printable width; the height uses the
                // same factor to keep the aspect ratio.
                double factor = ((page.Width - 40) / image.Width);
                gfx.DrawImage(image, 20, 20, (double)(page.Width - 40), image.Height * factor);
                document.Save(memoryStream);
                // The image stays open until the document is saved. It is disposed before the
                // delete so the temporary file is no longer held open when File.Delete runs.
                image.Dispose();
                System.IO.File.Delete(path + "temporaryImage.png");
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                // Sent as a generic binary attachment named chart.pdf, so browsers save it rather
                // than display it.
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                response.Content.Headers.Add("Content-Disposition", "attachment; filename=chart.pdf");
                return response;
            }
            catch (Exception ex)
            {
                NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
                Log.Error(ex, ex.Message);
                throw;
            }
        }

        [Route("convertToPng")]
        [HttpPost]
        public HttpResponseMessage ConvertToPng([FromBody] string svgImage)
        {
            DateTime started = DateTime.Now;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();               
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(svgImage);
                SvgDocument svgDocument = SvgDocument.Open(xmlDocument);
                // Draw with no arguments renders at the size the SVG declares, unlike the fixed
                // 2000-wide rendering used for PDF.
                Bitmap image = svgDocument.Draw();
                var memoryStream = new MemoryStream();
                image.Save(memoryStream, ImageFormat.Png);
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                response.Content.Headers.Add("Content-Disposition", "attachment; filename=chart.png");
                return response;
            }
            catch (Exception ex)
            {
                NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
                Log.Error(ex, ex.Message);
                throw;
            }
        }

		/// <summary>
		/// Serves bytes and a file name registered earlier by GetContentId; the id comes from one
		/// of the export actions.
		/// </summary>
		[Route("download/{fileId}")]
		[HttpGet]
		public HttpResponseMessage DownloadFile(string fileId)
		{
			DateTime started = DateTime.Now;
			try
			{
				var fileData = GetContentById(fileId);
				var response = new HttpResponseMessage(HttpStatusCode.OK)
				{
					Content = new StreamContent(new MemoryStream(fileData.Content))
				};
				response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				response.Content.Headers.Add("Content-Disposition", "attachment; filename=" + fileData.FileName);
				return response;
			}
			catch (Exception ex)
			{
				NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - started).ToString());
				Log.Error(ex, ex.Message);
				throw;
			}
		}

		#endregion

		#region Protected Methods

		protected virtual string GetContentId(string fileName, byte[] content)
		{
			// Registers the bytes with this controller as link builder, a 60-second time span and
			// the text "Timeout", and returns whatever the storage gives back. It is virtual, so a
			// subclass can store files elsewhere, but GetContentById must then read from the same
			// place.
			return FileDownloadServiceStorage.GetDownloadLink(this, fileName, content, TimeSpan.FromSeconds(60), "Timeout");
		}

		protected virtual FileData GetContentById(string fileId)
		{
			return FileDownloadServiceStorage.GetFileData(fileId);
		}

		#endregion
	}
}
