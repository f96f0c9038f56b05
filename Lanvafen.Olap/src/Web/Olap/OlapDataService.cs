/*
 * Serves OLAP requests: PerformOlapServiceAction parses a schema-type name and runs under
 * impersonated credentials when the connection resolves to them. It then routes the XML schema to
 * metadata queries, MDX execution, Excel export, file storage, cell actions, cube processing or a
 * connection check, most answering with a serialized InvokeResultDescriptor. Connection ids become
 * connection strings through the optional Resolver, and executers and metadata providers are built
 * over connections from the injected ADOMD pool. Layout methods convert between JSON,
 * MdxLayoutWrapper XML and MDX text. Cube processing shares a per-connection Server dictionary and
 * accumulated trace text across calls on one instance.
 */
using System;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Web;
using System.Security.Principal;
using System.Xml;
using System.ServiceModel.Activation;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Net;
using System.Security.Permissions;
using System.Xml.Schema;
using System.ComponentModel;

using Lanvafen.Web.Olap;
using Newtonsoft.Json;

using Lanvafen.Olap.Core.Providers;


using Newtonsoft.Json.Linq;
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Exceptions;
using Microsoft.AnalysisServices;
using IFormattable = System.IFormattable;
using Lanvafen.Olap.Core.Wrappers;
using ExcelExportResult = Lanvafen.Olap.Core.Common.ExcelExportResult;
using Trace = System.Diagnostics.Trace;
using garsaNex.Core.Extensions;

namespace Lanvafen.Web.Olap {
    /// <summary>
    /// Apart from the injected settings, the only mutable state is the cube-processing dictionary
    /// and the trace text. One instance reused across requests therefore shares both of them
    /// between callers, and only the dictionary is guarded by a lock.
    /// </summary>
    public class OlapDataService {

        /// <summary>
        /// When true, ExecuteQuery and GetMetaData compress any result that is not already archived
        /// with ZipCompressor and Base64, and set IsArchive, so the client must decompress. Select
        /// results in ExecuteQuery are compressed whatever this flag says.
        /// </summary>
        protected readonly bool _useCompression;

        /// <summary>
        /// Supplies the ADOMD connections handed to every DefaultQueryExecuter and
        /// OlapMetadataProvider built by GetQueryExecuter and GetOlapMetadataProvider.
        /// CheckConnectionString, CheckDataBaseName, CheckCubeNamePerspective and the Server-based
        /// cube methods open their own connections instead of using the pool.
        /// </summary>
        private readonly Lanvafen.Olap.Core.Interfaces.IAdomdConnectionPool _adomdConnectionPool;

        /// <summary>
        /// Maps a client connection id to a real connection string and to credentials for
        /// impersonation. When null, ResolveConnectionString passes the id through unchanged and
        /// Impersonate does nothing. CheckDataBaseName, CheckCubeNamePerspective, ProcessCube,
        /// GetProcessCubeDate and CanProcessCube then skip their server work and return their input
        /// or default values.
        /// </summary>
        public Lanvafen.Olap.Core.Interfaces.IConnectionStringResolver Resolver { get; set; }

        /// <summary>
        /// Optional. When it is set and an export asks for a delivery kind other than Content, the
        /// export result carries a download link valid for two minutes instead of inline compressed
        /// bytes.
        /// </summary>
        public IFileDownloadService FileDownloadService { get; set; }

        /// <param name="useCompression">Индикатор необходимости сжатия результата запроса.</param>
        /// <param name="adomdConnectionPool">Пул соединений ADOMDNet.AdomdConnection</param>
        public OlapDataService(bool useCompression, Lanvafen.Olap.Core.Interfaces.IAdomdConnectionPool adomdConnectionPool) {
            _useCompression = useCompression;
            _adomdConnectionPool = adomdConnectionPool;
        }

        #region Общие методы

        /// <summary>
        /// Progress text collected by OnTraceEvent while a cube is processed, as TextData pieces
        /// each followed by a '|'. Nothing in this class resets it, so text from successive
        /// ProcessCube calls on one instance accumulates, and GetTrace returns all of it.
        /// </summary>
        private string _traceMessage = "";

        /// <summary>
        /// Словарь серверов по соединениям, для возможности отменить выполнение процесиига куба.
        /// </summary>
        private readonly Dictionary<string, Microsoft.AnalysisServices.Server> _processCubeServerDict = new Dictionary<string, Microsoft.AnalysisServices.Server>();

        /// <summary>
        /// Gates the private TraceInformation and TraceError helpers, which write only while this
        /// is false; it starts as true. PerformOlapServiceAction and PerformStorageAction call
        /// Trace directly and are not affected by it.
        /// </summary>
        private bool _disableTrace = true;

        /// <summary>
        /// Collects the stored logs through a new FileStorageProvider and returns them compressed
        /// and Base64-encoded, so a reader must decode and decompress before the text is usable.
        /// </summary>
        public string GetAllLogs() {
            var fileStorageProvider = new Lanvafen.Olap.Core.Providers.FileStorageProvider();
            return Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(fileStorageProvider.GetAllLogs());
        }

        /// <summary>
        /// Очистка кэша сводных таблиц
        /// </summary>
        public void ClearCacheUniversalPivotGrid() {

            // The same logging pattern recurs throughout the class. A LogInfo records the method
            // name and start time, and a caught exception is stored in Exc. The finally block then
            // logs Info when Exc stayed null and Error otherwise. The logger is requested for
            // OlapWebServiceBase, so entries appear under that logger name rather than this class.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "ClearCacheUniversalPivotGrid",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {
                 // Clears all stored pivot models kept by QueryStorageManager. A failure is only
                 // recorded in the log entry and swallowed, so the method returns normally whether
                 // or not the clear worked.
                 Lanvafen.Olap.Core.Managers.QueryStorageManager.ClearAll();
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else{
                    log.Error(logData);
                }
            }
        }

        /// <summary>
        /// Исполнить действие над элементом в таблице
        /// </summary>
        /// <param name="oldQuery">mdx запрос</param>
        /// <param name="memberInfoJSon">информация об объекте, над которым исполняется действие</param>
        /// <param name="axis">ось события</param>
        public string DrillDownMember(string oldQuery, string memberInfoJSon, int axis, Lanvafen.Olap.Core.Types.MemberActionType memberActionType) {

            // Applies a member action to an existing MDX query and returns the query produced by
            // PivotQueryManager. The member arrives as JSON and its ancestors are gathered.
            // CommandHelper then packs member, axis, action type and ancestors into one argument
            // object. Any failure is logged and turns into an empty string.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "DrillDownMember",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {

                JavaScriptSerializer ser = new JavaScriptSerializer();
                // JavaScriptSerializer maps JSON properties onto MemberInfo by name. A null or
                // malformed string throws here, which ends in the empty-string return below.
                MemberInfo memberMemberInfo = ser.Deserialize<MemberInfo>(memberInfoJSon);
                var pivotQueryManager = new Lanvafen.Olap.Core.Managers.PivotQueryManager(oldQuery, "");
                List<MemberInfo> memberInfoAncestors = memberMemberInfo.GetAncestors(true);
                Lanvafen.Olap.Core.Helpers.PerformMemberActionArgs performMemberActionArgs = Lanvafen.Olap.Core.Helpers.CommandHelper.CreatePerformMemberActionArgs(memberMemberInfo, axis, memberActionType, memberInfoAncestors);

                string res = pivotQueryManager.PerformMemberAction(performMemberActionArgs);

                // Returning inside the try still runs the finally block, so success is logged
                // before the caller receives the rewritten query.
                return res;
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            // Reached only after an exception was caught and recorded.
            return string.Empty;
        }

        /// <summary>
        /// Конвертация структуры макета MdxLayout во внутреннюю JSON структуру.
        /// </summary>
        public string GenerateJsonLayoutFromMdxLayout(string strMdxLayout) {
            // Reads an MdxLayoutWrapper from XML, fixes the item type in each of its four areas,
            // serializes the wrapper with Newtonsoft.Json and pretty-prints the result with
            // JsonHelper.FormatJson.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GenerateJsonLayoutFromMdxLayout",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = "",
                SchemaType = ""
            };
            // v stays empty until serialization succeeds. If deserialization or the area fixes
            // fail, the empty string is returned. If only FormatJson fails, the raw unformatted
            // JSON already held in v is returned by the last line.
            string v = String.Empty;
            try {
                var MdxLayoutWrapper = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Wrappers.MdxLayoutWrapper>(strMdxLayout);

                // Rows, columns, data and filters are each passed separately, so all four areas go
                // through the fix before SerializeObject runs.
                Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.FixAreaItemWrapperTypeInMdxLayoutWrapper(MdxLayoutWrapper.Rows);
                Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.FixAreaItemWrapperTypeInMdxLayoutWrapper(MdxLayoutWrapper.Columns);
                Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.FixAreaItemWrapperTypeInMdxLayoutWrapper(MdxLayoutWrapper.Data);
                Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.FixAreaItemWrapperTypeInMdxLayoutWrapper(MdxLayoutWrapper.Filters);
                v = Newtonsoft.Json.JsonConvert.SerializeObject(MdxLayoutWrapper);

                return Lanvafen.Olap.Common.Utilities.Common.JsonHelper.FormatJson(v);
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return v;
        }

        /// <summary>
        /// Конвертация структуры из JSON структуры макета во внутреннюю структуру MdxLayout.
        /// </summary>
        public string GenerateMdxLayoutFromJsonLayout(string strJsonLayout) {
            // Goes the opposite direction from GenerateJsonLayoutFromMdxLayout. JSON is parsed
            // untyped, JsonMdxLayoutManager turns it into an MdxLayoutBody, and that body is
            // copied into an MdxLayoutWrapper written as XML. Failures are logged and give null,
            // where most sibling methods give an empty string.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GenerateMdxLayoutFromJsonLayout",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = "",
                SchemaType = ""
            };
            try {
                // The ExpandoObject is replaced at once by whatever DeserializeObject returns. The
                // dynamic typing lets GenerateMdxLayoutBody read JSON members by name at run time,
                // so a misnamed member shows up only when the code runs.
                dynamic dynamicLayout = new System.Dynamic.ExpandoObject();
                dynamicLayout = Newtonsoft.Json.JsonConvert.DeserializeObject(strJsonLayout);
                var jsonMdxLayoutManager = new Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager();
                Lanvafen.Olap.Core.Common.MdxLayoutBody mdxLayoutBody = jsonMdxLayoutManager.GenerateMdxLayoutBody(dynamicLayout);

                // Scalar fields are copied across, MDXQueryState is blanked, and every area list
                // is rebuilt through BuildAreaWrappers. CustomCellsConditions starts as a new
                // empty list that is filled just below, so the wrapper holds its own list rather
                // than the body's.
                var _mdxLayoutBody = new Lanvafen.Olap.Core.Wrappers.MdxLayoutWrapper() {
                    CubeName = mdxLayoutBody.CubeName,
                    SubCubeGlobal = mdxLayoutBody.SubCubeGlobal,
                    MDXQuery = mdxLayoutBody.MDXQuery,
                    DesignerSetting = mdxLayoutBody.DesignerSetting,
                    CustomCellsConditions = new List<string>(),
                    HeaderXamlTextGrid = mdxLayoutBody.HeaderXamlTextGrid,
                    FooterXamlTextGrid = mdxLayoutBody.FooterXamlTextGrid,
                    MDXQueryState = String.Empty,
                    Rows = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersRows),
                    Columns = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersColumns),
                    Filters = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersFilter),
                    Data = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersData),
                    CalculatedMembers = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildListCalcMemberInfo(mdxLayoutBody.CalculatedMembers),
                    CalculatedNamedSets = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildListCalculatedNamedSetInfo(mdxLayoutBody.CalculatedNamedSets)
                };

                // AddRange throws when the body's list is null, which sends the call to the null
                // return.
                _mdxLayoutBody.CustomCellsConditions.AddRange(mdxLayoutBody.CustomCellsConditions);

                // Obj2XmlStr produces the XML form that GenerateJsonLayoutFromMdxLayout and
                // GenerateMdx read back with XmlStr2Obj.
                string v = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(_mdxLayoutBody);
                return v;
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return null;
        }

        /// <summary>
        ///  Генерация MDX запроса из внутренней структуры макета MdxLayout
        /// </summary>
        public string GenerateMdxQuery(string strMdxLayoutBody) {

            // Builds MDX from a layout body given as JSON. The body is read with
            // JavaScriptSerializer and copied into an MdxLayoutWrapper exactly as in
            // GenerateMdxLayoutFromJsonLayout. The wrapper is written to XML and passed to
            // GenerateMdx, which parses that XML back and runs the query builder.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GenerateMdxQuery",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                var mdxLayoutBody = ser.Deserialize<Lanvafen.Olap.Core.Common.MdxLayoutBody>(strMdxLayoutBody);

                var _mdxLayoutBody = new Lanvafen.Olap.Core.Wrappers.MdxLayoutWrapper() {
                    CubeName = mdxLayoutBody.CubeName,
                    SubCubeGlobal = mdxLayoutBody.SubCubeGlobal,
                    MDXQuery = mdxLayoutBody.MDXQuery,
                    DesignerSetting = mdxLayoutBody.DesignerSetting,
                    CustomCellsConditions = new List<string>(),
                    HeaderXamlTextGrid = mdxLayoutBody.HeaderXamlTextGrid,
                    FooterXamlTextGrid = mdxLayoutBody.FooterXamlTextGrid,
                    MDXQueryState = String.Empty,
                    Rows = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersRows),
                    Columns = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersColumns),
                    Filters = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersFilter),
                    Data = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildAreaWrappers(mdxLayoutBody.AreaWrappersData),
                    CalculatedMembers = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildListCalcMemberInfo(mdxLayoutBody.CalculatedMembers),
                    CalculatedNamedSets = Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager.BuildListCalculatedNamedSetInfo(mdxLayoutBody.CalculatedNamedSets)
                };

                _mdxLayoutBody.CustomCellsConditions.AddRange(mdxLayoutBody.CustomCellsConditions);

                string v = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(_mdxLayoutBody);

                // GenerateMdx logs and swallows its own failures and returns an empty string, so
                // an empty result here can come from either method.
                string mdx = GenerateMdx(v);

                // Both objects are disposed only on the success path; when an exception jumps to
                // the catch, neither Dispose call runs.
                mdxLayoutBody.Dispose();
                _mdxLayoutBody.Dispose();

                return mdx;
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Генерация модели PivotGridModel.
        /// </summary>
        /// <param name="isForciblyRunQuery">Индикатор принудительного выполнения запроса.</param>
        /// <param name="IsWriteProperties">Индикатор необходимости выгрузки свойств</param>
        /// <param name="dataReorganizationTypes">Параметр, определяющий способ формирования таблицы ответа</param>
        /// <param name="schema">Параметры запроса</param>
        /// <param name="query">Mdx запрос</param>
        /// <param name="ColumnsSortInfo">Модель сортировки по колонкам</param>
        /// <param name="RowsSortInfo">Модель сортировки по строкам</param>
        /// <param name="userName">Имя пользователя.</param>
        /// <param name="upgPath">Путь к папке всех пользователей по умолчнию</param>
        /// <returns>Модель сводной таблицы</returns>
        public string GeneratePivotGridModel(bool isForciblyRunQuery,
                                             bool IsWriteProperties,
                                             DataReorganizationTypes dataReorganizationTypes,
                                             string schema,
                                             string query,
                                             List<KeyValuePair<string, SortByPropertyDescriptor>> ColumnsSortInfo,
                                             List<KeyValuePair<string, SortByPropertyDescriptor>> RowsSortInfo,
                                             string userName,
                                             string upgPath) {

            // The schema is parsed before the try block, so an exception from parsing reaches the
            // caller without being logged. A parse that yields null skips the whole body and ends
            // in the empty-string return.
            Lanvafen.Olap.Core.Common.MdxQueryArgs args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Common.MdxQueryArgs>(schema);
            var jSerializer = new JavaScriptSerializer();
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GeneratePivotGridModel",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {
                if (args != null) {
                    Lanvafen.Olap.Core.Common.PivotGridModel pivotGrid = null;
                    Lanvafen.Olap.Core.Providers.PivotGridModelProvider pivotGridModelProvider = null;
                    // UPGPath is set on the QueryStorageManager type, not on an instance, so each
                    // call overwrites the value seen by every other caller of the storage.
                    Lanvafen.Olap.Core.Managers.QueryStorageManager.UPGPath = upgPath;
                    var login = userName;
                    // Forcing removes any stored model for this query, user and connection first.
                    // The IsExist check below then misses, and the query runs again against the
                    // server.
                    if (isForciblyRunQuery) {
                        Lanvafen.Olap.Core.Managers.QueryStorageManager.RemovePivot(query, login, args.Connection);
                    }
                    // The stored model is keyed by the triple of query text, login and connection
                    // id. The same MDX sent by another user or over another connection is built
                    // and stored separately.
                    if (Lanvafen.Olap.Core.Managers.QueryStorageManager.IsExist(query, login, args.Connection)) {
                        pivotGrid = Lanvafen.Olap.Core.Managers.QueryStorageManager.GetPivot(query, login, args.Connection) as Lanvafen.Olap.Core.Common.PivotGridModel;
                    } else {
                        // On a miss the query runs through a new executer over a pooled
                        // connection, and the cell set is shaped according to
                        // dataReorganizationTypes before any sorting is applied.
                        var cellSetDescriptionProvider = GetQueryExecuter(args.Connection).GetCellSetDescriptionProvider(query, dataReorganizationTypes);
                        // Column sorts are applied before row sorts, each list in its own order,
                        // and both use the same Sort(key, descriptor) call. A null list is
                        // skipped.
                        if (ColumnsSortInfo != null) {
                            foreach (var kv in ColumnsSortInfo) {
                                cellSetDescriptionProvider.Sort(kv.Key, kv.Value);
                            }
                        }

                        if (RowsSortInfo != null) {
                            foreach (var kv in RowsSortInfo) {
                                cellSetDescriptionProvider.Sort(kv.Key, kv.Value);
                            }
                        }
                        pivotGridModelProvider = new Lanvafen.Olap.Core.Providers.PivotGridModelProvider(cellSetDescriptionProvider, IsWriteProperties, null);
                        // Builds the whole grid, unlike GenerateRangedPivotGridModel, which asks
                        // the provider only for a window of cells.
                        pivotGrid = pivotGridModelProvider.GetFullPivotGrid();
                        // Stored under userName, which is the same value as login, so later
                        // lookups with the same triple find this model.
                        Lanvafen.Olap.Core.Managers.QueryStorageManager.AddPivot(query, userName, args.Connection, pivotGrid);
                    }

                    // Serialized with Newtonsoft.Json before the model and provider are disposed.
                    // A model taken from storage leaves the provider null, so only the model is
                    // disposed then.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(pivotGrid);
                    if (pivotGrid != null) {
                        pivotGrid.Dispose();
                    }
                    if (pivotGridModelProvider != null) {
                        pivotGridModelProvider.Dispose();
                    }
                    return json;
                }                
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            // Reached when args is null or after an exception has been recorded.
            return string.Empty;
        }

        /// <summary>
        /// Генерация модели PivotGridModel.
        /// </summary>
        /// <param name="isForciblyRunQuery">Индикатор принудительного выполнения запроса.</param>
        /// <param name="IsWriteProperties">Индикатор необходимости выгрузки свойств</param>
        /// <param name="dataReorganizationTypes">Параметр, определяющий способ формирования таблицы ответа</param>
        /// <param name="schema">Параметры запроса</param>
        /// <param name="query">Mdx запрос</param>        
        /// <param name="ColumnsSortInfo">Модель сортировки по колонкам</param>
        /// <param name="RowsSortInfo">Модель сортировки по строкам</param>
        /// <param name="upgPath">Путь к папке всех пользователей по умолчнию</param>
        /// <returns>Модель сводной таблицы</returns>
        public string GenerateRangedPivotGridModel(bool isForciblyRunQuery,
                                             bool IsWriteProperties,
                                             DataReorganizationTypes dataReorganizationTypes,
                                             string schema,
                                             string query,
                                             int startColumn,
                                             int startRow,
                                             int endColumn,
                                             int endRow,
                                             List<KeyValuePair<string, SortByPropertyDescriptor>> ColumnsSortInfo,
                                             List<KeyValuePair<string, SortByPropertyDescriptor>> RowsSortInfo,
                                             string userName,
                                             string upgPath) {

            // Same flow as GeneratePivotGridModel, including the forced removal and the
            // stored-model lookup. A model built here covers only the requested window and is not
            // added to storage. Only models already stored, such as those from
            // GeneratePivotGridModel, are returned from storage.
            Lanvafen.Olap.Core.Common.MdxQueryArgs args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Common.MdxQueryArgs>(schema);
            var jSerializer = new JavaScriptSerializer();
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GenerateRangedPivotGridModel",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {
                if (args != null) {
                    Lanvafen.Olap.Core.Common.PivotGridModel pivotGrid = null;
                    Lanvafen.Olap.Core.Providers.PivotGridModelProvider pivotGridModelProvider = null;
                    Lanvafen.Olap.Core.Managers.QueryStorageManager.UPGPath = upgPath;
                    if (isForciblyRunQuery) {
                        Lanvafen.Olap.Core.Managers.QueryStorageManager.RemovePivot(query, userName, args.Connection);
                    }
                    if (Lanvafen.Olap.Core.Managers.QueryStorageManager.IsExist(query, userName, args.Connection)) {
                        pivotGrid = Lanvafen.Olap.Core.Managers.QueryStorageManager.GetPivot(query, userName, args.Connection) as Lanvafen.Olap.Core.Common.PivotGridModel;
                    } else {
                        var cellSetDescriptionProvider = GetQueryExecuter(args.Connection).GetCellSetDescriptionProvider(query, dataReorganizationTypes);

                        if (ColumnsSortInfo != null) {
                            foreach (var kv in ColumnsSortInfo) {
                                cellSetDescriptionProvider.Sort(kv.Key, kv.Value);
                            }
                        }

                        if (RowsSortInfo != null) {
                            foreach (var kv in RowsSortInfo) {
                                cellSetDescriptionProvider.Sort(kv.Key, kv.Value);
                            }
                        }
                        pivotGridModelProvider = new Lanvafen.Olap.Core.Providers.PivotGridModelProvider(cellSetDescriptionProvider, IsWriteProperties, null);

                        // The four indices bound the window that GetRangedPivotGrid builds.
                        // Whether the end indices are inclusive is decided inside the provider.
                        pivotGrid = pivotGridModelProvider.GetRangedPivotGrid(startColumn, startRow, endColumn, endRow);
                    }

                    // The ranged model is serialized with JavaScriptSerializer, while the
                    // full-grid method uses Newtonsoft.Json.
                    string json = jSerializer.Serialize(pivotGrid);
                    if (pivotGrid != null) {
                        pivotGrid.Dispose();
                    }
                    if (pivotGridModelProvider != null) {
                        pivotGridModelProvider.Dispose();
                    }
                    return json;
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Получение списка действий над ячейкой
        /// </summary>
        public string GetActions(string schema) {


            // The schema is parsed and its fields are read before the try block. A malformed
            // schema, or one that parses to null, therefore throws to the caller instead of
            // producing an Error descriptor.
            LoadActionsSchema loadActionsSchema = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<LoadActionsSchema>(schema);
            string connection = loadActionsSchema.Connection;
            string tupleString = loadActionsSchema.TupleString;
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            // The connection and tuple are logged in LogInfo's Schema and SchemaType slots.
            LogInfo logData = new LogInfo() {
                MethodName = "GetActions",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = connection,
                SchemaType = tupleString
            };
            string resultXmlString;
            try {
                // Fetches the actions defined for the tuple in the named cube and returns them as
                // XML inside a descriptor of Unknown content type.
                List<ActionObj> actionObjs = GetQueryExecuter(connection).GetAction(tupleString, loadActionsSchema.CubeName);
                resultXmlString = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(actionObjs);
                var resultDescriptior = new InvokeResultDescriptor(resultXmlString, InvokeContentType.Unknown);
                return InvokeResultDescriptor.Serialize(resultDescriptior);
            } catch (Exception exc) {
                logData.Exc = exc;
                // A failure still returns a serialized descriptor, carrying only the exception
                // message with the Error content type.
                var resultDescriptior = new InvokeResultDescriptor(exc.Message, InvokeContentType.Error);
                return InvokeResultDescriptor.Serialize(resultDescriptior);
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetConnectionId(string schemaType, string schema) {
            // Enum.Parse ignores case and throws for a name that is not an OlapActionTypes member.
            // Only GetMetadata and ExecuteQuery schemas yield a connection id; every other action
            // type yields null, which makes Impersonate skip them.
            OlapActionTypes olapActionType = (OlapActionTypes)Enum.Parse(typeof(OlapActionTypes), schemaType, true);
            switch (olapActionType) {
                case OlapActionTypes.GetMetadata:
                    var args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Metadata.MetadataQuery>(schema);
                    return args.Connection;
                case OlapActionTypes.ExecuteQuery:
                    var args2 = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Common.MdxQueryArgs>(schema);
                    return args2.Connection;
                default:
                    return null;
            }
        }

        private WindowsImpersonationContext Impersonate(string schemaType, string schema) {
            // Returns a context only when a connection id, the Resolver, the resolved connection
            // info and its credentials are all present. Otherwise it returns null and the request
            // runs under the current identity. The caller owns the returned context and must
            // dispose it to revert the impersonation.
            string connectionId = GetConnectionId(schemaType, schema);
            if (connectionId == null || Resolver == null) {
                return null;
            }

            var connectionInfo = Resolver.GetConnectionInfo(connectionId);
            if (connectionInfo == null || connectionInfo.Credentials == null) {
                return null;
            }

            return connectionInfo.Credentials.Impersonate();
        }

        /// <summary>
        /// Попытка открыть строку подключения.
        /// </summary>
        protected string CheckConnectionString(string schema) {
            // Verifies a connection by opening it. The connection id from the schema is resolved
            // and an AdomdConnection is opened. On success the descriptor carries the connection
            // id as content. On failure the inner catch records and rethrows, and the outer catch
            // turns the full exception text into an Error descriptor.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "CheckConnectionString",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            try {
                OlapActionBase olapActionBase = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<OlapActionBase>(schema);

                string connection = olapActionBase.Connection;

                //Проверка строки подключения.
                var adomdConnection = new AdomdConnection(ResolveConnectionString(connection));
                try {
                    adomdConnection.Open();
                    if (adomdConnection.Cubes.Count < 0 && connection.Contains(":\\")) {
                        return "Quantity of cubes to equally zero or there was a connection error to a local cube.";
                    }
                } catch (Exception exc) {
                    logData.Exc = exc;
                    throw;
                } finally {
                    // Close(true) also ends the server session, and this runs even when Open
                    // failed. The log entry is written here, inside the inner finally, so it
                    // reflects only the open attempt.
                    adomdConnection.Close(true);
                    adomdConnection.Dispose();
                    if (logData.Exc == null) {
                        log.Info(logData);
                    } else {
                        log.Error(logData);
                    }
                }
                // The descriptor's content is the connection id itself, not a resolved connection
                // string.
                return InvokeResultDescriptor.Serialize(new InvokeResultDescriptor(connection));
            } catch (Exception exc) {
                return InvokeResultDescriptor.Serialize(new InvokeResultDescriptor() {
                    Content = exc.ToString(),
                    ContentType = InvokeContentType.Error
                });
            }


        }

        /// <summary>
        /// Обработка запроса
        /// </summary>
        public virtual string PerformOlapServiceAction(string schemaType, string schema, string userName) {
            // Starts the request timer here; the elapsed time is traced in the finally block
            // whatever the outcome.
            DateTime start = DateTime.Now;

            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            // Unlike most log entries here, this one carries the full schema and schema type, so
            // the logged request can be matched to its result.
            LogInfo logData = new LogInfo() {
                MethodName = "PerformOlapServiceAction",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = schema,
                SchemaType = schemaType
            };

            WindowsImpersonationContext impersonationContext = null;
            try {
                // Writes directly to System.Diagnostics.Trace, so this line and the completion
                // line in finally are not gated by _disableTrace.
                Trace.TraceInformation("{0}, Lanvafen Info: PerformOlapServiceAction \r\n SCHEMA_TYPE: {1} \r\n SCHEMA: {2} \r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), schemaType, schema);
                // Impersonation starts before dispatch, so handlers that open connections run
                // under the resolved credentials. It is undone in the finally block.
                impersonationContext = Impersonate(schemaType, schema);
                // Enum.Parse ignores case and throws for an unknown name. That exception is caught
                // below and returned as an Error descriptor.
                object parsedSchemaType = Enum.Parse(typeof(OlapActionTypes), schemaType, true);
                if (parsedSchemaType != null) {
                    var olapActionType = (OlapActionTypes)parsedSchemaType;
                    switch (olapActionType) {
                        case OlapActionTypes.ExportExcel:
                            return PerformExportExcel(schema);

                        case OlapActionTypes.GetMetadata:
                            return GetMetaData(schema);
                        case OlapActionTypes.StorageAction:
                            return PerformStorageAction(schema, userName);
                        case OlapActionTypes.ExecuteQuery:
                            return ExecuteQuery(schema);
                        case OlapActionTypes.LoadActions:
                            return GetActions(schema);

                        case OlapActionTypes.ProcessCubeAction:
                            return ProcessCubeAction(schema);

                        case OlapActionTypes.CheckConnectionString:
                            return CheckConnectionString(schema);
                    }
                }
                // Action types without a case above fall through to an empty, default descriptor.
                var resultDescriptor = new InvokeResultDescriptor();
                return InvokeResultDescriptor.Serialize(resultDescriptor);
            } catch (Exception exc) {
                logData.Exc = exc;
                // Content holds exc.ToString(), so the message, type and stack trace all go back
                // in the Error descriptor.
                var resultDescriptor = new InvokeResultDescriptor() {
                    Content = exc.ToString(),
                    ContentType = InvokeContentType.Error
                };
                Trace.TraceError("{0} PerformOlapServiceAction ERROR: {1}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), exc.ToString());

                return InvokeResultDescriptor.Serialize(resultDescriptor);
            } finally {
                // Disposing the context reverts to the original identity after the response has
                // been built and before the logs are written.
                if (impersonationContext != null) {
                    impersonationContext.Dispose();
                }
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
                Trace.TraceInformation("{0}, Lanvafen Info: PerformOlapServiceAction: {1} completed \r\n time: {2} \r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), schemaType, (DateTime.Now - start).ToString());
            }
        }

        private string PerformExportExcel(string schema) {
            // The schema is read as ExportOptions first. Only a null result makes the code read it
            // again as DrillThroughtExportOptions, and the two overloads of ExportExcel then build
            // the file.
            var exportOptions = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<ExportOptions>(schema);

            Lanvafen.Olap.Core.Common.ExcelExportResult excelExportResult;

            if (exportOptions == null) {
                var drillThroughtexportOptions =
                    Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<
                        DrillThroughtExportOptions>(schema);

                excelExportResult = ExportExcel(drillThroughtexportOptions);
            } else {
                excelExportResult = ExportExcel(exportOptions);
            }

            // The export result is written as XML and wrapped in a descriptor of Unknown content
            // type.
            var resultContent = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(excelExportResult);

            var resultDescriptor = new InvokeResultDescriptor(resultContent, InvokeContentType.Unknown);

            return InvokeResultDescriptor.Serialize(resultDescriptor);
        }

        public ExcelExportResult ExportExcel(ExportOptions exportOptions) {
            // Prefers cell data sent by the client. When CompressedCellSetDataString is present,
            // it is decompressed and deserialized into a CellSetDataProvider. The worker for the
            // requested kind converts the data to workbook bytes, which are then returned inline
            // or placed behind a download link.
            CellSetDataProvider cellSetDataProvider = null;

            if (!string.IsNullOrEmpty(exportOptions.CompressedCellSetDataString)) {
                try {
                    CellSetData cellSetData =
                        CellSetData.Deserialize(
                            Lanvafen.ZipLib.ZipCompressor.DecompressFromBase64String(
                                exportOptions.CompressedCellSetDataString));

                    cellSetDataProvider =
                        new CellSetDataProvider(cellSetData,
                            exportOptions.DataReorganizationType, exportOptions.MeasureItemsOrder);

                } catch (Exception) {
                }
            }

            if (cellSetDataProvider == null) {
                // Runs the stored Query against the server through a pooled connection, using the
                // same reorganization type and measure order as the client data would have.
                DefaultQueryExecuter queryExecuter = GetQueryExecuter(exportOptions.ConnectionId);
                cellSetDataProvider = queryExecuter.GetCellSetDescriptionProvider(exportOptions.Query,
                    exportOptions.DataReorganizationType, exportOptions.MeasureItemsOrder);
            }

            // GetExportExcelWorker throws ArgumentOutOfRangeException for kinds other than Xlsx
            // and Xml, and that exception propagates to PerformOlapServiceAction.
            var content = GetExportExcelWorker(exportOptions.ExcelExportKind).Export(cellSetDataProvider, exportOptions);

            var excelExportResult = new ExcelExportResult {
                ExcelExportKind = exportOptions.ExcelExportKind,
                FileName = exportOptions.FileName
            };

            // Inline delivery is used when it is requested or when no FileDownloadService is
            // configured. The bytes are Base64-encoded, and that text is compressed and
            // Base64-encoded again. A 3,000-byte workbook, for example, first becomes a
            // 4,000-character string before compression. The client must undo both layers.
            if (exportOptions.DeliveryKind == ExcelExportDeliveryKind.Content || FileDownloadService == null) {
                excelExportResult.ResultContent = Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(Convert.ToBase64String(content));
            } else {
                // The link lasts two minutes, and the localized ExcelExportError text is handed to
                // the service along with the file name and bytes.
                excelExportResult.Url = FileDownloadService.GetDownloadLink(exportOptions.FileName, content,
                    TimeSpan.FromMinutes(2),Lanvafen.Olap.Core.Localization.ExcelExportError);
            }

            return excelExportResult;
        }

        public ExcelExportResult ExportExcel(DrillThroughtExportOptions exportOptions) {
            // Here the compressed string holds a DrillThroughWrapper as XML, not CellSetData, and
            // there is no server fallback: a bad string throws to the caller. ExcelExportKind is
            // copied into the result, but the bytes always come from DrillThroughExportManager.
            // Delivery follows the same rules as the other overload.
            var wrapper =
                Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<DrillThroughWrapper>(
                    Lanvafen.ZipLib.ZipCompressor.DecompressFromBase64String(exportOptions.CompressedCellSetDataString));
            var excelExportResult = new ExcelExportResult {
                ExcelExportKind = exportOptions.ExcelExportKind,
                FileName = exportOptions.FileName
            };

            byte[] content;

            using (var memoryStream = new MemoryStream()) {
                var exportManager = new Lanvafen.Olap.Core.Managers.DrillThroughExportManager();
                exportManager.ExportToExcel(memoryStream, wrapper);

                // ToArray copies everything written to the stream before the using block disposes
                // it.
                content = memoryStream.ToArray();
            }

            if (exportOptions.DeliveryKind == ExcelExportDeliveryKind.Content || FileDownloadService == null) {
                excelExportResult.ResultContent =
                    Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(Convert.ToBase64String(content));
            } else {
                excelExportResult.Url = FileDownloadService.GetDownloadLink(exportOptions.FileName, content,
                    TimeSpan.FromMinutes(2), Lanvafen.Olap.Core.Localization.ExcelExportError);                
            }

            return excelExportResult;
        }

        /// <summary>
        /// Проверка существования имени базы и исправление его в случае необходимости
        /// </summary>
        public string CheckDataBaseName(string connectionId, string databaseName) {
            // Returns databaseName unchanged when it is non-empty. When it is null or empty and a
            // Resolver exists, the method opens a connection and returns that connection's current
            // Database. For example, ('c1', '') on a connection whose default catalog is Sales
            // returns Sales, while ('c1', 'HR') returns HR even though a connection is still
            // opened. Errors are logged and the input value is returned.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "CheckDataBaseName",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            var newDatabaseName = databaseName;

            try {
                if (Resolver != null) {
                    var adomdConnection = new AdomdConnection(ResolveConnectionString(connectionId));
                    adomdConnection.Open();

                    if (String.IsNullOrEmpty(newDatabaseName)) {
                        newDatabaseName = adomdConnection.Database;
                    }

                    adomdConnection.Close();
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return newDatabaseName;
        }

        private string ProcessCubeAction(string schema) {
            try {
                // Dispatches in two levels. The outer schema names the action kind and carries the
                // real arguments as a second XML string in SerializedArgs, which each case parses
                // into its own argument type.
                var processCubeControlAction = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<ProcessCubeControlAction>(schema); 

                // Every handler's string result is wrapped the same way, with the Unknown content
                // type, so the client tells success from failure only by the content type.
                Func<string, string> resultSerialiser = (s) => InvokeResultDescriptor.Serialize(new InvokeResultDescriptor(s, InvokeContentType.Unknown));

                switch (processCubeControlAction.ProcessCubeActionKind) {
                    case ProcessCubeActionKind.CheckDataBaseName: {
                            var serializedProcessCubeControlActionArgs = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<CheckDataBaseNameArgs>(processCubeControlAction.SerializedArgs); 

                            return resultSerialiser(CheckDataBaseName(serializedProcessCubeControlActionArgs.ConnectionId, serializedProcessCubeControlActionArgs.DatabaseName));
                        }
                    case ProcessCubeActionKind.CancelProcessCube: {
                            var serializedProcessCubeControlActionArgs = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<CancelProcessCubeArgs>(processCubeControlAction.SerializedArgs); 

                            return resultSerialiser(CancelProcessCube(serializedProcessCubeControlActionArgs.ConnectionId));
                        }
                    case ProcessCubeActionKind.GetProcessCubeDate: {
                            var serializedProcessCubeControlActionArgs = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<GetProcessCubeDateArgs>(processCubeControlAction.SerializedArgs); 

                            return resultSerialiser(GetProcessCubeDate(serializedProcessCubeControlActionArgs.ConnectionId, serializedProcessCubeControlActionArgs.DatabaseName, serializedProcessCubeControlActionArgs.CubeName, serializedProcessCubeControlActionArgs.UICultureName));
                        }
                    case ProcessCubeActionKind.RefreshCube: {
                            var serializedProcessCubeControlActionArgs = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<RefreshCubeArgs>(processCubeControlAction.SerializedArgs); 

                            return resultSerialiser(RefreshCube(serializedProcessCubeControlActionArgs.ConnectionId, serializedProcessCubeControlActionArgs.DatabaseName, serializedProcessCubeControlActionArgs.CubeName));
                        }
                    case ProcessCubeActionKind.ProcessCube: {
                            var serializedProcessCubeControlActionArgs = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<ProcessCubeControlActionArgs>(processCubeControlAction.SerializedArgs); 

                            return resultSerialiser(ProcessCube(serializedProcessCubeControlActionArgs.ConnectionId, serializedProcessCubeControlActionArgs.DatabaseName, serializedProcessCubeControlActionArgs.CubeName));
                        }
                    case ProcessCubeActionKind.GetTrace:
                        // GetTrace takes no arguments, so SerializedArgs is not read for this
                        // kind.
                        return resultSerialiser(GetTrace());
                    default:
                        // An unknown kind throws, and the catch below turns it into an Error
                        // descriptor.
                        throw new ArgumentOutOfRangeException();
                }
            } catch (Exception exc) {
                // Errors carry only the message, and this descriptor is written with Obj2XmlStr
                // instead of InvokeResultDescriptor.Serialize.
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(new InvokeResultDescriptor(exc.Message, InvokeContentType.Error));
            }
        }

        /// <summary>
        /// Проверка состояния перспекивы куба
        /// </summary>
        private string CheckCubeNamePerspective(string connectionId, string databaseName, string cubeName) {
            // Maps a perspective to the cube it is built on. The cubes schema rowset is restricted
            // by catalog and cube name, and a non-empty BASE_CUBE_NAME in the first row replaces
            // the name. A plain cube has an empty base name and keeps its own name. An error,
            // including an empty rowset, is logged and the input name is returned.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "CheckCubeNamePerspective",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            var _cube = cubeName;

            try {
                if (Resolver != null) {
                    var adomdConnection = new AdomdConnection(ResolveConnectionString(connectionId));

                    adomdConnection.Open();

                    // The restriction array follows the cubes rowset column order: catalog,
                    // schema, cube name, cube source and base cube name. Null entries leave those
                    // columns unfiltered.
                    var dataSet = adomdConnection.GetSchemaDataSet(AdomdSchemaGuid.Cubes, new object[] { databaseName, null, cubeName, null, null });
                    var bMDXName = dataSet.Tables[0].Rows[0]["BASE_CUBE_NAME"].ToString();
                    if (!String.IsNullOrEmpty(bMDXName)) {
                        _cube = bMDXName;
                    }
                    adomdConnection.Close();
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return _cube;
        }

        /// <summary>
        /// Запуск процесса обработки куба
        /// </summary>
        public string ProcessCube(string connectionId, string databaseName, string cubeName) {
            // Runs a full process of one cube through Analysis Management Objects. Returns an
            // empty string on success or the exception message on failure, and without a Resolver
            // it returns an empty string without doing anything.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "ProcessCube",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            string resultCheck = string.Empty;

            // Both lookups run outside the try block. Each swallows its own errors and falls back
            // to its input, so processing can still be attempted with the names as given.
            var _databaseName = CheckDataBaseName(connectionId, databaseName);
            var _cubeName = CheckCubeNamePerspective(connectionId, _databaseName, cubeName);
            try {
                if (Resolver != null) {

                    var server = new Server();

                    server.Connect(ResolveConnectionString(connectionId));

                    // The dictionary is shared between concurrent requests on this instance, so
                    // every access takes the lock. CancelProcessCube can reach this Server from
                    // another call while processing runs. A later ProcessCube for the same
                    // connection id replaces the entry.
                    lock (_processCubeServerDict) {
                        _processCubeServerDict[connectionId] = server;
                    }

                    var db = server.Databases.GetByName(_databaseName);

                    var cubeToProcess = db.Cubes.GetByName(_cubeName);

                    // Blocks until processing and its captured commands finish, while trace events
                    // add progress text to _traceMessage.
                    UseSessionTrace(server, cubeToProcess);

                    server.Disconnect();
                }
            } catch (Exception exc) {
                logData.Exc = exc;
                resultCheck = exc.Message;

                // On failure the entry is set to null rather than removed, so a later
                // CancelProcessCube for this id finds null and does nothing.
                lock (_processCubeServerDict) {
                    _processCubeServerDict[connectionId] = null;

                }
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return resultCheck;
        }

        private void UseSessionTrace(Server server, Cube cubeToProcess) {
            // Subscribes to the server's session trace and starts it, then switches CaptureXml on.
            // With capture on, Process records its command instead of sending it.
            // ExecuteCaptureLog then sends the captured commands transactionally, not in parallel,
            // and with affected objects processed, so trace events arrive while the server works.
            SessionTrace trace = server.SessionTrace;

            // The handlers added below are separate delegate instances. Removal in finally still
            // works because delegates over the same method and target compare equal.
            TraceEventHandler eventHandler = new TraceEventHandler(OnTraceEvent);
            TraceStoppedEventHandler stoppedEventHandler = new TraceStoppedEventHandler(OnTraceStopped);

            trace.OnEvent += new TraceEventHandler(OnTraceEvent);
            trace.Stopped += new TraceStoppedEventHandler(OnTraceStopped);
            trace.Start();

            try {
                bool oldCaptureXml = server.CaptureXml;

                server.CaptureXml = true;
                cubeToProcess.Process(ProcessType.ProcessFull);
                server.ExecuteCaptureLog(true, false, true);
                server.CaptureXml = oldCaptureXml;
            } finally {
                // Stopping the trace and unsubscribing in finally keeps handlers from piling up on
                // the server's SessionTrace when processing throws.
                trace.Stop();
                trace.OnEvent -= eventHandler;
                trace.Stopped -= stoppedEventHandler;
            }
        }

        private void OnTraceEvent(object sender, TraceEventArgs e) {
            // Keeps only progress-report begin, end and error events, and skips the subclass with
            // value 32. Each kept TextData is appended with a trailing '|', so texts A then B give
            // 'A|B|'.
            if (e.EventClass == TraceEventClass.ProgressReportBegin || e.EventClass == TraceEventClass.ProgressReportEnd || e.EventClass == TraceEventClass.ProgressReportError) {
                if (e.EventSubclass != (TraceEventSubclass)32) {
                    _traceMessage += e.TextData + "|";
                }
            }
        }

        /// <summary>
        /// Does nothing when the trace stops.
        /// </summary>
        private void OnTraceStopped(ITrace sender, TraceStoppedEventArgs e) {
        }

        /// <summary>
        /// Отмена процесса обработки куба
        /// </summary>
        public string CancelProcessCube(string connectionId) {
            // Looks up the Server that ProcessCube stored for this connection id and cancels the
            // command running in that server's session. A missing or null entry does nothing and
            // returns an empty string. A failure returns its message.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "CancelProcessCube",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            string resultCheck = string.Empty;

            try {
                Server server;
                lock (_processCubeServerDict) {
                    // The lookup is done under the same lock as ProcessCube's writes, and the
                    // returned Server is used after the lock is released.
                    server = _processCubeServerDict.GetValueOrDefault(connectionId, null);
                }

                if (server != null) {
                    server.CancelCommand(server.SessionID);
                }
            } catch (Exception exc) {
                logData.Exc = exc;
                resultCheck = exc.Message;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return resultCheck;
        }

        /// <summary>
        /// Загрузка информации о дате и времени последней обработки куба
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetProcessCubeDate(string connectionId, string databaseName, string cubeName, string UICultureName) {
            // Returns the cube's LastProcessed time as text after the same database defaulting and
            // perspective mapping as ProcessCube. Without a Resolver, or on any error, the result
            // is an empty string.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetProcessCubeDate",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            string resultCheck = string.Empty;

            var _databaseName = CheckDataBaseName(connectionId, databaseName);
            var _cubeName = CheckCubeNamePerspective(connectionId, _databaseName, cubeName);

            try {
                if (Resolver != null) {

                    var server = new Server();

                    server.Connect(ResolveConnectionString(connectionId));

                    var db = server.Databases.GetByName(_databaseName);

                    var cubeToProcess = db.Cubes.GetByName(_cubeName);

                    // Day-first unless UICultureName is exactly 'en-US', which gets month-first.
                    // Day 3 of month 4 at 14:05 thus prints as 03/04/yyyy 14:05 by default and as
                    // 04/03/yyyy 14:05 for en-US. The '/' and ':' in the pattern are culture
                    // separators, so the thread's current culture can change them.
                    string format = "dd/MM/yyyy HH:mm";
                    if (UICultureName == "en-US") {
                        format = "MM/dd/yyyy HH:mm";
                    }
                    resultCheck = cubeToProcess.LastProcessed.ToString(format);

                    server.Disconnect();
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return resultCheck;
        }

        /// <summary>
        /// Пересоздание куба (выполняется в случае исключения после выполнения процесса обработки)
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string RefreshCube(string connectionId, string databaseName, string cubeName) {

            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "RefreshCube",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            string resultCheck = string.Empty;

            try {

            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return resultCheck;
        }

        public string GetTrace() {
            // Returns all progress text collected so far on this instance, and reading it does not
            // clear it.
            return _traceMessage;
        }

        public bool CanProcessCube(string connectionId, string databaseName, string cubeName) {
            // Asks the server whether a full process is possible for the cube, after the same
            // database defaulting and perspective mapping as ProcessCube. Any error, or a missing
            // Resolver, gives false.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "CanProcessCube",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            bool result = false;

            var _databaseName = CheckDataBaseName(connectionId, databaseName);
            var _cubeName = CheckCubeNamePerspective(connectionId, _databaseName, cubeName);

            try {
                if (Resolver != null) {

                    var server = new Server();

                    server.Connect(ResolveConnectionString(connectionId));

                    var db = server.Databases.GetByName(_databaseName);

                    var cubeToProcess = db.Cubes.GetByName(_cubeName);

                    result = cubeToProcess.CanProcess(ProcessType.ProcessFull);
                    server.Disconnect();
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }

            return result;
        }

        /// <summary>
        /// Генерация MDX запроса из внутренней структуры макета MdxLayout
        /// </summary>
        public string RunGeneratorMdx(string strJsonLayout) {

            // Builds MDX from a client JSON layout by copying fields by hand. It fills an
            // MdxLayoutBody, serializes it to JSON with JavaScriptSerializer and passes it to
            // GenerateMdxQuery. Any failure is logged and gives an empty string.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "PerformOlapServiceAction",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {
                dynamic dynamicLayout = new System.Dynamic.ExpandoObject();
                dynamicLayout = Newtonsoft.Json.JsonConvert.DeserializeObject(strJsonLayout);

                // Only the cube, subcube and designer settings come from the JSON. MDX text,
                // header, footer and query state start empty, and the four area lists start empty
                // and are filled below.
                Lanvafen.Olap.Core.Common.MdxLayoutBody mdxLayoutBody = new Lanvafen.Olap.Core.Common.MdxLayoutBody() {

                    CubeName = dynamicLayout.Cube,
                    SubCubeGlobal = dynamicLayout.SubCube,
                    MDXQuery = "",
                    DesignerSetting = dynamicLayout.mdxDesignerSetting,
                    HeaderXamlTextGrid = "",
                    FooterXamlTextGrid = "",
                    MDXQueryState = String.Empty,
                    AreaWrappersRows = new List<MdxItemWrapper>(),
                    AreaWrappersColumns = new List<MdxItemWrapper>(),
                    AreaWrappersData = new List<MdxItemWrapper>(),
                    AreaWrappersFilter = new List<MdxItemWrapper>()
                };

                #region Rows
                // Entries with a null UniqueName are skipped. A missing or null area list makes
                // the foreach throw, which ends in the empty-string return.
                foreach (var rows in dynamicLayout.AreaWrappersRows) {
                    if (rows.UniqueName != null) {
                        var AreaWrappersItem = new MdxItemWrapper();
                        // Row, column and filter items keep the given AreaItemWrapperType or fall
                        // back to a hierarchy item. Every item is marked as coming from a user
                        // hierarchy.
                        AreaWrappersItem.AreaItemType = rows.AreaItemWrapperType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                        AreaWrappersItem.Caption = rows.Caption;
                        AreaWrappersItem.ParentCubeId = rows.ParentCubeId;
                        AreaWrappersItem.UniqueName = rows.UniqueName;
                        AreaWrappersItem.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;

                        mdxLayoutBody.AreaWrappersRows.Add(AreaWrappersItem);
                    }
                }
                #endregion Rows

                #region Columns
                foreach (var columns in dynamicLayout.AreaWrappersColumns) {
                    if (columns.UniqueName != null) {
                        var AreaWrappersItem = new MdxItemWrapper();
                        AreaWrappersItem.AreaItemType = columns.AreaItemWrapperType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                        AreaWrappersItem.Caption = columns.Caption;
                        AreaWrappersItem.ParentCubeId = columns.ParentCubeId;
                        AreaWrappersItem.UniqueName = columns.UniqueName;
                        AreaWrappersItem.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;
                        mdxLayoutBody.AreaWrappersColumns.Add(AreaWrappersItem);
                    }
                }

                #endregion Columns

                #region Data
                foreach (var data in dynamicLayout.AreaWrappersData) {
                    if (data.UniqueName != null) {
                        var AreaWrappersItem = new MdxItemWrapper();
                        // Data items are always typed as measures whatever the JSON says, and they
                        // are the only ones to copy DisplayFolder.
                        AreaWrappersItem.AreaItemType = AreaItemWrapperType.Measure_AreaItemWrapper;
                        AreaWrappersItem.Caption = data.Caption;
                        AreaWrappersItem.Name = data.Name;
                        AreaWrappersItem.DisplayFolder = data.DisplayFolder;

                        AreaWrappersItem.ParentCubeId = data.ParentCubeId;
                        AreaWrappersItem.UniqueName = data.UniqueName;
                        AreaWrappersItem.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;

                        mdxLayoutBody.AreaWrappersData.Add(AreaWrappersItem);
                    }
                }
                #endregion Data

                #region Filter

                foreach (var filters in dynamicLayout.AreaWrappersFilter) {
                    if (filters.UniqueName != null) {
                        var AreaWrappersItem = new MdxItemWrapper();
                        AreaWrappersItem.AreaItemType = filters.AreaItemWrapperType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                        AreaWrappersItem.Caption = filters.Caption;
                        // Filters copy Name as data items do, but not DisplayFolder.
                        AreaWrappersItem.Name = filters.Name;

                        AreaWrappersItem.ParentCubeId = filters.ParentCubeId;
                        AreaWrappersItem.UniqueName = filters.UniqueName;
                        AreaWrappersItem.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;

                        mdxLayoutBody.AreaWrappersFilter.Add(AreaWrappersItem);
                    }
                }

                #endregion Filter


                var jSerializer = new JavaScriptSerializer();

                // GenerateMdxQuery reads this JSON back into an MdxLayoutBody, so the property
                // names written here are the ones it reads.
                var mdx = GenerateMdxQuery(jSerializer.Serialize(mdxLayoutBody));
                mdxLayoutBody.Dispose();
                return mdx;
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Генерация MDX запроса из внутренней структуры макета MdxLayout
        /// </summary>
        public List<string> RunGeneratorMdx_New(string strJsonLayout) {

            // Builds the body through JsonMdxLayoutManager and returns a list whose first element
            // is the MDX and whose remaining elements are the body's CustomCellsConditions in
            // order. Two conditions, for example, give a three-element list. Returns null on
            // failure.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "RunGeneratorMdx_New",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = "",
                SchemaType = ""
            };

            try {
                dynamic dynamicLayout = new System.Dynamic.ExpandoObject();
                dynamicLayout = Newtonsoft.Json.JsonConvert.DeserializeObject(strJsonLayout);

                var jsonMdxLayoutManager = new Lanvafen.Olap.Core.Managers.JsonMdxLayoutManager();
                Lanvafen.Olap.Core.Common.MdxLayoutBody mdxLayoutBody = jsonMdxLayoutManager.GenerateMdxLayoutBody(dynamicLayout);

                var jSerializer = new JavaScriptSerializer();

                var mdx = GenerateMdxQuery(jSerializer.Serialize(mdxLayoutBody));


                var strMdxQueries = new List<string>() { mdx};
                strMdxQueries.AddRange(mdxLayoutBody.CustomCellsConditions);
                mdxLayoutBody.Dispose();

                return strMdxQueries;
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return null;
        }

        private string ExecuteQuery(string schema) {
            // Runs the MDX in the schema according to its query type and returns a descriptor with
            // session and connection headers. Update and transaction commands give an empty
            // UpdateResult. Select gives the cell set description compressed and flagged as an
            // archive. DrillThrough gives the rows as a DataTable in XML.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "PerformOlapServiceAction",
                BeginTime = DateTime.Now.ToLongTimeString(),
                Schema = schema
            };

            var resultDescriptor = new InvokeResultDescriptor();
            try {
                var sessionId = string.Empty;
                var args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<MdxQueryArgs>(schema);
                if (args != null) {
                    // The session id is passed by ref to the executer, and whatever value it
                    // leaves is returned in the SessionId header for the next call.
                    sessionId = args.SessionId;

                    // These defaults remain when the query type matches none of the cases below.
                    resultDescriptor.ContentType = InvokeContentType.MultidimData;
                    resultDescriptor.Content = string.Empty;

                    switch (args.Type) {
                        case QueryTypes.Update:
                        case QueryTypes.CommitTransaction:
                        case QueryTypes.RollbackTransaction:
                            resultDescriptor.ContentType = InvokeContentType.UpdateResult;
                            // Each branch handles its own errors through ProcessException. ADOMD,
                            // out-of-memory and invalid-operation errors are written into the
                            // descriptor and execution continues. Any other error is rethrown to
                            // the outer catches. A break inside the try still runs this finally
                            // before leaving the switch.
                            try {
                                GetQueryExecuter(args.Connection).ExecuteNonQuery(args.Query, ref sessionId);
                                resultDescriptor.Content = string.Empty;
                                break;
                            } catch (Exception exc) {
                                if (!ProcessException(resultDescriptor, logData, exc))
                                    throw;
                            } finally {
                                if (logData.Exc == null) {
                                    log.Info(logData);
                                } else {
                                    log.Error(logData);
                                }
                            }
                            break;

                        case QueryTypes.Select:
                            try {
                                var cellSet = GetQueryExecuter(args.Connection).GetCellSetDescription(args.Query, ref sessionId);
                                // Select output is always compressed here and marked IsArchive, so
                                // the optional compression below skips it.
                                resultDescriptor.Content = Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(cellSet);
                                resultDescriptor.IsArchive = true;
                                break;
                            } catch (Exception exc) {
                                if (!ProcessException(resultDescriptor, logData, exc))
                                    throw;
                            } finally {
                                if (logData.Exc == null) {
                                    log.Info(logData);
                                } else {
                                    log.Error(logData);
                                }
                            }
                            break;

                        case QueryTypes.DrillThrough:
                            try {
                                var queryExecuter = GetQueryExecuter(args.Connection);

                                var reader = queryExecuter.ExecuteReader(args.Query, ref sessionId);
                                // A null reader leaves the content empty.
                                if (reader != null) {
                                    var dataTable = Lanvafen.Olap.Core.Helpers.DataTableHelper.Create(reader);
                                    resultDescriptor.Content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(dataTable);
                                }
                                break;
                            } catch (Exception exc) {
                                if (!ProcessException(resultDescriptor, logData, exc))
                                    throw;
                            } finally {
                                if (logData.Exc == null) {
                                    log.Info(logData);
                                } else {
                                    log.Error(logData);
                                }
                            }
                            break;
                    }
                }

                DebugWriteLine("CellSetData size: " + resultDescriptor.Content.Length);

                // Compresses only results not yet archived. An empty UpdateResult, for example, is
                // still compressed when the flag is on.
                if (_useCompression && !resultDescriptor.IsArchive) {
                    DateTime start = DateTime.Now;

                    string compressedString = Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(resultDescriptor.Content);

                    DebugWriteLine("CellSetData compression time: " + (DateTime.Now - start));
                    DebugWriteLine("CellSetData compressed size: " + compressedString.Length);

                    resultDescriptor.Content = compressedString;
                    resultDescriptor.IsArchive = true;
                }

                // The headers are added only when everything above succeeded. The outer catches
                // serialize the descriptor without them.
                resultDescriptor.Headers.Add(new Header("SessionId", sessionId));
                resultDescriptor.Headers.Add(new Header("ConnectionId", args.Connection));
            } catch (TimeoutException ex) {
                logData.Exc = ex;   
                TraceError(String.Format("{0} PerformOlapServiceAction ERROR: {1}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), ex));
                return InvokeResultDescriptor.Serialize(resultDescriptor);                
            } catch (WebException ex) {
                logData.Exc = ex;
                TraceError(String.Format("{0} PerformOlapServiceAction ERROR: {1}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), ex));
                return InvokeResultDescriptor.Serialize(resultDescriptor);
            } catch (Exception exc) {
                logData.Exc = exc;
                resultDescriptor.Content = exc.ToString();
                resultDescriptor.ContentType = InvokeContentType.Error;
                resultDescriptor.IsArchive = false;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return InvokeResultDescriptor.Serialize(resultDescriptor);
        }

        private bool ProcessException(InvokeResultDescriptor result, LogInfo objLogInfo, Exception exception) {
            // Decides whether an error from a query branch is reported to the client or rethrown,
            // and records it on the log entry in every case. An AdomdException is serialized
            // through ADOMDException.Create, OutOfMemoryException maps to a custom error code, and
            // InvalidOperationException passes its message as Error; those return true. Any other
            // type returns false, and the caller rethrows.
            AdomdException adomdEx = exception as AdomdException;
            objLogInfo.Exc = exception;

            if (adomdEx != null) {
                result.Content = ADOMDException.Create(adomdEx).Serialize();
                result.ContentType = InvokeContentType.AdomdException;
                return true;
            }

            OutOfMemoryException outOfMemoryEx = exception as OutOfMemoryException;

            if (outOfMemoryEx != null) {
                result.Content = ADOMDException.Create(ADOMDCustomErrorCode.OutOfMemoryException).Serialize();
                result.ContentType = InvokeContentType.AdomdException;
                return true;
            }

            InvalidOperationException invalOpEx = exception as InvalidOperationException;

            if (invalOpEx != null) {
                result.Content = invalOpEx.Message;
                result.ContentType = InvokeContentType.Error;
                return true;
            }

            return false;
        }

        private void DebugWriteLine(string message) {
        }

        private void TraceInformation(string info) {
            // Writes only while _disableTrace is false.
            if (!_disableTrace) {
                Trace.TraceInformation(info);
            }
        }

        private void TraceError(string error) {
            // Writes only while _disableTrace is false, so the timeout and web-error messages in
            // ExecuteQuery depend on that flag.
            if (!_disableTrace) {
                Trace.TraceError(error);
            }
        }

        private string GenerateMdx(string layout) {

            // Parses the wrapper back from XML and hands its cube, subcube, designer settings,
            // areas, calculated members and named sets to the default MdxQueryBuilder. A null
            // parse or any error returns an empty string.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GenerateMdx",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {
                var mdxLayoutWrapper = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<MdxLayoutWrapper>(layout);

                if (mdxLayoutWrapper != null) {
                    var queryBuilderParameters =
                        new Lanvafen.Olap.Core.Managers.QueryBuilderParameters() {
                            CubeName = mdxLayoutWrapper.CubeName,
                            SubCube = mdxLayoutWrapper.SubCubeGlobal,
                            MdxDesignerSetting = mdxLayoutWrapper.DesignerSetting,
                            AreaWrappersRows = mdxLayoutWrapper.Rows,
                            AreaWrappersColumns = mdxLayoutWrapper.Columns,
                            AreaWrappersFilter = mdxLayoutWrapper.Filters,
                            AreaWrappersData = mdxLayoutWrapper.Data,
                            CalculatedMembers = mdxLayoutWrapper.CalculatedMembers,
                            CalculatedNamedSets = mdxLayoutWrapper.CalculatedNamedSets
                        };

                    string query = Lanvafen.Olap.Core.Managers.MdxQueryBuilder.Default.BuildQuery(queryBuilderParameters);

                    // The wrapper is disposed only when the builder succeeds.
                    mdxLayoutWrapper.Dispose();

                    return query;
                }
            } catch (Exception exc) {
                logData.Exc = exc;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return string.Empty;
        }

        public string GetCubeMetadata(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            // Serializes the full cube metadata. The query type is passed through, so
            // GetCubeMetadata and GetCubeMetadata_AllMembers differ only in what the provider does
            // with it. Exceptions are logged and rethrown for GetMetaData to classify.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetCubeMetadata",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            string content;
            try {
                DateTime startTime = DateTime.Now;
                content = GetOlapMetadataProvider(args.Connection).SerializeCubeMetadata(args.CubeName, args.QueryType);
                return content;
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetCubes(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            // The metadata getters below share one shape. A provider over a pooled connection
            // returns a dictionary, its values are listed and written as XML using the namespace
            // string given to Obj2XmlStr, and exceptions are logged and rethrown for GetMetaData
            // to classify.
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetCubes",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {               
                DateTime startTime = DateTime.Now;
                var cubes = GetOlapMetadataProvider(args.Connection).GetCubes();
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(cubes.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetDimension(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetDimension",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                // Returns one dimension object, so it is serialized directly rather than as a
                // list.
                var dimInfo = GetOlapMetadataProvider(args.Connection).GetDimension(args.CubeName,
                    args.DimensionUniqueName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(dimInfo, "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetDimensions(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetDimensions",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var dims = GetOlapMetadataProvider(args.Connection).GetDimensions(args.CubeName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(dims.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetHierarchies(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetHierarchies",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var hies = GetOlapMetadataProvider(args.Connection).GetHierarchies(args.CubeName, args.DimensionUniqueName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(hies.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetHierarchy(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetHierarchy",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                // Returns one hierarchy object, so it is serialized directly rather than as a
                // list.
                var hieInfo = GetOlapMetadataProvider(args.Connection).GetHierarchy(args.CubeName,
                        args.DimensionUniqueName, args.HierarchyUniqueName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(hieInfo, "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetKPIs(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetKPIs",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var kpis = GetOlapMetadataProvider(args.Connection).GetKPIs(args.CubeName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(kpis.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetLevelProperties(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetLevelProperties",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var propsList = new List<LevelPropertyInfo>();

                // Without a level name, the provider returns a list covering the whole hierarchy.
                // With one, that level's dictionary values are appended to the empty list, so the
                // XML shape is a list either way.
                if (string.IsNullOrEmpty(args.LevelUniqueName)) {
                    propsList = GetOlapMetadataProvider(args.Connection).GetLevelProperties(args.CubeName,
                        args.DimensionUniqueName, args.HierarchyUniqueName);
                } else {
                    var props = GetOlapMetadataProvider(args.Connection).GetLevelProperties(args.CubeName,
                        args.DimensionUniqueName, args.HierarchyUniqueName, args.LevelUniqueName);
                    propsList.AddRange(props.Values);
                }
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(propsList, "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetLevels(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetLevels",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var lvls = GetOlapMetadataProvider(args.Connection).GetLevels(args.CubeName,
                    args.DimensionUniqueName, args.HierarchyUniqueName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(lvls.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetMeasureGroups(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetMeasureGroups",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {
                DateTime startTime = DateTime.Now;                
                var groups = GetOlapMetadataProvider(args.Connection).
                GetMeasureGroups(args.CubeName);
                // The groups value is serialized as returned, without the Values-to-list step used
                // by the other getters.
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(groups, "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetMeasures(Lanvafen.Olap.Core.Metadata.MetadataQuery args) {
            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetMeasures",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {                
                var measures = GetOlapMetadataProvider(args.Connection).GetMeasures(args.CubeName);
                return Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(measures.Values.ToList(), "Lanvafen.UILibrary.Olap");
            } catch (Exception exc) {
                logData.Exc = exc;
                throw;
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
        }

        private string GetMetaData(string schema) {

            // Dispatches a MetadataQuery by its QueryType and wraps the resulting XML in a
            // descriptor. Connection, server-error and metadata-response exceptions become Error
            // descriptors carrying the message. Other exceptions are rethrown to
            // PerformOlapServiceAction, which reports their full text.
            var log4netLog = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "GetMetaData",
                BeginTime = DateTime.Now.ToLongTimeString()
            };
            var startTime = DateTime.Now;
            var resultDescriptor = new InvokeResultDescriptor();
            try {
                string result = null;               
                    try {
                        var args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Lanvafen.Olap.Core.Metadata.MetadataQuery>(schema);
                        if (args != null) {
                            switch (args.QueryType) {
                                case MetadataQueryType.GetCubes:
                                    result = GetCubes(args);
                                    break;
                                case MetadataQueryType.GetMeasures:
                                    result = GetMeasures(args);
                                    break;
                                case MetadataQueryType.GetKPIs:
                                    result = GetKPIs(args);
                                    break;
                                case MetadataQueryType.GetLevels:
                                    result = GetLevels(args);
                                    break;
                                case MetadataQueryType.GetDimensions:
                                    result = GetDimensions(args);
                                    break;
                                case MetadataQueryType.GetHierarchies:
                                    result = GetHierarchies(args);
                                    break;
                                case MetadataQueryType.GetDimension:
                                    result = GetDimension(args);
                                    break;
                                case MetadataQueryType.GetHierarchy:
                                    result = GetHierarchy(args);
                                    break;
                                case MetadataQueryType.GetMeasureGroups:
                                    result = GetMeasureGroups(args);
                                    break;
                                case MetadataQueryType.GetLevelProperties:
                                    result = GetLevelProperties(args);
                                    break;
                                case MetadataQueryType.GetCubeMetadata:
                                case MetadataQueryType.GetCubeMetadata_AllMembers:
                                    result = GetCubeMetadata(args);
                                    break;
                            }
                        }
                        // A null parse, an unmatched query type or an empty result sets the
                        // descriptor to null, and that null is what gets serialized below.
                        if (!String.IsNullOrEmpty(result)) {
                            resultDescriptor.Content = result;
                            // Compressed content replaces the plain XML and is flagged IsArchive,
                            // so the client must decompress before parsing.
                            if (this._useCompression) {
                                startTime = DateTime.Now;

                                string compressedString = Lanvafen.ZipLib.ZipCompressor.CompressAndConvertToBase64String(result);

                                resultDescriptor.Content = compressedString;
                                resultDescriptor.IsArchive = true;
                            }
                            resultDescriptor.ContentType = InvokeContentType.MultidimData;
                        } else {
                            resultDescriptor = null;
                        }
                    } catch (AdomdConnectionException exc) {
                        logData.Exc = exc;
                        resultDescriptor.Content = exc.Message;
                        resultDescriptor.ContentType = InvokeContentType.Error;
                    } catch (AdomdErrorResponseException exc) {
                        logData.Exc = exc;
                        resultDescriptor.Content = exc.Message;
                        resultDescriptor.ContentType = InvokeContentType.Error;
                    } catch (OlapMetadataResponseException exc) {
                        logData.Exc = exc;
                        resultDescriptor.Content = exc.Message;
                        resultDescriptor.ContentType = InvokeContentType.Error;
                    } catch (Exception exc)     {
                        logData.Exc = exc;
                        throw exc;
                    } finally {
                        if (logData.Exc == null) {
                            log4netLog.Info(logData);
                        } else {
                            log4netLog.Error(logData);
                        }
                    }
                return InvokeResultDescriptor.Serialize(resultDescriptor);
            } finally {
                if (logData.Exc == null) {
                    log4netLog.Info(logData);
                } else {
                    log4netLog.Error(logData);
                }
            }
        }

        private string ResolveConnectionString(string connection) {
            // Without a Resolver the id is used as the connection string itself, so in that mode
            // callers pass a full connection string where an id is expected.
            if (Resolver == null) {
                return connection;
            }

            return Resolver.GetConnectionString(connection);
        }

        public OlapMetadataProvider GetOlapMetadataProvider(string Connection) {
            // Each call builds a new provider. ConnectionInfo pairs the id with the resolved
            // string, and the pool decides whether an existing connection is handed out.
            var connectionInfo = new Lanvafen.Olap.Core.Common.ConnectionInfo(Connection, ResolveConnectionString(Connection));
            return new OlapMetadataProvider(connectionInfo, _adomdConnectionPool.GetConnection(connectionInfo));
        }

        public DefaultQueryExecuter GetQueryExecuter(string Connection) {
            // Each call builds a new executer over a connection obtained from the pool for the
            // same ConnectionInfo pairing.
            var connectionInfo = new Lanvafen.Olap.Core.Common.ConnectionInfo(Connection, ResolveConnectionString(Connection));
            return new DefaultQueryExecuter(connectionInfo, _adomdConnectionPool.GetConnection(connectionInfo));
        }

        private Lanvafen.Olap.Core.Managers.IExportExcelWorker GetExportExcelWorker(ExcelExportKind kind) {
            // Only Xlsx and Xml have workers; any other kind throws ArgumentOutOfRangeException
            // naming the kind.
            switch (kind) {
                case ExcelExportKind.Xlsx:
                    return new Lanvafen.Olap.Core.Managers.XlsxOpenXmlExportManager();
                case ExcelExportKind.Xml:
                    return new Lanvafen.AgOlap.Export.XmlExportWorker();
                default:
                    throw new ArgumentOutOfRangeException("kind", kind, null);
            }
        }

        private string PerformStorageAction(string schema, string userName) {

            // Performs a per-user file storage operation through a new FileStorageProvider. Each
            // saved item is two files: a description named Name.ext holding the FileDescription as
            // XML, and a content file named Name.content.ext, with ext taken from
            // GetFilteExtension for the content type. Saving Report with extension xyz, for
            // example, writes Report.xyz and Report.content.xyz.
            var result = new InvokeResultDescriptor();

            string content = string.Empty;

            var log = log4net.LogManager.GetLogger(typeof(OlapWebServiceBase));
            LogInfo logData = new LogInfo() {
                MethodName = "PerformStorageAction",
                BeginTime = DateTime.Now.ToLongTimeString()
            };

            try {
                var args = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<StorageActionArgs>(schema);

                if (args != null) {
                    var dStorageProvider = new Lanvafen.Olap.Core.Providers.FileStorageProvider();
                    bool useDebug = false;

                    switch (args.ActionType) {
                        #region Folders

                        case StorageActionTypes.DeleteFolder:
                            dStorageProvider.DeleteFolder(userName, args.Content, args.ContentType);
                            break;
                        case StorageActionTypes.SaveFolderStructure:
                            dStorageProvider.SaveFolderStructure(userName, args.Content, args.ContentType);

                            break;
                        case StorageActionTypes.LoadFolderStructure:
                            content = dStorageProvider.LoadFolderStructure(userName, args.ContentType);
                            break;
                        case StorageActionTypes.MoveFileToFolder:
                            args.FileDescription.User = userName;

                            // The description is re-saved under its current name and the content
                            // file is moved. DeleteMovedFiles then gets the description name and
                            // the content name, and the refreshed list of items of this type is
                            // returned.
                            var oldname = args.FileDescription.Description.Name + "." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType);
                            dStorageProvider.Save(userName, oldname, Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(args.FileDescription), args.FileDescription.Description.IsSystem);
                            dStorageProvider.Move(userName, args.FileDescription.ContentFileName, args.FileDescription.Description.IsSystem);
                            dStorageProvider.DeleteMovedFiles(userName, oldname, args.FileDescription.ContentFileName, args.FileDescription.Description.IsSystem);

                            content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(
                                dStorageProvider.GetList(userName,
                                    "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)),
                                "Lanvafen.UILibrary.Olap");
                            break;

                        case StorageActionTypes.Save:
                        case StorageActionTypes.Import:
                            // The content file name is derived from the description name here and
                            // stored in the description, so Load, Delete and Hide later find the
                            // content through ContentFileName. The description is written before
                            // the content.
                            args.FileDescription.ContentFileName = args.FileDescription.Description.Name + ".content." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType);
                            args.FileDescription.User = userName;
                            dStorageProvider.Save(userName, args.FileDescription.Description.Name + "." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType), Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(args.FileDescription), args.FileDescription.Description.IsSystem);
                            dStorageProvider.Save(userName, args.FileDescription.ContentFileName, args.Content, args.FileDescription.Description.IsSystem);

                            break;

                        case StorageActionTypes.Load:
                        case StorageActionTypes.Export:
                            // Loads the content file named in the request's ContentFileName, not a
                            // name derived from Description.Name.
                            content = dStorageProvider.Load(userName, args.FileDescription.ContentFileName, args.FileDescription.Description.IsSystem);
                            break;


                        case StorageActionTypes.GetList:
                            content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(
                                    dStorageProvider.GetList(userName,
                                        "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)),
                                    "Lanvafen.UILibrary.Olap");
                            break;
                        case StorageActionTypes.Clear:
                            content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(
                                dStorageProvider.Clear(userName,
                                    "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)));
                            break;
                        #endregion

                        case StorageActionTypes.Delete:
                            useDebug = true;
                            if (useDebug) {
                                // Deletes the description and then the content file, and returns
                                // the refreshed list so the client does not need a separate
                                // GetList call.
                                dStorageProvider.Delete(userName, args.FileDescription.Description.Name + "." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType));
                                dStorageProvider.Delete(userName, args.FileDescription.ContentFileName);
                                content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(
                                    dStorageProvider.GetList(userName,
                                        "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)),
                                    "Lanvafen.UILibrary.Olap");
                            }
                            break;

                        case StorageActionTypes.Hide:
                            useDebug = true;
                            if (useDebug) {
                                // Hides both files of the item, passing IsSystem along, and
                                // returns the refreshed list.
                                dStorageProvider.Hide(userName, args.FileDescription.Description.Name + "." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType), args.FileDescription.Description.IsSystem);
                                dStorageProvider.Hide(userName, args.FileDescription.ContentFileName, args.FileDescription.Description.IsSystem);
                                content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(
                                    dStorageProvider.GetList(userName,
                                        "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)),
                                    "Lanvafen.UILibrary.Olap");
                            }

                            break;
                        case StorageActionTypes.HideAll:
                            // HideAll applies to every file matching the type's pattern, and its
                            // own result is what gets serialized.
                            content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.Obj2XmlStr(dStorageProvider.HideAll(userName,
                                    "*." + Lanvafen.Olap.Core.Providers.FileStorageProvider.GetFilteExtension(args.ContentType)));
                            break;
                    }
                }

                // Actions that produce no content, such as Save or DeleteFolder, return an empty
                // string as content.
                result.Content = content;

            } catch (UnauthorizedAccessException exc) {

                // Access failures are returned as a serialized StorageException with the
                // StorageError content type. They are not recorded on the log entry, so the call
                // is logged as Info.
                var storageException = new StorageException() {
                    ExceptionType = exc.GetType().ToString(),
                    Message = exc.Message
                };

                result = new  InvokeResultDescriptor() {
                    Content = storageException.Serialize(),
                    ContentType = InvokeContentType.StorageError
                };

            } catch (Exception exc) {
                logData.Exc = exc;
                result = new  InvokeResultDescriptor() {
                    Content = exc.ToString(),
                    ContentType = InvokeContentType.Error
                };

                // This trace goes directly to System.Diagnostics.Trace and is not gated by
                // _disableTrace.
                Trace.TraceError("{0} PerformStorageAction ERROR: {1}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), exc.ToString());

                return InvokeResultDescriptor.Serialize(result);
            } finally {
                if (logData.Exc == null) {
                    log.Info(logData);
                } else {
                    log.Error(logData);
                }
            }
            return InvokeResultDescriptor.Serialize(result);
        }

        #endregion
    }
}
