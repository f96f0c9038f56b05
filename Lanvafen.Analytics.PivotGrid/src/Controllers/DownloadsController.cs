/*
 * Exports a stored pivot report to Excel one page at a time through a Web API endpoint.
 * GetPageList loads the report description and, for each page, asks DataSourceController to build
 * and run the page's MDX query. It then fetches captions of the active filters through a second
 * query built by GetQueryGettingUniqueNames, and hands the results to
 * ExportController.ExportToExcel. GetQueryGettingUniqueNames uses GetFilters to parse filtered
 * hierarchies and AddTextInQuery to merge them into per-hierarchy member lists and one measure
 * list, which it lays out on consecutive axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Cors;
using NLog;
using Lanvafen.Analytics.PivotGrid.Server;
using Lanvafen.Analytics.PivotGrid.Server.Mvc;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models;
using Lanvafen.Analytics.PivotGrid.Server.Storage;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using System.Data;
using Lanvafen.Web.Olap;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
    /// <summary>
    /// Cross-origin requests are accepted from any origin, with any header and any HTTP method, for
    /// every action in this controller.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    [RoutePrefix("api/exportReport")]
    public class DownloadsController : ApiController
    {
        private static readonly FileDownloadServiceStorage FileDownloadServiceStorage = new FileDownloadServiceStorage();
        static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");

        /// <summary>
        /// Handles POST api/exportReport/reportContent/xls. It returns one string per report page,
        /// in the order of report.Content.Pages, each being what ExportToExcel produced for that
        /// page. A report with no pages yields an empty list.
        /// </summary>
        [HttpPost]
        [Route("reportContent/xls")]
        public List<string> GetPageList(ExportReportModel reportModel)
        {
            // The storage key is built from both the report id and the public flag in the request.
            var key = new ReportStorageDescription
                          {
                              Id = reportModel.ReportId,
                              IsPublic = reportModel.IsPublic
                          };

            var result = new List<string>();

            try
            {
                var storage = ReportStorageProvider.Instance;
                // The connection is opened and disposed at once, before the report is read. A bad
                // connection string or an unreachable server therefore raises an exception here,
                // and no page is exported.
                using (var connection = new Microsoft.AnalysisServices.AdomdClient.AdomdConnection(reportModel.ConnectionString))
                {
                    connection.Open();
                }

                // The stored item is cast directly, so an entry of another type raises
                // InvalidCastException instead of giving null.
                var storageEntry = (DescriptionStorageEntry)storage.GetItem(key.GetStorageEntry());
                var report = ServerClientStorageConverter.ConvertStorageEntryToReport(storageEntry);

                var pages = report.Content.Pages;
                foreach (var page in pages)
                {
                    // Fresh controller instances are created for each page. The layout, actions,
                    // sorting and calculated members are first turned into MDX with axes not
                    // rotated, and that query then runs with the page's what-if flag.
                    // OrderMeasures takes only the Measure items of page.Layout.Data, in layout
                    // order.
                    var dataSource = new DataSourceController();

                    // формируем MDX запрос
                    var mdxResult = dataSource.GetMdxQuery(new TransformStateRequestModel()
                    {
                        Connection = reportModel.ConnectionString,
                        Actions = page.Actions,
                        SortingColumnsOptions = page.SortingColumnsOptions,
                        SortingRowsOptions = page.SortingRowsOptions,
                        State = new StateModel()
                        {
                            Filters = page.Layout.Filters,
                            Rows = page.Layout.Rows,
                            Columns = page.Layout.Columns,
                            Data = page.Layout.Data,
                            CalculatedMembers = page.CalculatedMembers,
                            CubeName = page.CubeName,
                            QueryDesignerSetting = page.QueryDesignerSetting,
                            RotateAxes = false
                        }
                    });

                    // запрашиваем данные
                    var dataResult = dataSource.SelectMdxQuery(new OlapDataRequestModel()
                    {
                        Connection = reportModel.ConnectionString,
                        IsEnabledWhatIfAnalysis = page.IsEnabledWhatIfAnalysis,
                        Query = mdxResult.Query,
                        SortingRowsOptions = page.SortingRowsOptions,
                        SortingColumnsOptions = page.SortingColumnsOptions,
                        OrderMeasures = page.Layout.Data.OfType<Measure>().Select(dataItem => dataItem.UniqueName).ToList()
                    });

                    // готовим доп. данные для отображения в отчете
                    string queryDescription = GetQueryGettingUniqueNames(page.Layout, page.CubeName);
                    // A separate query built only from the filtered members and measures of the
                    // layout returns the captions of the active filters. Those captions are passed
                    // to the export as DescriptionActiveFilters.
                    var subString = dataSource.GetCaptionsActiveFilters(
                            new ActiveFildersRequestModel
                            {
                                Connection = reportModel.ConnectionString,
                                MdxQuery = queryDescription
                            });

                    // выгружаем каждую страницу в отдельный 
                    ExportController controller = new ExportController();
                    // Each page is exported with its own caption, header and footer text, and the
                    // returned string is appended, which keeps the list aligned with the page
                    // order.
                    result.Add(controller.ExportToExcel(new ExportDataModel()
                        {
                            CaptionPage = page.Caption,
                            CellSetData = dataResult,
                            DescriptionActiveFilters = subString,
                            FooterText = page.FooterText,
                            HeaderText = page.HeaderText
                        }));



                }
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Methods
        /// <summary>
        /// Возвращает строку MDX запроса для получения уникальных имен
        /// элементов/мер из макета
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        private string GetQueryGettingUniqueNames(Layout layout, string cubeName)
        {
            // Axes 0 and 1 stay empty and the filtered sets start at axis 2. Example: hierarchy
            // members [Date].[Year].&[2020] and [Date].[Year].&[2021], measure [Measures].[Sales]
            // and cubeName [Sales] give SELECT {} ON 0, {} ON 1, {[Date].[Year].&[2020],
            // [Date].[Year].&[2021]} ON 2, {[Measures].[Sales]} ON 3 FROM [Sales].
            string queryDescription = "SELECT {} ON 0, {} ON 1";
            int axisNumber = 2;

            //название иерархии и уникальные имена элементов
            Dictionary<string, string> hierarchies = new Dictionary<string, string>();
            List<string> measures = new List<string>();

            // Only Hierarchy items of each area are examined, in the order columns, rows, filters.
            // A hierarchy present in several areas ends up as one dictionary entry holding the
            // members from all of them.
            List<FilterDescriptionModel> colum = GetFilters(layout.Columns.OfType<Hierarchy>().ToList());
            List<FilterDescriptionModel> rows = GetFilters(layout.Rows.OfType<Hierarchy>().ToList());
            List<FilterDescriptionModel> filter = GetFilters(layout.Filters.OfType<Hierarchy>().ToList());


            //Разбираем все элементы фильтра
            AddTextInQuery(colum, ref hierarchies, ref measures);
            AddTextInQuery(rows, ref hierarchies, ref measures);
            AddTextInQuery(filter, ref hierarchies, ref measures);


            // Each hierarchy gets its own axis, numbered upward from 2 in dictionary enumeration
            // order.
            foreach (var hierarchy in hierarchies)
            {
                queryDescription = string.Format("{0}, {{{1}}} ON {2}", queryDescription, hierarchy.Value,
                    axisNumber++);
            }
            // All measures share one axis after the hierarchy axes, and with no measures that axis
            // is left out.
            if (measures.Count > 0)
            {
                queryDescription = string.Format("{0}, {{{1}}} ON {2}", queryDescription,
                    string.Join(", ", measures), axisNumber++);
            }

            // The cube name is appended exactly as given, with no brackets added.
            queryDescription = queryDescription + " FROM " + cubeName;
            return queryDescription;
        }

        /// <summary>
        /// Формирует строку для фильтра
        /// </summary>
        /// <param name="items"></param>
        /// <param name="hierarchyUniqueNames"></param>
        /// <param name="measuresUniqueNames"></param>
        private void AddTextInQuery(IEnumerable<FilterDescriptionModel> items,
            ref Dictionary<string, string> hierarchyUniqueNames, 
            ref List<string> measuresUniqueNames)
        {
            foreach (FilterDescriptionModel item in items)
            {
                var uniqueNamesList = item.UniqueNames.ToList();
                // Member names are recorded only when the item has at least one member and a
                // hierarchy name. Otherwise the item can still contribute measures below.
                if (uniqueNamesList.Count > 0 && item.HierarchyUniqueName != null)
                {
                    if (!hierarchyUniqueNames.ContainsKey(item.HierarchyUniqueName) )
                    {
                        hierarchyUniqueNames.Add(
                            item.HierarchyUniqueName,
                            string.Join(", ", uniqueNamesList));
                    }
                    else
                    {
                        // A later item for the same hierarchy appends its members after a comma.
                        // Example: existing "[A].&[1]" plus member [A].&[2] gives "[A].&[1],
                        // [A].&[2]".
                        hierarchyUniqueNames[item.HierarchyUniqueName] =
                            hierarchyUniqueNames[item.HierarchyUniqueName] + ", " +
                                    string.Join(", ", uniqueNamesList);
                    }
                }
                
                // Measure names are appended as they come, so a measure listed in several items
                // appears several times.
                if (item.MeasureUniqueNames.Count > 0)
                {
                    measuresUniqueNames.AddRange(item.MeasureUniqueNames);
                }
            }
        }


        /// <summary>
        /// Возвращает описание запроса для заданного элемента фильтра
        /// </summary>
        /// <param name="hierarchies">Иерархии</param>
        /// <returns></returns>
        private static List<FilterDescriptionModel> GetFilters(List<Hierarchy> hierarchies)
        {
            List<FilterDescriptionModel> filterList = new List<FilterDescriptionModel>();

            // Returning from the lambda skips only that hierarchy. Hierarchies without a filter
            // produce no entry, so the result can be shorter than the input or empty.
            hierarchies.ForEach(hierarchy =>
            {
                // если это фильтр, то получим описание и запишем только для иерархий
                FilterDescriptionModel itemInfo = null;
                if (null == hierarchy.Filter)
                {
                    return;
                }

                itemInfo = FilterParser.Parse(hierarchy);
                filterList.Add(itemInfo);
            });

            return filterList;
        }

        /// <summary>
        /// Возвращает описание запроса для заданного элемента фильтра
        /// </summary>
        /// <param name="levels">Уровни</param>
        /// <returns></returns>
        private static List<FilterDescriptionModel> GetFilters(List<Level> levels)
        {
            List<FilterDescriptionModel> filterList = new List<FilterDescriptionModel>();

            // Applies the same rule to levels: only levels with a filter are parsed and kept.
            levels.ForEach(level =>
            {
                // если это фильтр, то получим описание и запишем
                FilterDescriptionModel itemInfo = null;
                if (null == level.Filter)
                {
                    return;
                }

                itemInfo = FilterParser.Parse(level);
                filterList.Add(itemInfo);
            });

            return filterList;
        }
        #endregion

    }
}
