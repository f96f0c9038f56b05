/*
 * Exposes HTTP POST endpoints that read OLAP levels, members and member counts for a member-choice
 * control, each over an ADOMD connection opened from the client-supplied connection string. Every
 * endpoint opens its connection through the virtual GetAdomdConnection, disposes it before
 * returning, and logs any failure before rethrowing it. The selection-tree endpoint flattens the
 * client tree into three name-to-flag maps and sends their names to MembersFilterConverter as one
 * MDX set. A callback then copies those flags back onto the rebuilt nodes. Connection strings
 * reach the NLog diagnostics context only after their passwords are masked.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using NLog;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Cors;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
	[RoutePrefix("api/olap/memberchoice")]
	[EnableCors(origins: "*", headers: "*", methods: "*")]
	public class MemberChoiceController : ApiController
	{
		/// <summary>
		/// Shared NLog logger; request details are attached through MappedDiagnosticsContext before
		/// each entry is written, so they can appear in the log layout.
		/// </summary>
		private static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");

		#region Constructor

		public MemberChoiceController() { }

		#endregion

		#region Public methods

		[Route("getLevels")]
		[HttpPost]
		public LevelsWithProps GetLevels(HierarchyLevelsModel hierarchyLevelsModel, [FromUri] bool moveAllToEnd = false)
		{
			// Start time for the Execution time value, which is logged on both the success path
			// and the failure path.
			var time = DateTime.Now;
			try
			{
				using (AdomdConnection connection = this.GetAdomdConnection(hierarchyLevelsModel.Connection))
				{
				MappedDiagnosticsContext.Set("Connection string", MaskConnectionString(connection.ConnectionString));
				MappedDiagnosticsContext.Set("CubeName", hierarchyLevelsModel.CubeName);
				MappedDiagnosticsContext.Set("HierarchyUniqueName", hierarchyLevelsModel.HierarchyUniqueName);

				OlapMetadataProvider metadataProvider = new OlapMetadataProvider(new ConnectionInfo(Guid.NewGuid().ToString(), hierarchyLevelsModel.Connection), connection);

				Dictionary<string, LevelInfo> dicLevels = metadataProvider.GetLevels(hierarchyLevelsModel.CubeName, null, hierarchyLevelsModel.HierarchyUniqueName);

				List<LevelInfo> levels = dicLevels.Values.ToList();
				// OrderBy is stable, so only the All level moves: [All, Year, Month] becomes
				// [Year, Month, All], and the other levels keep the order the provider returned.
				if (moveAllToEnd)
				{
					levels = levels
						.OrderBy(e => e.LevelType == LevelInfoTypeEnum.All ? 100 : 1)
						.ToList();
				}

				// System properties are dropped, and properties that share a Name are reduced to
				// the first one returned, so each name appears once.
				var levelsWithProps = new LevelsWithProps()
				{
					Properties = metadataProvider
						.GetLevelProperties(hierarchyLevelsModel.CubeName, null, hierarchyLevelsModel.HierarchyUniqueName)
						.Where(p => !p.IsSystem)
						.GroupBy(p => p.Name)
						.Select(g => g.First())
						.ToList(),
					Levels = MetadataConverter.GetLevels(levels)
				};

				MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - time).ToString());
				Log.Info("Memberchoice got its {0} levels", levelsWithProps.Levels.Count());

				return levelsWithProps;
				}
			}
			catch (Exception e)
			{
				MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - time).ToString());
				Log.Error(e, e.Message);
				// A bare throw rethrows the original exception with its stack trace after it has
				// been logged.
				throw;
			}
		}

		/// <summary>
		/// Returns a connection that is already open; the caller owns it and disposes it through
		/// using. Because the method is virtual, a subclass can supply the connection.
		/// </summary>
		protected virtual AdomdConnection GetAdomdConnection(string connection)
		{
			AdomdConnection cn = new AdomdConnection(connection);
			cn.Open();

			return cn;
		}

		#endregion

		#region Private methods

		[Route("getMembers")]
		[HttpPost]
		public List<MemberDataExtended> GetMembers(DataSourceModel dataSourceModel)
		{
			var time = DateTime.Now;
			try
			{
				// Delegates to the protected overload, which opens and disposes its own
				// connection; this wrapper only adds timing and error logging.
				return GetMembers(dataSourceModel.Connection, dataSourceModel.Query);
			}
			catch (Exception e)
			{
				MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - time).ToString());
				Log.Error(e, e.Message);
				throw;
			}
		}

		[Route("getMemberCount")]
		[HttpPost]
		public int GetMemberCount(DataSourceModel request)
		{
			var time = DateTime.Now;
			try
			{
				using (var cn = GetAdomdConnection(request.Connection))
				{
				// The count is read from the first cell of the result; the casts throw
				// InvalidCastException if Execute returns no CellSet or if that cell does not hold
				// a boxed Int32, for example a null or a long.
				var cmd = new AdomdCommand((string)request.Query, cn);
				var cs = (CellSet)cmd.Execute();
				var count = (Int32)cs.Cells[0].Value;

				return count;
				}
			}
			catch (Exception e)
			{
				MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - time).ToString());
				Log.Error(e, e.Message);
				throw;
			}
		}

		protected virtual List<MemberDataExtended> GetMembers(string connection, string query)
		{
			DateTime date = DateTime.Now;

			using (AdomdConnection cn = this.GetAdomdConnection(connection))
			{
			MappedDiagnosticsContext.Set("Query", query);
			MappedDiagnosticsContext.Set("Connection string", MaskConnectionString(cn.ConnectionString));

			// The logged Rows value is the number of members the data manager returns for the
			// query.
			MemberChoiceDataManager memberChoiceDataManager = new MemberChoiceDataManager(new OlapDataProvider(cn));
			var result = memberChoiceDataManager.GetMembers(query, 0);

			MappedDiagnosticsContext.Set("Execution time", (DateTime.Now - date).ToString());
			MappedDiagnosticsContext.Set("Rows", result.Count);

			Log.Info("Execute query");

			return result;
			}
		}

		#endregion

		[HttpPost]
		[Route("actualizeSelectionTree")]
		public List<MemberChoiceTreeNode> ActualizeSelectionTree(ActualizationSelectionTreeRequest request)
		{
			// Each map goes from a member unique name to its explicit flag; a node whose flag is
			// null adds no key to that map.
			var selectedSelfUniqueNames = new Dictionary<string, bool>();
			var selectedChildrenUniqueNames = new Dictionary<string, bool>();
			var selectedDescendants = new Dictionary<string, bool>();
			var selectionTree = JsonConvert.DeserializeObject<List<MemberChoiceTreeNode>>(request.SelectionTree);

			ConvertSelectionTree(selectionTree, selectedSelfUniqueNames, selectedChildrenUniqueNames, selectedDescendants);

			// Names are joined into one MDX set: self names first, then children names, then
			// descendants names. For example, self {[D].[A]} and children {[D].[B]} give {[D].[A],
			// [D].[B]}. A name present in two maps appears twice.
			var set = string.Empty;
			if (selectedSelfUniqueNames.Any())
			{
				if (!string.IsNullOrEmpty(set))
				{
					set += ", ";
				}
				set += string.Join(", ", selectedSelfUniqueNames.Keys);
			}
			if (selectedChildrenUniqueNames.Any())
			{
				if (!string.IsNullOrEmpty(set))
				{
					set += ", ";
				}
				set += string.Join(", ", selectedChildrenUniqueNames.Keys);
			}
			if (selectedDescendants.Any())
			{
				if (!string.IsNullOrEmpty(set))
				{
					set += ", ";
				}
				set += string.Join(", ", selectedDescendants.Keys);
			}

			// An empty selection still yields the empty MDX set {}.
			set = "{" + set + "}";

			using (var cn = this.GetAdomdConnection(request.Connection))
			{
			// The converter calls this callback for each rebuilt node whose member resolved from
			// the set; it restores the flags found in the maps, and flags that were null in the
			// request stay unset.
			var selectionTree2 = MembersFilterConverter.Convert(new OlapDataProvider(cn),
				request.CubeName, set, request.HierarchyUniqueName,
				newNode =>
				{
					if (selectedSelfUniqueNames.ContainsKey(newNode.UniqueName))
					{
						newNode.Self = selectedSelfUniqueNames[newNode.UniqueName];
					}
					if (selectedChildrenUniqueNames.ContainsKey(newNode.UniqueName))
					{
						newNode.Children = selectedChildrenUniqueNames[newNode.UniqueName];
					}
					if (selectedDescendants.ContainsKey(newNode.UniqueName))
					{
						newNode.Descendants = selectedDescendants[newNode.UniqueName];
					}
				});

			return selectionTree2;
			}
		}

		/// <summary>
		/// Walks the tree depth first and records every non-null flag; if the same unique name
		/// occurs twice, the later node's value overwrites the earlier one.
		/// </summary>
		private void ConvertSelectionTree(List<MemberChoiceTreeNode> selectionTree, Dictionary<string, bool> selectedSelfUniqueNames, Dictionary<string, bool> selectedChildrenUniqueNames, Dictionary<string, bool> selectedDescendants)
		{
			foreach (var node in selectionTree)
			{
				if (node.Self != null)
				{
					selectedSelfUniqueNames[node.UniqueName] = node.Self.Value;
				}
				if (node.Children != null)
				{
					selectedChildrenUniqueNames[node.UniqueName] = node.Children.Value;
				}
				if (node.Descendants != null)
				{
					selectedDescendants[node.UniqueName] = node.Descendants.Value;
				}
				if (node.ChildNodes != null)
				{
					this.ConvertSelectionTree(node.ChildNodes, selectedSelfUniqueNames, selectedChildrenUniqueNames, selectedDescendants);
				}
			}
		}

		/// <summary>
		/// Replaces any Password or Pwd value with asterisks so the string can be logged;
		/// DbConnectionStringBuilder matches keys case-insensitively. If the string cannot be
		/// parsed, an empty string is logged instead of the raw value.
		/// </summary>
		private static string MaskConnectionString(string connectionString)
		{
			try
			{
				var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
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
				return string.Empty;
			}
		}
	}
}
