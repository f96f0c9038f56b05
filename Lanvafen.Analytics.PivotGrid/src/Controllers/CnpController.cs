/*
 * Converts a pivot layout posted in the CNP format into the page JSON used by the ordinary pivot
 * grid, checking it against an Analysis Services cube along the way. The action builds a Page
 * whose layout comes from GetLayout, which converts columns, rows and filters item by item and
 * resolves the measures set through one MDX query. Hierarchy and level items get member filters
 * from GetFilter and GetSelectedNodes, and each of these cube lookups opens its own ADOMD
 * connection. Failures on a single item or on the measures are logged and added as notifications
 * to a shared list that is returned with the layout, so one bad item does not stop the conversion.
 */
namespace Lanvafen.Analytics.PivotGrid.Controllers
{
    using Newtonsoft.Json.Linq;
    using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
    using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Settings;
    using Lanvafen.Analytics.PivotGrid.Server.Utility;
    using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
    using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using Newtonsoft.Json;
    using NLog;
    using Lanvafen.Analytics.WebViewer.Olap.Utility;
    using Microsoft.AnalysisServices.AdomdClient;
    using Lanvafen.Analytics.WebViewer.Olap;
    using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;

    [RoutePrefix("api/cnp")]
    public class CnpController : ApiController
    {
        /// <summary>
        /// Shared by every request; values set through MappedDiagnosticsContext are attached to the
        /// events this logger writes.
        /// </summary>
        static Logger Log = LogManager.GetLogger("logLanvafenOlap");

        [Route("transformCnpLayoutToOrdinaryLayout")]
        [HttpPost]
        public ConvertedLayoutResponse TransformCnpLayoutToOrdinaryLayout(LayoutCnp layoutCnp)
        {
            var start = DateTime.Now;
            try
            {
                // The log copy is built from the JSON property names, so removing "connection"
                // keeps the connection string out of the logged request while layoutCnp itself is
                // left as it is.
                var layoutCnpForLog = layoutCnp != null ? JObject.FromObject(layoutCnp) : null;
                if (layoutCnpForLog != null)
                {
                    layoutCnpForLog.Remove("connection");
                }
                // MappedDiagnosticsContext values stay attached to later log events on this
                // thread, including the Log.Error call in the catch block.
                NLog.MappedDiagnosticsContext.Set("LayoutCnp", Newtonsoft.Json.JsonConvert.SerializeObject(layoutCnpForLog));

                // Collects warnings from every conversion step; it is passed down through
                // GetLayout and its helpers and returned to the client.
                var someNotifications = new List<string>();
                var page = new Page()
                {
                    Caption = layoutCnp.Caption,
                    CubeName = layoutCnp.CubeName,
                    ShowMetadataAndQueryDesigner = layoutCnp.ShowMetadataAndQueryDesigner,
                    AutoExecuteQuery = layoutCnp.AutoExecuteMdxQuery,
                    Layout = this.GetLayout(layoutCnp, someNotifications),
                    QueryDesignerSetting = new QueryDesignerSetting()
                    {
                        HideEmptyColumns = true,
                        HideEmptyRows = true,
                    },
                    CalculatedMembers = layoutCnp.CalculatedMembers,
                    CalculatedNamedSets = layoutCnp.CalculatedNamedSets,
                };

                // Null properties are dropped, so an item whose filter set was empty has no filter
                // key at all in the returned layout.
                var pageJson = Newtonsoft.Json.JsonConvert.SerializeObject(
                    page,
                    Formatting.None,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                // Parsing the serialized string back into a JObject keeps the shape these settings
                // produced, so the response contains no null properties when it is written out
                // again.
                var ordinaryLayout = new ConvertedLayoutResponse
                {
                    Layout = Newtonsoft.Json.Linq.JObject.Parse(pageJson),
                    SomeNotifications = someNotifications,
                };

                NLog.MappedDiagnosticsContext.Set("ResultCnp", Newtonsoft.Json.JsonConvert.SerializeObject(ordinaryLayout));
                // Elapsed wall-clock time since entry, stored as a TimeSpan string.
                NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                return ordinaryLayout;
            }
            catch (Exception ex)
            {
                NLog.MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - start).ToString());
                // The exception is logged with the request context already set and rethrown
                // unchanged; the global ExceptionHandlingAttribute then turns it into a 500
                // response.
                Log.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Converts the three axes and the measures. Bad items only add notifications, but an item
        /// of an unknown type throws out of here.
        /// </summary>
        private Layout GetLayout(LayoutCnp layoutCnp, List<string> someNotifications)
        {
            var layout = new Layout
            {

                Columns = ConvertLayoutItem(layoutCnp.Columns, layoutCnp.Connection, layoutCnp.CubeName, someNotifications, AreaType.Columns),
                Rows = ConvertLayoutItem(layoutCnp.Rows, layoutCnp.Connection, layoutCnp.CubeName, someNotifications, AreaType.Rows),
                Filters = ConvertLayoutItem(layoutCnp.Filters, layoutCnp.Connection, layoutCnp.CubeName, someNotifications, AreaType.Filters),
                Data = this.GetMeasures(layoutCnp.Values, layoutCnp.Connection, layoutCnp.CubeName, someNotifications),
            };

            // With two or more measures, for example Data.Count == 2, a values item is appended
            // after the converted column items. With zero or one measure the columns stay exactly
            // as they were converted.
            if ((layout.Data != null) && layout.Data.Count > 1)
            {
                layout.Columns.Add(new ValuesItemQueryDesigner());
            }

            return layout;                    
        }

        /// <summary>
        /// Expands the Values string, an MDX set expression, into one Measure per member the cube
        /// returns for it, in the server's order. A null or empty string yields an empty list
        /// without connecting.
        /// </summary>
        private List<BaseItemMetadata> GetMeasures(string layoutCnpValues, string connection, string cubeName, List<string> someNotifications)
        {              
            // Declared outside the try so the catch block can log the query. It is still null if
            // the failure happens before formatting, for example when opening the connection
            // fails.
            string mdxQuery = null;
            try
            {
                if (string.IsNullOrEmpty(layoutCnpValues))
                {
                    return new List<BaseItemMetadata>();
                }
                var measures = new List<BaseItemMetadata>();

                using (var adomdConn = new AdomdConnection(connection))
                {
                    adomdConn.Open();
                    // Doubled braces are format escapes, so axes 0 and 1 get the empty set {} and
                    // only axis 2 carries members. The Values text and cube name are inserted as
                    // given; for example, {[Measures].[A],[Measures].[B]} yields two positions on
                    // axis 2.
                    mdxQuery = string.Format(
                        "SELECT {{}} on 0, {{}} on 1, {0} Dimension Properties KEY0, HIERARCHY_UNIQUE_NAME, PARENT_UNIQUE_NAME ON 2 FROM {1}",
                        layoutCnpValues,
                        cubeName
                    );
                    AdomdCommand cmd = new AdomdCommand(mdxQuery, adomdConn);
                    CellSet cellset = cmd.ExecuteCellSet();
                    foreach (var memberPosition in cellset.Axes[2].Positions)
                    {
                        // Axis 2 holds a single set, so each position has one member; only its
                        // unique name is kept.
                        var member = memberPosition.Members[0];
                        var measure = new Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Measure { UniqueName = member.UniqueName };
                        measures.Add(measure);
                    }

                    return measures;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an invalid set or cube name, becomes a notification and
                // an empty measure list, so the rest of the layout is still converted.
                NLog.MappedDiagnosticsContext.Set("MdxQuery", mdxQuery);
                Log.Error(ex, ex.Message);
                someNotifications.Add("Не удалось выполнить запрос валидации мер.");
                return new List<BaseItemMetadata>();
            }
        }

        /// <summary>
        /// Converts one axis and keeps the item order; a null list gives an empty axis. A failure
        /// on one item adds a notification and keeps the item without a filter. An item type other
        /// than hierarchy or level throws and ends the whole request.
        /// </summary>
        private List<BaseItemMetadata> ConvertLayoutItem(List<LayoutItemCnp> layoutItems, string connection, string cubeName, List<string> someNotifications, AreaType areaType)
        {
            if (layoutItems == null)
            {
                return new List<BaseItemMetadata>();
            }

            var hierarchies = new List<BaseItemMetadata>();

            foreach (var layoutItem in layoutItems)
            {
                if (layoutItem.LayoutItemType == LayoutItemTypeCnp.Hierarchy)
                {
                    try
                    {
                        // A hierarchy item filters on its own unique name.
                        var hierarchy = new Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Hierarchy
                        {
                            UniqueName = layoutItem.UniqueName,
                            Filter = GetFilter(connection, cubeName, layoutItem.UniqueName, layoutItem.FilterSet, someNotifications, areaType),
                        };
                        hierarchies.Add(hierarchy);
                    }
                    catch (Exception ex)
                    {                        
                        someNotifications.Add("У иерархии " + layoutItem.UniqueName + " не удалось установить фильтр.");
                        hierarchies.Add(new Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Hierarchy
                        {
                            UniqueName = layoutItem.UniqueName,
                        });
                        Log.Error(ex, ex.Message);
                    }


                }
                else if (layoutItem.LayoutItemType == LayoutItemTypeCnp.Level)
                {
                    try
                    {
                        var level = new Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Level()
                        {
                            UniqueName = layoutItem.UniqueName,
                        };
                        // A level's filter is built against its owning hierarchy, so the hierarchy
                        // name is looked up on the server first. This costs one extra connection
                        // for each level item.
                        var hierarchyUniqueNameForLevel = GetHierarchyUniqueNameForLevel(connection, cubeName, level.UniqueName);                       

                        level.Filter = GetFilter(connection, cubeName, hierarchyUniqueNameForLevel, layoutItem.FilterSet, someNotifications, areaType);
                        hierarchies.Add(level);
                    }
                    catch (Exception ex)
                    {
                        someNotifications.Add("У уровня " + layoutItem.UniqueName + " не удалось установить фильтр.");
                        // The fallback keeps the level on its axis with no filter, the same as the
                        // hierarchy case above.
                        hierarchies.Add(new Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Level
                        {
                            UniqueName = layoutItem.UniqueName,
                        });
                        Log.Error(ex, ex.Message);
                    }
                    
                }
                else
                {
                    // This is outside the try blocks, so it reaches the action's catch and fails
                    // the request.
                    throw new NotImplementedException();
                }
            }
            return hierarchies;
        }

        

        /// <summary>
        /// Finds the hierarchy a level belongs to by placing the level on axis 2 and reading the
        /// first hierarchy of that axis's set. The triple braces produce literal set braces around
        /// the name, so [D].[H].[L] becomes {[D].[H].[L]}. Errors propagate to ConvertLayoutItem.
        /// </summary>
        private string GetHierarchyUniqueNameForLevel(string connection, string cubeName, string levelUniqueName)
        {
            using (var adomdConn = new AdomdConnection(connection))
            {
                adomdConn.Open();
                var mdxQuery = string.Format(
                    "SELECT {{}} on 0, {{}} on 1, {{{0}}} Dimension Properties KEY0, HIERARCHY_UNIQUE_NAME, PARENT_UNIQUE_NAME ON 2 FROM {1}",
                    levelUniqueName,
                    cubeName
                );
                AdomdCommand cmd = new AdomdCommand(mdxQuery, adomdConn);
                CellSet cellset = cmd.ExecuteCellSet();
                var hierarchyUniqueName = cellset.Axes[2].Set.Hierarchies[0].UniqueName;
                return hierarchyUniqueName;
            }
        }

        /// <summary>
        /// Returns null for an empty filter set, which leaves the item unfiltered. Otherwise only
        /// the members filter is enabled; the smart and custom filters are present but switched off
        /// with empty settings.
        /// </summary>
        private CompositeFilter GetFilter(string connection, string cubeName, string hierarchyUniqueName, string layoutItemFilterSet, List<string> someNotifications, AreaType areaType)
        {
            if(string.IsNullOrEmpty(layoutItemFilterSet))
            {
                return null;
            }
            var compositeFilter = new CompositeFilter()
            {
                SmartCustomFilter = new SmartDataFilter()
                {
                    IsUsed = false,
                    Levels = new List<WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter.LevelFilterDescription>()
                },
                CustomFilter = new DataFilter()
                {
                    IsUsed = false,
                    LabelFilter = new LabelDataFilter(),
                    TopFilter = new TopDataFilter(),
                    ValueFilter = new ValueDataFilter()
                },
                MembersFilter = new MembersFilter()
                {
                    IsUsed = true,
                    SelectionNodes = GetSelectedNodes(connection,cubeName, hierarchyUniqueName, layoutItemFilterSet, someNotifications, areaType),
                }
            };
            return compositeFilter;
        }

        /// <summary>
        /// Turns the filter set expression into member choice tree nodes through
        /// MembersFilterConverter on its own connection, marking each node the callback receives as
        /// Self. An empty result is not treated as an error: a notification naming the set and the
        /// area is added, and the empty list is still returned, so the filter ends up with no
        /// selection nodes.
        /// </summary>
        private List<WebViewer.Olap.MemberChoice.MemberChoiceTreeNode> GetSelectedNodes(string connection, string cubeName, string hierarchyUniqueName, string layoutItemFilterSet, List<string> someNotifications, AreaType areaType)
        {
            List<WebViewer.Olap.MemberChoice.MemberChoiceTreeNode> selectedNodes;
            using (var adomdConn = new AdomdConnection(connection))
            {
                adomdConn.Open();
                selectedNodes = MembersFilterConverter.Convert(new WebViewer.Olap.OlapDataProvider(adomdConn), cubeName, layoutItemFilterSet, hierarchyUniqueName, newNode =>
                {
                    newNode.Self = true;
                });
            }
            string areaCaption;
            // The caption only feeds the notification text, yet it is chosen even when nodes were
            // found, so an area value not listed here would throw.
            switch (areaType)
            {
                case AreaType.Columns:
                    areaCaption = "из области колонок";
                    break;
                case AreaType.Rows:
                    areaCaption = "из области строк";
                    break;
                case AreaType.Filters:
                    areaCaption = "из области фильтров";
                    break;
                default:
                    throw new NotImplementedException();
            }
            if(!selectedNodes.Any())
            {                
                someNotifications.Add(string.Format("Для набора {0} {1} не удалось создать фильтр.", layoutItemFilterSet, areaCaption));
            }
                
            return selectedNodes;
        }

        /// <summary>
        /// Tells GetSelectedNodes which axis an item came from, for the wording of its
        /// notification.
        /// </summary>
        enum AreaType{
            Columns,
            Rows,
            Filters,
        }

    }

    /// <summary>
    /// Response body: the converted page as a JSON object, plus the notifications gathered during
    /// conversion.
    /// </summary>
    public class ConvertedLayoutResponse
    {

        [JsonProperty("layout")]
        public Newtonsoft.Json.Linq.JObject Layout { get; set; }

        [JsonProperty("someNotifications")]
        public List<string> SomeNotifications { get; set; }
    }

    /// <summary>
    /// Request body in the CNP format. Connection is the ADOMD connection string used for every
    /// cube query, and Values is an MDX set expression rather than a list of items.
    /// </summary>
    public class LayoutCnp
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        [JsonProperty("autoExecuteMdxQuery")]
        public bool AutoExecuteMdxQuery { get; set; }

        [JsonProperty("showMetadataAndQueryDesigner")]
        public bool ShowMetadataAndQueryDesigner { get; set; }

        [JsonProperty("filters")]
        public List<LayoutItemCnp> Filters { get; set; }

        [JsonProperty("columns")]
        public List<LayoutItemCnp> Columns { get; set; }

        [JsonProperty("rows")]
        public List<LayoutItemCnp> Rows { get; set; }

        [JsonProperty("values")]
        public string Values { get; set; }

        [JsonProperty("calculatedMembers")]
        public List<CalculatedMemberDescription> CalculatedMembers { get; set; }

        [JsonProperty("calculatedNamedSets")]
        public List<CalculatedNamedSetDescription> CalculatedNamedSets { get; set; }
    }


    /// <summary>
    /// One axis item: its unique name, its kind, and an optional MDX set expression that becomes a
    /// member filter.
    /// </summary>
    public class LayoutItemCnp
    {
        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        /// <summary>
        /// The kind is read and written as a camel-case string rather than as a number.
        /// </summary>
        [JsonConverter(typeof(CamelCaseStringEnumConverter))]
        [JsonProperty("type")]
        public LayoutItemTypeCnp LayoutItemType { get; set; }

        [JsonProperty("filterSet")]
        public string FilterSet { get; set; }
    }
}
