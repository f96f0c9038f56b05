/*
 * A Web API controller under the "api/olap" route prefix that serves an OLAP pivot grid. It lists
 * cubes, returns cube metadata, tests a connection string, runs MDX, and turns a designer state
 * plus user actions into MDX. Each call builds its own provider from the connection string it
 * receives, using a new random identifier where a ConnectionInfo is needed. Timing and request
 * details go into log4net's LogicalThreadContext properties, with passwords masked by HideSecrets.
 * When GetMdxQuery has actions to apply, it first resolves the real hierarchies on each axis,
 * running probe queries that place a named set on axis 2 and reading back that axis's hierarchies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Mdx.Parser.Statements;
using Newtonsoft.Json;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.BLL.Args;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Olap.Core.Providers;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Utils;
using log4net;
using System.Reflection;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Controllers
{
	[RoutePrefix("api/olap")]
	public class DataSourceController : ApiController
	{
		/// <summary>
		/// One logger shared by every request, named after this controller type.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		[HttpPost]
		[Route("getMetadata")]
		public object GetMetadataTreeView(ConnectionDescription request)
		{
			// Only the failure path records the elapsed time from this value; a successful call
			// logs no "Time".
			DateTime start = DateTime.Now;
			try
			{
				// Dynamic access means ConnectionString and CubeName are resolved when the code
				// runs, not when it compiles.
				dynamic r = request;
				string connectionString = r.ConnectionString;
				string cubeName = r.CubeName;

				log4net.LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
				log4net.LogicalThreadContext.Properties["CubeName"] = cubeName;
				// Masked before storing, because connection strings may carry a password or pwd
				// entry.
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);

				// A fresh random identifier is used on each call, so no connection identity is
				// shared between requests.
				OlapMetadataProvider metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connectionString));
				// Named sets are excluded from the metadata returned to the client.
				CubeDefInfo cubeInfo = metadataProvider.GetCubeMetadata(cubeName, MetadataQueryType.AllWithoutNamedSets);
				CubeMetadata cubeMetadata = MetadataConverter.ToCustom(cubeInfo);

				return cubeMetadata;
			}
			catch (Exception ex)
			{
                // The context property is set before logging so the error entry carries the
                // elapsed time.
                log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
                Log.Error(ex.Message, ex);
                throw;
			}
		}

		[Route("getActualActions")]
		[HttpPost]
		public object GetActualActions(JObject info)
		{
			// Splits incoming actions by axis. Actions on the other axis are returned unchanged,
			// and actions on the requested axis go through FilterDrillDown against the given set.
			DateTime start = DateTime.Now;
			try
			{
				dynamic d = info;
				string connectionString = d.connectionString.ToString();
				string cubeName = d.cubeName.ToString();
				var actions = (List<ActionHeaderDescription>)ConvertPivotTableActions(d.actions);
				string set = d.set.ToString();
				string typeAxis = d.nameAxis.ToString();
				// Only the exact string "rows" selects Rows; any other value, including "Rows", is
				// treated as Columns.
				AxisType axisType = typeAxis == "rows" ? AxisType.Rows : AxisType.Columns;
				var filterActions = actions.Where(p => p.Header.AxisType != axisType).ToList();
				var drillDownactions = actions.Where(p => p.Header.AxisType == axisType).ToList();
				OlapDataProvider provider = new OlapDataProvider(connectionString);
				// The returned list is the other-axis actions followed by whatever FilterDrillDown
				// returns for the same-axis actions. For example, with nameAxis "rows", column
				// actions come first and the checked row actions come after them.
				var errorTupleActions = Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility.UserActionsManager.FilterDrillDown(provider, cubeName,
					set, drillDownactions);
				filterActions.AddRange(errorTupleActions);
				
				return filterActions;
			}
			catch (Exception ex)
			{
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
				throw;
			}
		}
		
		[Route("getMdxQuery")]
		[HttpPost]
		public object GetMdxQuery(JObject setting)
		{
		    // These are declared outside the try so the catch block can log whatever was reached
		    // before the failure.
		    DateTime start = DateTime.Now;
		    string state = null;
			string query1 = null;
		    string connectionString = null;

			try
			{
				dynamic r = setting;
				// The whole request JSON is logged as the state, connection string included, which
				// is why it passes through HideSecrets.
				state = setting.ToString();
				QueryDesignerStructureConverter converter =
					new QueryDesignerStructureConverter(r.state);

				// Missing parts of the designer state become empty collections or a default
				// settings object, so the builder and the later setting reads never see null.
				var param = new QueryBuilderParameters
				{
					AreaWrappersFilter = converter.Filters != null ? converter.Filters : new List<AreaItemWrapper>(),
					AreaWrappersRows = converter.Rows != null ? converter.Rows : new List<AreaItemWrapper>(),
					AreaWrappersColumns = converter.Columns != null ? converter.Columns : new List<AreaItemWrapper>(),
					AreaWrappersData = converter.Data != null ? converter.Data : new List<AreaItemWrapper>(),
					CalculatedMembers = converter.CalculatedMembers != null ? converter.CalculatedMembers : new List<CalcMemberInfo>(),
					CalculatedNamedSets = converter.CalculatedNamedSets != null ? converter.CalculatedNamedSets : new List<CalculatedNamedSetInfo>(),
					MdxDesignerSetting = converter.MdxDesignerSetting != null ? converter.MdxDesignerSetting : new MDXDesignerSettingWrapper(),
					CubeName = converter.CubeName
				};

				// Any expand, collapse or drill-down actions are applied to query1 as a second
				// step by this evaluator.
				DefaultQueryTransformEvaluator transformEvaluator =
					new DefaultQueryTransformEvaluator(ExpandCollapseMode.MoveExpandedMembers);
				transformEvaluator.IncludeCustomCalculationsInDrillDown =
					param.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown;

				// Builds the base query from the layout alone, with no transforms applied.
				query1 = MdxQueryBuilder.DefaultToggleTransformInstance.BuildQuery(param, null);

				string query2 = null;

				// The connection string is checked only after query1 is built, so a failure here
				// still logs query1.
				if (setting.Property("connectionString") == null) throw new InvalidOperationException("ConnectionString is null.");
				connectionString = r.connectionString.ToString();

				// HasValues is true only for a non-empty actions token. An empty array falls
				// through to the else branch.
				if (setting.Property("actions") != null && setting["actions"].HasValues)
				{
					List<ActionHeaderDescription> actions = ConvertPivotTableActions(r.actions);
					if (actions.Any())
					{
						QueryTransform transform = new QueryTransform();
						foreach (var action in actions)
							transform.AddAction(GetAction(action));
						transform.ColumnTransformInfo.HideEmpty = param.MdxDesignerSetting.HideEmptyColumns;
						transform.RowTransformInfo.HideEmpty = param.MdxDesignerSetting.HideEmptyRows;
						transform.RotateAxes = converter.RotateAxes;
						// Action transforms need the real hierarchies on each axis, so this step
						// queries the server, and may run one probe query per named set in the
						// layout.
						QueryHierarchiesInfo queryInfo = GetHierarchiesInfo(connectionString, converter);
						query2 = transformEvaluator.ApplyTransform(query1, transform, queryInfo);
					}
				}
				else
				{
					// With no actions, only the hide-empty flags and axis rotation are applied,
					// and no hierarchy info is needed.
					QueryTransform transform = new QueryTransform { 
						ColumnTransformInfo = { HideEmpty = param.MdxDesignerSetting.HideEmptyColumns }, 
						RowTransformInfo = { HideEmpty = param.MdxDesignerSetting.HideEmptyRows},
						RotateAxes = converter.RotateAxes
					};
					query2 = transformEvaluator.ApplyTransform(query1, transform, null);
				}

				log4net.LogicalThreadContext.Properties["State"] = HideSecrets(state);
				log4net.LogicalThreadContext.Properties["ServerTime"] = start;
				log4net.LogicalThreadContext.Properties["Query 1"] = query1;
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);
				log4net.LogicalThreadContext.Properties["Query 2"] = query2;
				// Success logging records both the base and the transformed query together with
				// the total time.
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Info("State --> MDX query");
				// The transformed query is returned, not query1.
				return query2;
			}
			catch (Exception ex)
			{
				log4net.LogicalThreadContext.Properties["State"] = HideSecrets(state);
				log4net.LogicalThreadContext.Properties["ServerTime"] = start;
				log4net.LogicalThreadContext.Properties["Query 1"] = query1;
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
				throw;
			}
		}

		[HttpPost]
		[Route("select")]
		public CellSetData SelectMdxQuery(JObject data)
		{
			DateTime start = DateTime.Now;
			try
			{
				dynamic d = data;
				// itemSource is turned back into JSON text and then deserialized into the typed
				// description.
				OlapItemDataSource queryDescription = JsonConvert.DeserializeObject<OlapItemDataSource>(d.itemSource.ToString());

				log4net.LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
				log4net.LogicalThreadContext.Properties["Query"] = queryDescription.Query;
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(queryDescription.ConnectionString);

				List<string> orderedMeasures = null;
				// orderMeasures is optional; when it is missing, null is passed and the provider
				// receives no measure order.
				if (data.Property("orderMeasures") != null)
				{
					orderedMeasures = JsonConvert.DeserializeObject<List<string>>(d.orderMeasures.ToString());
				}
				var provider = new OlapDataProvider(queryDescription.ConnectionString);
				var result = provider.GetCustomCellSet(queryDescription.Query, orderedMeasures);

				// A missing axis counts as 0 positions, so a result without Columns or Rows still
				// logs cleanly.
				int colCount = result.Columns == null ? 0 : result.Columns.Positions.Count;
				int rowCount = result.Rows == null ? 0 : result.Rows.Positions.Count;
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				log4net.LogicalThreadContext.Properties["Columns"] = colCount;
				log4net.LogicalThreadContext.Properties["Rows"] = rowCount;
				// The cell count comes from casting DisplayValues to object[]. The cast assumes a
				// one-dimensional array.
				log4net.LogicalThreadContext.Properties["Cells"] = ((object[])result.Cells.DisplayValues).Length;
				Log.Info("Execute query. Result: " + rowCount + " rows, " + colCount + " columns.");
				return result;
			}
			catch (Exception ex)
			{
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
				throw;
			}
		}

		[Route("getTreeCubes")]
		[HttpPost]
		public object GetTreeCubes(ConnectionDescription request)
		{
			try
			{
				dynamic r = request;
				string connectionString = r.ConnectionString;

				OlapMetadataProvider metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connectionString));
				TreeMetadata tree = new TreeMetadata();
				var cubes = new MetadataFolder { Caption = "Cube", Icon = "folder", IconExpanded = "folderOpen", IsOpen = true };
				tree.Add(cubes);

				foreach (var cube in metadataProvider.GetCubes())
				{
					// Cubes whose names start with "$" are left out of the tree.
					if (cube.Key.StartsWith("$"))
						continue;
					cubes.Children.Add(new { Caption = cube.Key, Icon = "cube" });
				}
				return tree;
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message, ex);
				throw;
			}
		}

		[Route("getCubes")]
		[HttpPost]
		public object GetCubes(ConnectionDescription request)
		{
			DateTime start = DateTime.Now;
			try
			{
				var result = new List<object>();

				dynamic r = request;
				string connectionString = r.ConnectionString;

				log4net.LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);

				OlapMetadataProvider metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connectionString));

				foreach (var cube in metadataProvider.GetCubes())
				{
					// The same "$" filter as GetTreeCubes, so both endpoints list the same cubes.
					if (cube.Key.StartsWith("$"))
						continue;
					// UniqueName wraps the name in brackets, so "Sales" becomes "[Sales]".
					result.Add(new { Caption = cube.Key, UniqueName = "[" + cube.Key + "]" });
				}
				return result;
			}
			catch (Exception ex)
			{
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
				throw;
			}
		}

		[Route("checkConnectionString")]
		[HttpPost]
		public object CheckConnection(JObject data)
		{
			DateTime start = DateTime.Now;
			try
			{
				dynamic d = data;

				// This throw is caught below, so a missing connectionString is reported as
				// CanConnect = 0.
				if (data.Property("connectionString") == null) throw new InvalidOperationException("Connection string is empty.");
				string connectionString = d["connectionString"].ToString();

				log4net.LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
				log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);

				OlapMetadataProvider provider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), connectionString));
				// Fetching and walking the cube list is the connection test. Any error on the way
				// lands in the catch.
				foreach (var cube in provider.GetCubes())
				{
				}
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Info("Checked connection.");
				return new { CanConnect = 1};
			}
			catch (Exception ex)
			{
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
				// The message sent to the client is the full exception text, stack trace included.
				return new { CanConnect = 0, Message = ex.ToString() };
			}
		}

		[Route("getHierarchiesForCustomCalculationSet")]
		[HttpPost]
		public List<string> GetHierarchiesForCustomCalcSet(JObject data)
		{
			dynamic d = data;
			string expression = d.expression.ToString();
			string name = d.name.ToString();
			string cubeName = d.cubeName.ToString();
			string connectionString = d.connectionString.ToString();

			var queryLoadExpression = GetQueryLoadHierarchiesForCalcNamedSet(expression, name, cubeName);
			
			var hierarchies = LoadHierarchies(queryLoadExpression, connectionString);

			return hierarchies;
		}

		private QueryHierarchiesInfo GetHierarchiesInfo(string connectionString, QueryDesignerStructureConverter converter)
		{
			// Rows and columns are resolved separately, and each may run its own probe queries.
			List<string> columnLayoutHierarchies = GetActualListHierarchies(connectionString, converter.CubeName, converter.Columns, converter.CalculatedNamedSets);
			List<string> rowLayoutHierarchies = GetActualListHierarchies(connectionString, converter.CubeName, converter.Rows, converter.CalculatedNamedSets);
			QueryHierarchiesInfo qhi = new QueryHierarchiesInfo
			{
				ColumnHierarchies = columnLayoutHierarchies,
				RowHierarchies = rowLayoutHierarchies
			};
			return qhi;
		}

		private List<string> GetActualListHierarchies(string connectionString, string cubeName, List<AreaItemWrapper> itemsInLayouts, List<CalculatedNamedSetInfo> calculatedNamedSetInfos)
		{
			// Maps each layout item to hierarchy names: a hierarchy gives its own name, a level
			// gives its hierarchy, and a measure gives "[Measures]". For example, a date level
			// plus a measure gives ["[Date].[Calendar]", "[Measures]"] when the level's hierarchy
			// is "[Date].[Calendar]".
			var actualLayoutHierarchies = new List<string>();
			// A null axis list yields an empty list instead of an error.
			if (itemsInLayouts == null)
				return actualLayoutHierarchies;
			foreach (var itemWrapper in itemsInLayouts)
			{
				string itemHierarchyUniqueName = string.Empty;
				var itemIsHierarchy = itemWrapper as Hierarchy_AreaItemWrapper;
				if (itemIsHierarchy != null)
					itemHierarchyUniqueName = itemIsHierarchy.UniqueName;

				var itemIsLevel = itemWrapper as Level_AreaItemWrapper;
				if (itemIsLevel != null)
					itemHierarchyUniqueName = itemIsLevel.HierarchyUniqueName;

				var itemIsMeasure = itemWrapper as Values_AreaItemWrapper;
				if (itemIsMeasure != null)
					itemHierarchyUniqueName = "[Measures]";

				var itemIsNamedSet = itemWrapper as NamedSet_AreaItemWrapper;
				// Named sets can span several hierarchies, so they are expanded by querying the
				// server and may add more than one entry.
				if (itemIsNamedSet != null)
				{
					var result = GetHiearchies(connectionString, cubeName, itemIsNamedSet, calculatedNamedSetInfos);
					actualLayoutHierarchies.AddRange(result);
					continue;
				}

				var itemIsCalcNamedSet = itemWrapper as CalculatedNamedSet_AreaItemWrapper;
				if (itemIsCalcNamedSet != null)
				{
					var result = GetHiearchies(connectionString, cubeName, itemIsCalcNamedSet, calculatedNamedSetInfos);
					actualLayoutHierarchies.AddRange(result);
					continue;
				}
				// An item that matches none of the checked wrapper types adds an empty string.
				actualLayoutHierarchies.Add(itemHierarchyUniqueName);
			}

			return actualLayoutHierarchies;
		}

		private List<string> GetHiearchies(string connectionString, string cubeName, AreaItemWrapper itemWrapper, List<CalculatedNamedSetInfo> calculatedNamedSetInfos)
		{
			var queryLoadExpression = string.Empty;
			var itemIsNamedSet = itemWrapper as NamedSet_AreaItemWrapper;
			if (itemIsNamedSet != null)
				queryLoadExpression = GetQueryLoadHierarchiesForNamedSet(itemIsNamedSet.Name, cubeName);
			var calcNamedSet = itemWrapper as CalculatedNamedSet_AreaItemWrapper;
			if (calcNamedSet != null)
			{
				// The expression is looked up by name; First throws InvalidOperationException if
				// no calculated set has that name.
				string expression =
					calculatedNamedSetInfos.First(p => p.Name == calcNamedSet.Name).Expression;
				queryLoadExpression = GetQueryLoadHierarchiesForCalcNamedSet(expression, calcNamedSet.Name, cubeName);
			}

			var hierarchies = LoadHierarchies(queryLoadExpression, connectionString);
			return hierarchies;
		}

		/// <summary>
		/// Runs the probe query and returns the unique names of the hierarchies on axis index 2.
		/// </summary>
		private List<string> LoadHierarchies(string query, string connectionString)
		{
			DateTime start = DateTime.Now;
			log4net.LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
			log4net.LogicalThreadContext.Properties["Query"] = query;
			log4net.LogicalThreadContext.Properties["Connection string"] = HideSecrets(connectionString);

			// Assigned only on success, so any error leaves the result empty.
			var hierarchies = new List<string>();
			try
			{
				var provider = new OlapDataProvider(connectionString);
				var cellSet = provider.GetAdomdCellSet(query);

				// The probe queries put empty sets on axes 0 and 1, so only the third axis carries
				// the set of interest.
				hierarchies =
					cellSet.Axes[2].Set.Hierarchies.Cast<Hierarchy>()
						.Select(hierarchy => hierarchy.UniqueName)
						.ToList();
				
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Info("Execute query. Axis3, positions: " + cellSet.Axes[2].Positions.Count);
			}
			catch (Exception ex)
			{
				// The error is logged but not rethrown; callers get an empty list and carry on.
				log4net.LogicalThreadContext.Properties["Time"] = DateTime.Now - start;
				Log.Error(ex.Message, ex);
			}
			

			return hierarchies;
		}

		/// <summary>
		/// Masks password values before they reach the logs. The match is case-insensitive on
		/// "password" or "pwd", allows spaces around "=", and takes either a quoted value or text
		/// up to ";". For example, "Data Source=x;Password = abc;Catalog=y" becomes "Data
		/// Source=x;Password=*****;Catalog=y". Null input returns null.
		/// </summary>
		private static string HideSecrets(string text)
		{
			if (text == null)
				return null;
			return Regex.Replace(text, @"(?i)\b(password|pwd)\s*=\s*(?:""[^""]*""|[^;""]*)", "$1=*****");
		}

		private string GetQueryLoadHierarchiesForNamedSet(string name, string cubeName)
		{
			// Doubled braces are literal braces in string.Format. Name "S" and cube "[C]" give
			// "SELECT {} ON 0,\n{} ON 1,\n[S] ON 2 FROM [C]"; the name gets brackets here, but the
			// cube name does not.
			const string template = "SELECT {{}} ON 0,\n{{}} ON 1,\n[{0}] ON 2 FROM {1}";
			return string.Format(template, name, cubeName);
		}
		private string GetQueryLoadHierarchiesForCalcNamedSet(string calcExpression, string name, string cubeName)
		{
			// The triple braces wrap the expression in one pair of literal braces.
			const string template = @"WITH SET {0} AS {{{1}}}";
			string withQuery = string.Format(template, name, calcExpression);
			// The WITH clause comes first. Name "[S]", expression "[A].[B].Members" and cube "[C]"
			// give "WITH SET [S] AS {[A].[B].Members}\nSELECT {} ON 0,\n{} ON 1,\n[S] ON 2\n FROM
			// [C]". Unlike the named-set query, no brackets are added to the name.
			return string.Format("{2}\nSELECT {{}} ON 0,\n{{}} ON 1,\n{0} ON 2\n FROM {1}", name, cubeName, withQuery);
		}

		private List<ActionHeaderDescription> ConvertPivotTableActions(IEnumerable<JToken> items)
		{
			// Each token is written back to JSON text and deserialized on its own.
			return new List<ActionHeaderDescription>(items.Select(item => JsonConvert.DeserializeObject<ActionHeaderDescription>(item.ToString())));
		}

		/// <summary>
		/// Builds the member tree that a transform action targets: the header member holds one flat
		/// list of related members. Every entry uses StoredMembersMode.Compare and an empty caption
		/// string.
		/// </summary>
		private ActionMemberInfo GetActionMemberInfo(ActionHeaderDescription header)
		{
			// Any axis other than Rows maps to Columns.
			var axisType = header.Header.AxisType == AxisType.Rows ? Lanvafen.Olap.Mdx.AxisType.Rows : Lanvafen.Olap.Mdx.AxisType.Columns;
			if (header.Header.Ancestors == null)
				header.Header.Ancestors = new List<string>();
			
			var ancestors = new List<ActionMemberInfo>();
			ancestors.AddRange(header.Header.Ancestors.Select(ancestor => new ActionMemberInfo(axisType, ancestor, header.Header.HierarchyUniqueName, "",
				StoredMembersMode.Compare, new List<ActionMemberInfo>())).ToList());

			if (header.Header.Neighbors != null)
			{
				foreach (var neighbor in header.Header.Neighbors)
				{
					var hierarchyUniqueName = neighbor.HierarchyUniqueName;
					var ancestorsNeighbor = new List<ActionMemberInfo>();
					if (neighbor.Ancestors != null)
						neighbor.Ancestors.ForEach(m => ancestorsNeighbor.Add(new ActionMemberInfo(axisType, m, hierarchyUniqueName, "", StoredMembersMode.Compare, Enumerable.Empty<ActionMemberInfo>())));
					
					// Each neighbor is added with its own ancestors nested under it.
					ancestors.Add(new ActionMemberInfo(axisType, neighbor.UniqueName, hierarchyUniqueName, "", StoredMembersMode.Compare, ancestorsNeighbor));

					if (neighbor.Ancestors != null)
						neighbor.Ancestors.ForEach(m => ancestors.Add(new ActionMemberInfo(axisType, m, hierarchyUniqueName, "", StoredMembersMode.Compare, Enumerable.Empty<ActionMemberInfo>())));
				}
			}

			var actionMemberInfo = new ActionMemberInfo(axisType, header.Header.UniqueName, header.Header.HierarchyUniqueName, "", StoredMembersMode.Compare, ancestors);
			return actionMemberInfo;
		}

		private MemberAction GetAction(ActionHeaderDescription actionHeader)
		{
			// Expand, Collapse and DrillDown each wrap the same member info. DrillDown always uses
			// DrillDownMode.Member.
			switch (actionHeader.ActionType)
			{
				case MemberActionType.Expand:
					return new MemberActionExpand(GetActionMemberInfo(actionHeader));
				case MemberActionType.Collapse:
					return new MemberActionCollapse(GetActionMemberInfo(actionHeader));
				case MemberActionType.DrillDown:
					return new MemberActionDrillDown(GetActionMemberInfo(actionHeader), DrillDownMode.Member);
				default:
					throw new NotSupportedException();
			}
		}
	}
}
