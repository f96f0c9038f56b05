/*
 * Serves a pivot grid's OLAP operations as HTTP POST actions: cube lists and metadata, conversion
 * of a query designer state or an MDX query plus member actions into transformed MDX, query
 * execution, drillthrough, member details, filter captions, connection checks and a what-if
 * write-back cycle of update, save and rollback. Each public action measures its duration, puts
 * its details into NLog's MappedDiagnosticsContext, logs through one shared logger and rethrows,
 * except CheckConnection, which turns a failure into a status. Connections come from
 * GetAdomdConnection, which keeps one AdomdConnection per context id in the ASP.NET session when a
 * session exists. Only the data, update, save and rollback paths pass a context id, so the
 * transaction that Update begins is reached by Save or Rollback only through that cached
 * connection.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using NLog;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Web.Olap;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using Axis = Microsoft.AnalysisServices.AdomdClient.Axis;
using CellSetData = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.CellSetData;
using Hierarchy = Microsoft.AnalysisServices.AdomdClient.Hierarchy;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
    /// <summary>
    /// Every route below is under api/olap, for example POST api/olap/select for SelectMdxQuery;
    /// cross-origin calls are accepted from any origin, with any header and any method.
    /// </summary>
    [RoutePrefix("api/olap")]
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class DataSourceController : ApiController
    {
        /// <summary>
        /// One logger for every action; before each Log call an action puts its details (query,
        /// connection string with the password hidden, execution time, counts) into
        /// MappedDiagnosticsContext so the log layout can write them with the message.
        /// </summary>
        private static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");

        /// <summary>
        /// Localized client strings, handed to GetCustomCellSet in SelectQuery; that is their only
        /// use in this class.
        /// </summary>
        private static readonly System.Resources.ResourceManager clientRM = Lanvafen.Analytics.PivotGrid.Resource.AdditionallyClient.ClientLocalization.ResourceManager;

        /// <summary>
        /// Get метаданных куба.
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Метаданные куба.</returns>
        [HttpPost]
        [Route("getMetadata")]
        public CubeMetadata GetMetadataTreeView(ConnectionDescriptionModel request)
        {
            // The start time serves both the success path and the catch, so a failure still logs
            // how long it ran; the work itself is in the protected overload, which first checks
            // that the cube exists.
            var start = DateTime.Now;
            try
            {
                var connection = request.Connection;
                var cubeName= request.CubeName;
                // Set before the call so that an error logged in the catch also carries the cube
                // name.
                MappedDiagnosticsContext.Set("CubeName", cubeName);
                var response = this.GetMetadataTreeView(connection, cubeName);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("Get metadata");
                return response;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                // A bare throw keeps the original stack trace after logging; the same pattern ends
                // every action except CheckConnection.
                throw;
            }
        }

        /// <summary>
        /// Кобирает действия, непримененные к измерениям области, не совпадающей с запрошенной.
        /// Просьба заметить, что действия, примененные к измерению области, не совпадающей с запрошеной
        /// и содержащие в истории действия над измерениями запрошенной, также попадают в результат.
        /// </summary>
        /// <returns>Список действий типу MemberActionType. отфильтрованный под запрошенную область</returns>
        [HttpPost]
        [Route("getActualActions")]
        public IEnumerable<ActionHeaderDescription> GetActualActions([FromBody]ActualActionsRequestModel request)
        {
            var start = DateTime.Now;

            try
            {
                // Actions are split by the axis of their header: those on another axis pass
                // through untouched, and only those on the requested axis go through the
                // drill-down filter.
                var actualForOtherAxisActions = request.Actions.Where(p => p.Header.AxisType != request.AxisType).ToList();
                var edited = request.Actions.Where(p => p.Header.AxisType == request.AxisType).ToList();

                // The provider is built only so FilterDrillDown can resolve members against the
                // server; no context id is passed, so it gets a fresh connection that is not
                // stored in the session.
                var dummyResolver = new OlapDataProvider(this.GetAdomdConnection(request.Connection));
                var additional = Lanvafen.Analytics.PivotGrid.Server.Utility.UserActionsManager.FilterDrillDown(dummyResolver, request.CubeName, request.Set, edited);

                // The untouched actions come first and the filtered ones after them, so the
                // request's order is not kept across axes. Example: 5 actions, 2 of them on rows,
                // rows requested and 1 kept: 3 + 1 = 4 are returned and the log reads Before: 5;
                // After: 4;.
                actualForOtherAxisActions.AddRange(additional);

                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info(string.Format("Filter actions. Before: {0}; After: {1};", request.Actions.Count, actualForOtherAxisActions.Count));

                return actualForOtherAxisActions;
            }
            catch (Exception ex)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the MDX of a query designer state, then the same query with the client's member
        /// actions, empty-hiding, axis rotation, custom dimension properties and sorts by measure
        /// applied; both are returned, the first as built and the second as transformed.
        /// </summary>
        [HttpPost]
        [Route("transformStateToMdx")]
        public QuerySetModel GetMdxQuery(TransformStateRequestModel request)
        {
            // Checked before the try, so a missing connection throws without the logging done in
            // the catch.
            if (string.IsNullOrEmpty(request.Connection))
            {
                throw new InvalidOperationException("Connection is null.");
            }

            DateTime start = DateTime.Now;
            string stateJson = null;
            string mdxQuery = null;

            try
            {
                // The whole request is serialized only for the log; it is written on success and
                // on failure alike.
                stateJson = JsonConvert.SerializeObject(request);
                var converter = new QueryDesignerStructureConverter(request.State);
                // The converter's state is turned into builder parameters with every null list
                // replaced by an empty one; see GetQueryBuilderParameters.
                var queryBuilderParameters = this.GetQueryBuilderParameters(converter);

                // Transform Query
                var transformEvaluator = new DefaultQueryTransformEvaluator(Lanvafen.Olap.Core.Types.QueryBuilderKind.Improved);
                // Set on the evaluator before either ApplyTransform call below, so the setting
                // holds on both branches.
                transformEvaluator.IncludeCustomCalculationsInDrillDown = queryBuilderParameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown;

                // Query 1: the MDX of the designer state alone, the base to which the transform is
                // applied.
                mdxQuery = MdxQueryBuilder.Default.BuildQuery(queryBuilderParameters);

                string mdxQuery2 = null;
                if (request.Actions != null && request.Actions.Any())
                {
                    var queryTransform = new QueryTransform();

                    // Actions enter the transform in the order the client sent them; an unknown
                    // action type makes GetAction throw NotSupportedException, which the catch
                    // logs and rethrows.
                    foreach (var actionHeader in request.Actions)
                    {
                        queryTransform.AddAction(GetAction(actionHeader));
                    }

                    // Custom dimension properties are set only when the request carries them;
                    // otherwise the axis info keeps its own value.
                    if (request.CustomPropertiesColumns != null) queryTransform.GetAxisActionInfo(Olap.Mdx.AxisType.Columns).CustomDimensionProperties = request.CustomPropertiesColumns;
                    if (request.CustomPropertiesRows != null) queryTransform.GetAxisActionInfo(Olap.Mdx.AxisType.Rows).CustomDimensionProperties = request.CustomPropertiesRows;

                    queryTransform.ColumnTransformInfo.HideEmpty = queryBuilderParameters.MdxDesignerSetting.HideEmptyColumns;
                    queryTransform.RowTransformInfo.HideEmpty = queryBuilderParameters.MdxDesignerSetting.HideEmptyRows;
                    // Rotation comes from the designer state, not from the request.
                    queryTransform.RotateAxes = converter.RotateAxes;

                    // Sort by measure is set only when the options are present, in use and carry a
                    // measure description; sorting by property is not part of this MDX and is
                    // passed to the data provider later, in SelectQuery.
                    if (request.SortingRowsOptions != null
                          && request.SortingRowsOptions.IsUsed
                          && request.SortingRowsOptions.SortingByMeasure != null)
                    {
                        queryTransform.RowTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingRowsOptions);
                    }

                    if (request.SortingColumnsOptions != null
                          && request.SortingColumnsOptions.IsUsed
                          && request.SortingColumnsOptions.SortingByMeasure != null)
                    {
                        queryTransform.ColumnTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingColumnsOptions);
                    }

                    // The hierarchies of each axis are resolved only on this branch; for named
                    // sets and calculated named sets this runs one query against the server per
                    // set, see GetActualListHierarchies.
                    var hierarchiesInfo = this.GetHierarchiesInfo(request.Connection, converter);
                    mdxQuery2 = transformEvaluator.ApplyTransform(mdxQuery, queryTransform, hierarchiesInfo);
                }
                else
                {
                    // Without actions the transform holds only empty-hiding, rotation, custom
                    // properties and sorts, and it is applied without hierarchies info, so this
                    // branch opens no connection through this controller.
                    var queryTransform = new QueryTransform()
                    {
                        ColumnTransformInfo = { HideEmpty = queryBuilderParameters.MdxDesignerSetting.HideEmptyColumns },
                        RowTransformInfo = { HideEmpty = queryBuilderParameters.MdxDesignerSetting.HideEmptyRows },
                        RotateAxes = converter.RotateAxes
                    };

                    if (request.CustomPropertiesColumns != null) queryTransform.GetAxisActionInfo(Olap.Mdx.AxisType.Columns).CustomDimensionProperties = request.CustomPropertiesColumns;
                    if (request.CustomPropertiesRows != null) queryTransform.GetAxisActionInfo(Olap.Mdx.AxisType.Rows).CustomDimensionProperties = request.CustomPropertiesRows;

                    if (request.SortingRowsOptions != null
                          && request.SortingRowsOptions.IsUsed
                          && request.SortingRowsOptions.SortingByMeasure != null)
                    {
                        queryTransform.RowTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingRowsOptions);
                    }

                    if (request.SortingColumnsOptions != null
                          && request.SortingColumnsOptions.IsUsed
                          && request.SortingColumnsOptions.SortingByMeasure != null)
                    {
                        queryTransform.ColumnTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingColumnsOptions);
                    }

                    mdxQuery2 = transformEvaluator.ApplyTransform(mdxQuery, queryTransform);
                }

                // The state and both queries go into the context only now, just before the success
                // log.
                MappedDiagnosticsContext.Set("State", stateJson);
                MappedDiagnosticsContext.Set("Query 1", mdxQuery);
                MappedDiagnosticsContext.Set("Query 2", mdxQuery2);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("State --> MDX query");
                return new QuerySetModel(mdxQuery, mdxQuery2);
            }
            catch (Exception exception)
            {
                // On failure the second query is not set, and Query 1 is still null when the
                // failure came before the query was built.
                MappedDiagnosticsContext.Set("State", stateJson);
                MappedDiagnosticsContext.Set("Query 1", mdxQuery);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Applies member actions and display settings to an MDX query the client already has;
        /// unlike transformStateToMdx it takes the axis hierarchies from the request's pane lists
        /// instead of asking the server, and it sets no custom dimension properties.
        /// </summary>
        [Route("transformMdxToMdx")]
        [HttpPost]
        public QuerySetModel GetMdxQuery1([FromBody]TransformMdxRequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                var transformEvaluator = new DefaultQueryTransformEvaluator(Lanvafen.Olap.Core.Types.QueryBuilderKind.Improved);
                var queryTransform = new QueryTransform();

                // A null action list just means no actions; the settings below still apply.
                if (request.Actions != null)
                {
                    foreach (var actionHeader in request.Actions)
                    {
                        queryTransform.AddAction(this.GetAction(actionHeader));
                    }
                }

                queryTransform.ColumnTransformInfo.HideEmpty = request.HideEmptyColumns;
                queryTransform.RowTransformInfo.HideEmpty = request.HideEmptyRows;
                queryTransform.RotateAxes = request.RotateAxes;

                if (request.SortingRowsOptions != null
                      && request.SortingRowsOptions.IsUsed
                      && request.SortingRowsOptions.SortingByMeasure != null)
                {
                    queryTransform.RowTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingRowsOptions);
                }

                if (request.SortingColumnsOptions != null
                      && request.SortingColumnsOptions.IsUsed
                      && request.SortingColumnsOptions.SortingByMeasure != null)
                {
                    queryTransform.ColumnTransformInfo.MeasuresSort = GetSortByValueDescriptor(request.SortingColumnsOptions);
                }

                // The pane lists are passed as sent, nulls included.
                QueryHierarchiesInfo hierarchyInfo = new QueryHierarchiesInfo()
                {
                    RowHierarchies = request.RowsPaneHierarchies,
                    ColumnHierarchies = request.ColumnsPaneHierarchies,
                };

                string mdxQuery = transformEvaluator.ApplyTransform(request.Query, queryTransform, hierarchyInfo);

                MappedDiagnosticsContext.Set("Query 1", request.Query);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                MappedDiagnosticsContext.Set("Query 2", mdxQuery);
                Log.Info("Query --> MDX query");
                // The input query comes back unchanged as the first query, in the same pair shape
                // that transformStateToMdx returns.
                return new QuerySetModel(request.Query, mdxQuery);
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// ПОЛУЧИТЬ
        /// исполнение запроса MDX кубу
        /// </summary>
        /// <param name="requestModel">запрос</param>
        /// <returns>данные куба</returns>
        [HttpPost]
        [Route("select")]
        public CellSetData SelectMdxQuery([FromBody]OlapDataRequestModel requestModel)
        {
            DateTime start = DateTime.Now;
            try
            {
                // The query and the what-if flag are set before running, so they accompany both
                // the success log written by SelectQuery and an error logged here; on success
                // SelectQuery also sets the execution time.
                MappedDiagnosticsContext.Set("Query", requestModel.Query);
                MappedDiagnosticsContext.Set("isEnabledWhatIfAnalysis", requestModel.IsEnabledWhatIfAnalysis);

                // The protected SelectQuery reuses the session connection under the request's
                // context id, which is how a what-if session reads through the connection that
                // Update and Save use.
                var response = this.SelectQuery(requestModel);

                return response;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// сохранить данные
        /// </summary>
        [Route("save")]
        [HttpPost]
        public void Save([FromBody]CommitDataRequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                // Commits on the connection cached under the context id; see the protected Save
                // for how its commit loop ends.
                this.Save(request.Connection, request.ContextId);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("commit transaction");
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// откатить данные
        /// </summary>
        [Route("rollback")]
        [HttpPost]
        public void Rollback([FromBody]RollbackDataRequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                // Rolls back on the connection cached in the session under the context id, the one
                // on which Update began its transaction.
                this.Rollback(request.Connection, request.ContextId);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("rollback transaction");
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// обновить данные
        /// </summary>
        [Route("update")]
        [HttpPost]
        public void Update([FromBody]UpdateDataRequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                // The update script goes into the context before running so an error log carries
                // it; on success only the time is set and no message is logged.
                MappedDiagnosticsContext.Set("Update Script", request.UpdateScript);
                this.Update(request.Connection, request.ContextId, request.UpdateScript);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// получить расширенные свойства члена измерения куба
        /// </summary>
        /// <param name="request">параметры запроса</param>
        [HttpPost]
        [Route("getMember")]
        public MemberDataExtended GetMember(MemberExtPropertiesrequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                // Calculated members and sets from the client go into a WITH clause so that a
                // member defined through them can be named in the query.
                var calculatedMembers = QueryDesignerStructureConverter.ConvertCalculatedMembers(request.CalculatedMembers);
                var calculatedNamedSets = QueryDesignerStructureConverter.ConvertCalculatedNamedSets(request.CalculatedNamedSets);

                var additionalRequestPart = string.Empty;

                // The WITH clause is built only when at least one calculated member or set exists.
                // Example: member [Measures].[M] AS 1 and set [S] AS [Geo].[City].Members give
                // WITH, then MEMBER [Measures].[M] AS 1, then SET [S] AS {[Geo].[City].Members},
                // each on its own line; only set expressions are wrapped in braces.
                if ((calculatedNamedSets != null && calculatedNamedSets.Any()) || (calculatedMembers != null && calculatedMembers.Any()))
                {
                    additionalRequestPart = "WITH" + Environment.NewLine;
                    if (calculatedMembers != null)
                    {
                        additionalRequestPart = calculatedMembers.Aggregate(
                            additionalRequestPart,
                            (current, calculatedMember) => current +
                              "MEMBER "
                              + calculatedMember.Name
                              + " AS "
                              + calculatedMember.Expression
                              + Environment.NewLine);
                    }
                    if (calculatedNamedSets != null)
                    {
                        additionalRequestPart = calculatedNamedSets.Aggregate(
                            additionalRequestPart,
                            (current, calculatedNamedSet) => current +
                              "SET "
                              + calculatedNamedSet.Name
                              + " AS {"
                              + calculatedNamedSet.Expression
                              + "}"
                              + Environment.NewLine);
                    }
                }

                var memberPropsStr = string.Empty;
                // Custom member properties follow the three fixed dimension properties; the string
                // starts with a comma so it can follow them directly, and it stays empty when
                // there are none.
                if (request.CustomMemberPropsUniqueNames != null && request.CustomMemberPropsUniqueNames.Any())
                {
                    memberPropsStr = ", " + String.Join(", ", request.CustomMemberPropsUniqueNames);
                }

                // Axes 0 and 1 are empty sets and the member sits alone on axis 2, so the cell set
                // carries the member and its properties without cells. Placeholder 0 is the
                // member, 1 the extra properties, 2 the cube and 3 the WITH part; doubled braces
                // give literal {}.
                string mdxQuery = String.Format(
                                        "{3} SELECT {{}} ON 0,\n{{}} ON 1,\n{0} Dimension Properties KEY0, HIERARCHY_UNIQUE_NAME, PARENT_UNIQUE_NAME {1} ON 2 FROM {2}",
                                        request.UniqueName,
                                        memberPropsStr,
                                        request.CubeName,
                                        additionalRequestPart + Environment.NewLine);

                MappedDiagnosticsContext.Set("Query", mdxQuery);

                // A fresh connection, not stored in the session, since no context id is passed.
                var connection = GetAdomdConnection(request.Connection);
                var dataProvider = new OlapDataProvider(connection);

                // The connection string is logged with any Password or Pwd value masked by
                // HideSecrets.
                MappedDiagnosticsContext.Set("Connection string", HideSecrets(connection.ConnectionString));
                var cellSet = dataProvider.GetAdomdCellSet(mdxQuery);
                // Only the first member of the first position on axis 2 is read, the single member
                // the query put there.
                var member = cellSet.Axes[2].Positions[0].Members[0];
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());

                // A member without a parent gets an empty parent unique name rather than null.
                var result = new MemberDataExtended
                {
                    Caption = member.Caption,
                    LevelDepth = member.LevelDepth,
                    ChildCount = member.ChildCount,
                    ParentUniqueName = member.Parent != null ? member.Parent.UniqueName : string.Empty,
                    UniqueName = member.UniqueName,
                    Name = member.Name,
                    Description = member.Description,
                    LevelName = member.LevelName,
                };

                // Each server member property is copied with its value as text; a null value
                // becomes an empty string.
                var memberProperties = member.MemberProperties.Cast<Microsoft.AnalysisServices.AdomdClient.MemberProperty>().Select(memberProperty => new Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.MemberProperty
                {
                    Name = memberProperty.Name,
                    UniqueName = memberProperty.UniqueName,
                    Value = memberProperty.Value == null ? string.Empty : memberProperty.Value.ToString(),
                })
                .ToList();

                // MemberProperties is assigned only when there is at least one property; otherwise
                // it keeps the default that MemberDataExtended gives it.
                if (memberProperties.Any())
                {
                    result.MemberProperties = memberProperties;
                }

                Log.Info("Get member");
                return result;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Получить список кубов.
        /// </summary>
        /// <param name="request">Параметры запроса.</param>
        /// <returns>Список кубов.</returns>
        [Route("getCubes")]
        [HttpPost]
        public IEnumerable<CubeDescriptionModel> GetCubes(ConnectionDescriptionModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                var connection = request.Connection;
                // The protected GetCubes returns a lazy query; materializing it here, inside the
                // try, is where the cube list is filtered, so an error raised then is still logged
                // by the catch.
                var result = this.GetCubes(connection);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                IList<CubeDescriptionModel> resList = result as IList<CubeDescriptionModel> ?? result.ToList();
                Log.Info("Get cubes. Count: " + resList.Count());
                return resList;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Проверка подключения у пользователю
        /// </summary>
        /// <param name="request">параметры запроса</param>
        /// <returns>Статус подключения</returns>
        [HttpPost]
        [Route("checkConnection")]
        public ConnectionCheckingResponseModel CheckConnection(ConnectionCheckingRequestModel request)
        {
            DateTime start = DateTime.Now;
            try
            {
                // The empty check throws inside the try, so an empty connection string is also
                // answered with NoConnected and its message rather than with an error response.
                if (string.IsNullOrEmpty(request.Connection))
                {
                    throw new InvalidOperationException("Connection can't be empty.");
                }

                MappedDiagnosticsContext.Set("Connection", HideSecrets(request.Connection));
                var connection = this.GetAdomdConnection(request.Connection);
                MappedDiagnosticsContext.Set("Connection string", HideSecrets(connection.ConnectionString));
                // Listing the cubes is the connection test: a failure to open or to query lands in
                // the catch. The loop body is empty and the cubes are not used.
                var metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), request.Connection), connection);

                foreach (var cube in metadataProvider.GetCubes())
                {
                }

                // Reached only when the connection opened and the cube list was read.
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("Checked connection");

                return new ConnectionCheckingResponseModel()
                {
                    Status = (int)Lanvafen.Analytics.PivotGrid.Server.Types.Models.ConnectionStatus.Connected,
                };
            }
            catch (Exception exception)
            {
                // Nothing is rethrown here: the client gets NoConnected with the full exception
                // text, stack trace included.
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                return new ConnectionCheckingResponseModel()
                {
                    Status = (int)Lanvafen.Analytics.PivotGrid.Server.Types.Models.ConnectionStatus.NoConnected,
                    MessageException = exception.ToString()
                };
            }
        }

        [Route("getHierarchiesForCustomCalculationSet")]
        [HttpPost]
        public List<string> GetHierarchiesForCustomCalcSet(HierarchiesCustomCalcSetRequestModel request)
        {
            var start = DateTime.Now;
            try
            {
                // Wraps the client's expression in a WITH SET query and reads back the hierarchies
                // the set spans; on failure the error is logged first by LoadHierarchies and then
                // again here.
                var query = GetQueryLoadHierarchiesForCalcNamedSet(request.Expression, request.ExpressionName, request.CubeName);
                return this.LoadHierarchies(query, request.Connection);
            }
            catch (Exception exception)
            {
                // The request's details go into the context only on failure; the success log
                // written by LoadHierarchies carries the query and the connection string.
                MappedDiagnosticsContext.Set("Connection", HideSecrets(request.Connection));
                MappedDiagnosticsContext.Set("CubeName", request.CubeName);
                MappedDiagnosticsContext.Set("Expression", request.Expression);
                MappedDiagnosticsContext.Set("ExpressionName", request.ExpressionName);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolves the hierarchy unique names of the columns and rows areas for the transform;
        /// both lists come from GetActualListHierarchies with the cube and the calculated named
        /// sets of the state.
        /// </summary>
        private QueryHierarchiesInfo GetHierarchiesInfo(string connection, QueryDesignerStructureConverter converter)
        {
          List<string> columnHierarchies =
              this.GetActualListHierarchies(connection, converter.CubeName, converter.Columns, converter.CalculatedNamedSets);

          List<string> rowsHierarchies =
              this.GetActualListHierarchies(connection, converter.CubeName, converter.Rows, converter.CalculatedNamedSets);

          var info = new QueryHierarchiesInfo
          {
              ColumnHierarchies = columnHierarchies,
              RowHierarchies = rowsHierarchies
          };

          return info;
        }

        /// <summary>
        /// Maps each area item, in area order, to the hierarchies it puts on the axis. Hierarchy
        /// items give their unique name, level items their hierarchy's, the values item [Measures],
        /// and named or calculated named sets every hierarchy of the set as read from the server.
        /// An item of any other type adds an empty string, and a null area gives an empty list.
        /// Example: a level of hierarchy [Geo].[City] then the values item give [Geo].[City],
        /// [Measures].
        /// </summary>
        private List<string> GetActualListHierarchies(
            string connection,
            string cubeName,
            List<AreaItemWrapper> itemsInLayouts,
            List<CalculatedNamedSetInfo> calculatedNamedSetInfos)
        {
            var result = new List<string>();
            if (itemsInLayouts == null)
            {
                return result;
            }

            foreach (var itemWrapper in itemsInLayouts)
            {
                var hierarchyName = string.Empty;
                var hierarchyWrapper = itemWrapper as Hierarchy_AreaItemWrapper;
                if (hierarchyWrapper != null)
                {
                    hierarchyName = hierarchyWrapper.UniqueName;
                }

                var levelWrapper = itemWrapper as Level_AreaItemWrapper;
                if (levelWrapper != null)
                {
                    hierarchyName = levelWrapper.HierarchyUniqueName;
                }

                var valuesWrapper = itemWrapper as Values_AreaItemWrapper;
                if (valuesWrapper != null)
                {
                    hierarchyName = "[Measures]";
                }

                // A set can span several hierarchies, so it adds a whole list and skips the single
                // Add at the end of the loop.
                var namedSetWrapper = itemWrapper as NamedSet_AreaItemWrapper;
                if (namedSetWrapper != null)
                {
                    List<string> namedSetHiearchies = this.GetHiearchies(connection, cubeName, namedSetWrapper, calculatedNamedSetInfos);
                    result.AddRange(namedSetHiearchies);
                    continue;
                }

                var calculatedNamedSetWrapper = itemWrapper as CalculatedNamedSet_AreaItemWrapper;
                if (calculatedNamedSetWrapper != null)
                {
                    var namedSetHiearchies = this.GetHiearchies(connection, cubeName, calculatedNamedSetWrapper, calculatedNamedSetInfos);
                    result.AddRange(namedSetHiearchies);
                    continue;
                }

                result.Add(hierarchyName);
            }

            return result;
        }

        /// <summary>
        /// Picks the query for the kind of set and runs it. A calculated set's expression is looked
        /// up by name among the state's calculated named sets; First throws when none has that
        /// name.
        /// </summary>
        private List<string> GetHiearchies(string connection, string cubeName, AreaItemWrapper itemWrapper, List<CalculatedNamedSetInfo> calculatedNamedSetInfos)
        {
            var loadHierarchiesQuery = string.Empty;

            var namedSet = itemWrapper as NamedSet_AreaItemWrapper;
            if (namedSet != null)
            {
                // A stored named set is named in brackets: name Top Cities and cube [Sales] give
                // SELECT {} ON 0, {} ON 1, [Top Cities] ON 2 FROM [Sales], on separate lines.
                loadHierarchiesQuery = this.GetQueryLoadHierarchiesForNamedSet(namedSet.Name, cubeName);
            }

            var calcNamedSet = itemWrapper as CalculatedNamedSet_AreaItemWrapper;
            if (calcNamedSet != null)
            {
                var calcExpression = calculatedNamedSetInfos.First(p => p.Name == calcNamedSet.Name).Expression;
                loadHierarchiesQuery = GetQueryLoadHierarchiesForCalcNamedSet(calcExpression, calcNamedSet.Name, cubeName);
            }

            var namedSetHierarchies = this.LoadHierarchies(loadHierarchiesQuery, connection);

            return namedSetHierarchies;
        }

        /// <summary>
        /// Runs the query on a fresh connection and returns the unique names of the hierarchies of
        /// the set on axis 2, so the query must put the set there, as both query builders below do.
        /// </summary>
        private List<string> LoadHierarchies(string query, string connection)
        {
            var start = DateTime.Now;
            MappedDiagnosticsContext.Set("Query", query);
            List<string> hierarchies;
            try
            {
                var adomdConnection = this.GetAdomdConnection(connection);
                MappedDiagnosticsContext.Set("Connection string", HideSecrets(adomdConnection.ConnectionString));
                OlapDataProvider dataProvider = new OlapDataProvider(adomdConnection);
                CellSet cellSet = dataProvider.GetAdomdCellSet(query);

                // Names come from the hierarchies of the set on axis 2, in the order the server
                // gives them.
                hierarchies = cellSet.Axes[2].Set.Hierarchies.Cast<Hierarchy>()
                    .Select(hierarchy => hierarchy.UniqueName).ToList();

                // The count of positions on axis 2 is logged as Rows.
                MappedDiagnosticsContext.Set("Rows", cellSet.Axes[2].Positions.Count);
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Info("Execute query");
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }

            return hierarchies;
        }

        private string GetQueryLoadHierarchiesForNamedSet(string name, string cubeName)
        {
            return string.Format("SELECT {{}} ON 0,\n{{}} ON 1,\n[{0}] ON 2 FROM {1}", name, cubeName) ;
        }

        /// <summary>
        /// Defines the expression as a set called name and selects it on axis 2. Example: name S,
        /// expression [Date].[Year].Members and cube [Sales] give WITH SET S AS
        /// {[Date].[Year].Members}, then SELECT {} ON 0, {} ON 1, S ON 2 FROM [Sales]. The name is
        /// used as given, without added brackets.
        /// </summary>
        private string GetQueryLoadHierarchiesForCalcNamedSet(string calcExpression, string name, string cubeName)
        {
            var mdxSetDef = string.Format("WITH SET {0} AS {{{1}}}", name, calcExpression);
            return string.Format("{2}\nSELECT {{}} ON 0,\n{{}} ON 1,\n{0} ON 2\n FROM {1}", name, cubeName, mdxSetDef);

        }

        /// <summary>
        /// Turns a client action header into the member info of the transform. The axis is Rows
        /// only for row headers and Columns for anything else, and every member built here gets an
        /// empty level name and depth 3.
        /// </summary>
        private ActionMemberInfo GetActionMemberInfo(ActionHeaderDescription header)
        {
            var axisType = header.Header.AxisType == AxisType.Rows ? Olap.Mdx.AxisType.Rows : Olap.Mdx.AxisType.Columns;

            // A null ancestor list is replaced on the request object itself with an empty one, so
            // the Select below never sees null.
            if (header.Header.Ancestors == null)
            {
                header.Header.Ancestors = new List<string>();
            }

            // The list holds the header's own ancestors first, then, for each neighbor, the
            // neighbor (carrying its ancestors inside) followed by those ancestors again as flat
            // entries. Example: [Geo].[City].[Paris] with ancestors [Geo].[All] and
            // [Geo].[Country].[France], and neighbor [Date].[Year].[2020] with ancestor
            // [Date].[All], give [Geo].[All], [Geo].[Country].[France], [Date].[Year].[2020]
            // holding [Date].[All], then [Date].[All].
            var ancestors = new List<ActionMemberInfo>();
            // The header's ancestors take the header's hierarchy unique name.
            ancestors.AddRange(header.Header.Ancestors.Select(ancestor => new ActionMemberInfo(
                    axisType, ancestor, header.Header.HierarchyUniqueName, string.Empty, 3, new List<ActionMemberInfo>())).ToList());

            if (header.Header.Neighbors != null)
            {
                foreach (var neighbor in header.Header.Neighbors)
                {
                    var hierarchyUniqueName = neighbor.HierarchyUniqueName;
                    var ancestorsNeighbor = new List<ActionMemberInfo>();
                    if (neighbor.Ancestors != null)
                    {
                        neighbor.Ancestors.ForEach(m => ancestorsNeighbor.Add(new ActionMemberInfo(
                            axisType, m, hierarchyUniqueName, string.Empty, 3, Enumerable.Empty<ActionMemberInfo>())));
                    }

                    // Each neighbor and its ancestors take the neighbor's hierarchy unique name,
                    // not the header's.
                    ancestors.Add(new ActionMemberInfo(axisType, neighbor.UniqueName, hierarchyUniqueName, string.Empty, 3, ancestorsNeighbor));
                    if (neighbor.Ancestors != null)
                    {
                        neighbor.Ancestors.ForEach(m => ancestors.Add(new ActionMemberInfo(
                            axisType, m, hierarchyUniqueName, string.Empty, 3, Enumerable.Empty<ActionMemberInfo>())));
                    }
                }
            }

            // The member itself, with the combined list as its ancestors.
            var result = new ActionMemberInfo(
                    axisType,
                    header.Header.UniqueName,
                    header.Header.HierarchyUniqueName,
                    string.Empty,
                    3,
                    ancestors);

            return result;
        }

        /// <summary>
        /// Maps the action type to a transform action: DrillDown gives a drill down in Full mode
        /// and DrillDownWithParent one in Base mode; any other type throws NotSupportedException.
        /// </summary>
        private MemberAction GetAction(ActionHeaderDescription actionHeader)
        {
            switch (actionHeader.ActionType)
            {
                case MemberActionType.Expand:
                    return new MemberActionExpand(this.GetActionMemberInfo(actionHeader));
                case MemberActionType.Collapse:
                    return new MemberActionCollapse(this.GetActionMemberInfo(actionHeader));
                case MemberActionType.DrillDown:
                    return new MemberActionDrillDown(this.GetActionMemberInfo(actionHeader), Lanvafen.Olap.Core.Types.DrillDownMode.Full);
                case MemberActionType.DrillDownWithParent:
                    return new MemberActionDrillDown(this.GetActionMemberInfo(actionHeader), Lanvafen.Olap.Core.Types.DrillDownMode.Base);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds a sort by value for an axis from the client's description; the callers pass only
        /// descriptions whose SortingByMeasure is not null.
        /// </summary>
        private SortByValueDescriptor GetSortByValueDescriptor(SortingDescription description)
        {
            // The measure comes first, then the members' unique names, joined with a comma and a
            // space into one unique name. Example: [Measures].[Sales] and member
            // [Date].[Year].[2020] give [Measures].[Sales], [Date].[Year].[2020]. With neither,
            // the unique name is empty.
            List<string> measures = new List<string>();

            if (!string.IsNullOrEmpty(description.SortingByMeasure.MeasureUniqueName))
            {
                measures.Add(description.SortingByMeasure.MeasureUniqueName);
            }

            if (description.SortingByMeasure.Members != null
                  && description.SortingByMeasure.Members.Any())
            {
                measures.AddRange(description.SortingByMeasure.Members.Select(p => p.UniqueName));
            }

            var resultMeasure = new ShortMemberInfo()
            {
                UniqueName = string.Join(", ", measures)
            };

            // Only Desc maps to a descending sort; every other direction sorts ascending.
            return new SortByValueDescriptor
            {
                Measure = resultMeasure,
                Type = description.SortingByMeasure.Direction == SortingDirection.Desc ? Lanvafen.Olap.Core.Types.SortTypes.Desc :
                                                                                                                               Lanvafen.Olap.Core.Types.SortTypes.Asc
            };
        }

        /// <summary>
        /// Protected virtual member to get metadata.
        /// </summary>
        /// <param name="connection">Сonnection string.</param>
        /// <param name="cubeName">Cube name.</param>
        /// <returns>Cube metadata.</returns>
        protected virtual CubeMetadata GetMetadataTreeView(string connection, string cubeName)
        {
            // A fresh connection on each call, and a ConnectionInfo with a new random id, so
            // nothing is shared between metadata requests.
            var adomdConnection = this.GetAdomdConnection(connection);
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(adomdConnection.ConnectionString));
            var metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connection), adomdConnection);

            // Brackets are stripped before the lookup, so [Sales] is checked as Sales; the name
            // with its brackets is still what goes to GetCubeMetadata.
            if (!metadataProvider.GetCubes().ContainsKey(cubeName.Replace("[", string.Empty).Replace("]", string.Empty)))
            {
                throw new InvalidOperationException($"We can't find cube '{cubeName}' in your database. Please check your connection.");
            }

            var cubeMetadata = metadataProvider.GetCubeMetadata(cubeName, Lanvafen.Olap.Core.Types.MetadataQueryType.Full);
            return MetadataConverter.ToCustom(cubeMetadata);
        }

        /// <summary>
        /// Метод получения AdomdConnection по строке подключения и id-сессии.
        /// </summary>
        /// <param name="connection">Строка подключения.</param>
        /// <param name="contextId">Id-сессии пользователя</param>
        /// <param name="tryOpenAgain">Признак для необходимости 
        /// еще раз попытаться получить подключения, если оно после извлечения из сессии не оказалось открытым</param>
        protected virtual AdomdConnection GetAdomdConnection(string connection, string contextId = null, bool tryOpenAgain = true)
        {
            // Without a session each call opens a new connection and stores nothing. With a
            // session and a context id, one connection per context id is kept in the session and
            // reused while its connection string matches the requested one, ignoring case. Without
            // a context id the connection is new and not stored.
            var connectionString = connection;
            AdomdConnection adomdConnection;
            // The ASP.NET session of the current request; the branch below handles a request that
            // has none.
            var session = HttpContext.Current.Session;
            if (session == null)
            {
                adomdConnection = new AdomdConnection(connectionString);
                adomdConnection.Open();
                return adomdConnection;
            }

            // A cached connection with another connection string is not reused; the else branch
            // opens a new one and overwrites the session entry.
            if (!string.IsNullOrEmpty(contextId) &&
                session[contextId] != null && ((AdomdConnection)session[contextId]).ConnectionString.ToLower() == connectionString.ToLower())
            {
                adomdConnection = (AdomdConnection)session[contextId];
                // An open cached connection is returned as it is, together with any transaction
                // that Update began on it.
                if (adomdConnection.State == System.Data.ConnectionState.Open)
                {
                    return adomdConnection;
                }

                try
                {
                    adomdConnection.Open();
                }
                catch (Exception)
                {
                    // The retry calls this method again with tryOpenAgain false; it finds the same
                    // cached connection, tries Open once more and rethrows if that fails too, so
                    // at most two attempts are made.
                    if (tryOpenAgain)
                    {
                        adomdConnection = this.GetAdomdConnection(connection, contextId, tryOpenAgain: false);
                    }
                    else
                    {
                        throw;
                    }
                }

            }
            else
            {
                // Opened before it is stored, so the session holds only connections that opened at
                // least once.
                adomdConnection = new AdomdConnection(connectionString);
                adomdConnection.Open();
                if (!string.IsNullOrEmpty(contextId))
                {
                    // Stored only under a non-empty context id.
                    session[contextId] = adomdConnection;
                }
            }

            return adomdConnection;
        }

        /// <summary>
        /// Copies the converter's state into builder parameters, replacing each null list and null
        /// settings with an empty instance, so the builder gets no null collections; the cube name
        /// is passed as it is.
        /// </summary>
        protected virtual QueryBuilderParameters GetQueryBuilderParameters(QueryDesignerStructureConverter converter)
        {
            var queryBuilderParameters = new QueryBuilderParameters
            {
                AreaWrappersFilter = converter.Filters ?? new List<AreaItemWrapper>(),
                AreaWrappersRows = converter.Rows ?? new List<AreaItemWrapper>(),
                AreaWrappersColumns = converter.Columns ?? new List<AreaItemWrapper>(),
                AreaWrappersData = converter.Data ?? new List<AreaItemWrapper>(),
                CalculatedMembers = converter.CalculatedMembers ?? new List<CalcMemberInfo>(),
                CalculatedNamedSets = converter.CalculatedNamedSets ?? new List<CalculatedNamedSetInfo>(),
                MdxDesignerSetting = converter.MdxDesignerSetting ?? new MDXDesignerSettingWrapper(),
                CubeName = converter.CubeName,
            };

            return queryBuilderParameters;
        }

        /// <summary>
        /// Protected virtual member to select data by query.
        /// </summary>
        /// <param name="request">Поля запроса.</param>
        /// <returns>Данные ячеек.</returns>
        protected virtual CellSetData SelectQuery(OlapDataRequestModel request)
        {
            // Uses the session connection under the request's context id, the same one that
            // Update, Save and Rollback use for that context.
            DateTime start = DateTime.Now;

            // Resolve connection
            AdomdConnection cnn = this.GetAdomdConnection(request.Connection, request.ContextId);
            // The request's what-if flag is handed to the provider.
            var dataProvider = new OlapDataProvider(cnn, request.IsEnabledWhatIfAnalysis);

            MappedDiagnosticsContext.Set("Connection string", HideSecrets(cnn.ConnectionString));


            // Sorting by property is passed only for an axis whose options are in use and set to
            // SortingByProperty; otherwise that axis gets null.
            List<SortingHierarchyDescription> sortingColumnByProperty = null;
            List<SortingHierarchyDescription> sortingRowsByProperty = null;

            if (request.SortingColumnsOptions != null
                  && request.SortingColumnsOptions.IsUsed
                  && request.SortingColumnsOptions.Mode == Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting.SortingMode.SortingByProperty)
            {
                sortingColumnByProperty = request.SortingColumnsOptions.SortingByProperty.Items;
            }

            if (request.SortingRowsOptions != null
                  && request.SortingRowsOptions.IsUsed
                  && request.SortingRowsOptions.Mode == Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting.SortingMode.SortingByProperty)
            {
                sortingRowsByProperty = request.SortingRowsOptions.SortingByProperty.Items;
            }

            // The query, the sorts by property, the measure order, the visual calculations and the
            // localized strings all go to the provider, which returns the client's cell set.
            var data = dataProvider.GetCustomCellSet(request.Query, sortingColumnByProperty, sortingRowsByProperty, request.OrderMeasures, request.VisualCalculations, clientRM);

            // Get query statistic
            var columns = data.Columns == null ? 0 : data.Columns.Positions.Count;
            var rows = data.Rows == null ? 0 : data.Rows.Positions.Count;

            MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
            MappedDiagnosticsContext.Set("Columns", columns.ToString());
            MappedDiagnosticsContext.Set("Rows", rows.ToString());
            MappedDiagnosticsContext.Set("Cells", columns * rows);

            Log.Info("Execute query");

            return data;
        }

        /// <summary>
        /// Метод отката транзакции верхнего уровня.
        /// </summary>
        /// <param name="connection">Строка подключения.</param>
        /// <param name="contextId">Идентификатор сессии подключения.</param>
        protected void Rollback(string connection, string contextId)
        {
            // Without a session, or with another connection string, this is a new connection,
            // which holds no transaction begun by Update.
            AdomdConnection con = this.GetAdomdConnection(connection, contextId);
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(con.ConnectionString));

            AdomdCommand rollbackCommand = new AdomdCommand("rollback transaction", con);
            rollbackCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Метод подтверждения транзакции верхнего уровня.
        /// </summary>
        /// <param name="connection">Строка подключения.</param>
        /// <param name="contextId">Идентификатор сессии подключения.</param>
        protected void Save(string connection, string contextId)
        {
            // The commit goes to the connection cached under contextId, the one Update began its
            // transaction on.
            AdomdConnection con = this.GetAdomdConnection(connection, contextId);
            AdomdCommand cmd = new AdomdCommand("commit transaction", con);
            var numberOfExecution = 0;
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(con.ConnectionString));

            try
            {
                // The commit is sent again every 250 ms until an execution throws; the count of
                // successful commits is logged with the AdomdErrorResponseException, which is then
                // swallowed so the action completes normally. Any other exception type leaves this
                // method and is logged by the Save action.
                while (true)
                {
                    cmd.ExecuteNonQuery();
                    numberOfExecution++;
                    System.Threading.Thread.Sleep(250);
                }
            }
            catch (AdomdErrorResponseException ade)
            {
                MappedDiagnosticsContext.Set("Number of execution", numberOfExecution);
                Log.Error(ade, ade.Message);
            }
        }

        protected virtual void Update(string connection, string contextId, string updateScript)
        {
            // Begins a transaction on the session connection for contextId and runs the script
            // inside it; the transaction stays open for a later Save or Rollback with the same
            // context id and connection string. Each call sends its own begin transaction.
            AdomdConnection con = this.GetAdomdConnection(connection, contextId);
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(con.ConnectionString));

            AdomdCommand cmdBegin = new AdomdCommand("begin transaction", con);
            cmdBegin.ExecuteNonQuery();
            AdomdCommand cmdAction = new AdomdCommand(updateScript, con);
            cmdAction.ExecuteNonQuery();
        }

        /// <summary>
        /// Protected virtual member to get list of access cubes.
        /// </summary>
        /// <param name="connection">Connection string.</param>
        /// <returns>List of access cubes.</returns>
        protected virtual IEnumerable<CubeDescriptionModel> GetCubes(string connection)
        {
            // A fresh connection and a ConnectionInfo with a new random id, as in
            // GetMetadataTreeView.
            AdomdConnection conn = this.GetAdomdConnection(connection);
            var metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connection), conn);
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(conn.ConnectionString));

            // Cube names starting with $ are left out. Where and Select run lazily, only when the
            // caller enumerates the result.
            return metadataProvider.GetCubes()
                .Where(cubeDefInfo => !cubeDefInfo.Key.StartsWith("$"))
                .Select(cubeDefInfo => new CubeDescriptionModel(cubeDefInfo.Key));
        }

        #region DrillThrough
        /// <summary>
        /// Метод получения таблицы drillthrough по запросу.
        /// </summary>
        /// <param name="connection">Строка подключения.</param>
        /// <param name="query">Запрос.</param>
        /// <returns>Таблица drillthrough.</returns>
        protected virtual SimpleDataTable SelectDrillThroughQuery(string connection, string query)
        {
            // Runs the drillthrough on a fresh connection and converts the reader's table into a
            // SimpleDataTable; the log reports columns, rows and their product, so 5 columns and
            // 200 rows give 1000 cells.
            DateTime start = DateTime.Now;
            AdomdConnection conn = this.GetAdomdConnection(connection);
            // The executer gets a ConnectionInfo with an empty id and the connection's own string.
            var dataProvider = new DefaultQueryExecuter(new ConnectionInfo(string.Empty, conn.ConnectionString), conn);
            MappedDiagnosticsContext.Set("Connection string", HideSecrets(conn.ConnectionString));

            var table = dataProvider.ExecuteReader(query);

            var result = SimpleDataTable.Parse(table);

            MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
            Log.Info("DrillThrough. Result: " + result.Columns.Count + " columns, " + result.Rows.Count + " rows, " + (result.Rows.Count * result.Columns.Count) + " cells.");

            return result;
        }
        #endregion

        /// <summary>
        /// Обозначение метода Post запроса.
        /// </summary>
        /// <param name="model">Входные параметры запроса</param>
        /// <returns>Данные drillthrough.</returns>
        [HttpPost]
        [Route("selectDrillThroughQuery")]
        public SimpleDataTable SelectDrillThroughQuery(DrillThroughRequestModel model)
        {
            DateTime start = DateTime.Now;
            try
            {
                // The query and the connection with its password hidden go into the context before
                // running, so both the success log written by the protected overload and an error
                // logged here carry them.
                NLog.MappedDiagnosticsContext.Set("Query", model.Query);
                NLog.MappedDiagnosticsContext.Set("Connection", HideSecrets(model.Connection));

                var response = this.SelectDrillThroughQuery(model.Connection, model.Query);

                return response;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Получение подсказок для активных фильтров
        /// </summary>
        /// <param name="request">параметры запроса</param>
        /// <returns>Словарь выбранных членов для активных фильтров. Ключ - уникальное имя. Значение - label для отображения</returns>
        [Route("getCaptionsActiveFilters")]
        [HttpPost]
        public List<KeyValuePair<string, string>> GetCaptionsActiveFilters(ActiveFildersRequestModel request)
        {
            // Runs the client's MDX and returns a unique name and caption pair for every member of
            // every position of every axis; a member on several positions appears once for each of
            // them.
            DateTime start = DateTime.Now;
            try
            {
                NLog.MappedDiagnosticsContext.Set("Query", request.MdxQuery);

                var connection = GetAdomdConnection(request.Connection);
                var dataProvider = new OlapDataProvider(connection);

                MappedDiagnosticsContext.Set("Connection string", HideSecrets(connection.ConnectionString));
                var cellSet = dataProvider.GetAdomdCellSet(request.MdxQuery);
                var result = new List<KeyValuePair<string, string>>();

                foreach (Axis axis in cellSet.Axes)
                {
                    foreach (Position position in axis.Positions)
                    {
                        result.AddRange(position.Members.Cast<Member>().Select(
                            member => new KeyValuePair<string, string>(member.UniqueName, member.Caption)));
                    }
                }

                // Longest unique names come first, so a name that is a prefix of another comes
                // after it.
                result = result.OrderByDescending(p => p.Key.Length).ToList();
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                // The whole list goes into the context as JSON for the success log.
                MappedDiagnosticsContext.Set("Content", Newtonsoft.Json.JsonConvert.SerializeObject(result));
                Log.Info("Get captions for ActiveFiltersPanel");

                return result;
            }
            catch (Exception exception)
            {
                MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Parses the connection string and replaces the value of a Password or Pwd key with *****,
        /// returning the string as DbConnectionStringBuilder rebuilds it. Null or empty input comes
        /// back as it is.
        /// </summary>
        private static string HideSecrets(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            try
            {
                var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                foreach (var key in new[] { "Password", "Pwd" })
                {
                    if (builder.ContainsKey(key))
                    {
                        builder[key] = "*****";
                    }
                }

                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string the builder cannot parse gives an empty string, so none of it reaches
                // the log.
                return string.Empty;
            }
        }
    }
}
