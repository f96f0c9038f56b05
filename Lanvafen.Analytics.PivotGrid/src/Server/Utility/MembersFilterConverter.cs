/*
 * Rebuilds a member selection tree for a hierarchy from an MDX set by running two queries on the
 * same provider. The first query puts the set on columns to list the members that resolve. The
 * second lists those members with all their ascendants in hierarchy order, and a
 * parent-to-children map and a root list are built from it. The tree is then assembled depth
 * first, and the caller's callback runs for each node whose member appeared in the first query.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
	public class MembersFilterConverter
	{
		public static string ParseCubeName(string strCubeName)
		{
			// Spaces are ignored only for this check, and a name that is already bracketed is
			// returned unchanged: Sales becomes [Sales], while " [Sales] " is kept as is.
			if (strCubeName.Replace(" ", string.Empty).StartsWith("[") && strCubeName.Replace(" ", string.Empty).EndsWith("]"))
				return strCubeName;

			return string.Format("[{0}]", strCubeName);
		}

		public static List<MemberChoiceTreeNode> Convert(
			OlapDataProvider olapDataProvider, string cubeName, string set, string hierarchy, Action<MemberChoiceTreeNode> selectionTreeNodeCreated)
		{
			// {{}} is format escaping for the empty set {}, so with set {[D].[A]} and cube Sales
			// the text is SELECT {[D].[A]} ON 0, {} ON 1 FROM [Sales].
			string queryText = string.Format(@"SELECT {0} ON 0, {{}} ON 1 FROM {1}", set, ParseCubeName(cubeName));
			// GENERATE collects the ascendants of each member in the set, and Hierarchize orders
			// them in hierarchy order, so each child list in the map below follows that order.
			string queryText2 = @"SELECT  
								{} on 0,
								{ Hierarchize( GENERATE(" + set + @",ASCENDANTS(" + hierarchy + @".CurrentMember)))}  ON 1
								FROM " + ParseCubeName(cubeName);
			var result = olapDataProvider.GetAdomdCellSet(queryText);
			var result2 = olapDataProvider.GetAdomdCellSet(queryText2);

			var selectedSelfMembers = result.Axes[0].Positions
				.Cast<Position>()
				.Select(member => member.Members[0].UniqueName)
				.ToList();
			var selectionTree = new List<MemberChoiceTreeNode>();
			var roots = new List<Member>();
			var map = new Dictionary<string, List<string>>();
			foreach (Position position in result2.Axes[1].Positions)
			{
				var member = position.Members[0];
				// Members without a parent become roots; every other member is filed under its
				// parent's unique name.
				if (member.Parent == null)
				{
					roots.Add(member);
				}
				else
				{
					var parentUniqueName = member.Parent.UniqueName;
					if (map.ContainsKey(parentUniqueName))
					{
						var list = map[parentUniqueName];
						list.Add(member.UniqueName);
					}
					else
					{
						map.Add(parentUniqueName, new List<string> { member.UniqueName });
					}
				}
			}
			foreach (var root in roots)
			{
				var rootNode = new MemberChoiceTreeNode(root.UniqueName);
				if (selectedSelfMembers.Contains(root.UniqueName))
				{
					selectionTreeNodeCreated(rootNode);
				}
				// ChildCount comes from the cube, not from the map. A root with no children is
				// kept only when it is selected itself, while a root with children is always
				// added, with an empty ChildNodes list if the map holds nothing for it.
				if (root.ChildCount == 0)
				{
					if (selectedSelfMembers.Contains(root.UniqueName))
					{
						rootNode.ChildNodes = new List<MemberChoiceTreeNode>();
						selectionTree.Add(rootNode);
					}
				}
				else
				{
					rootNode.ChildNodes = GetChildren(rootNode.UniqueName, map, selectedSelfMembers, selectionTreeNodeCreated);
					selectionTree.Add(rootNode);
				}
			}
			return selectionTree;
		}

		private static List<MemberChoiceTreeNode> GetChildren(string parentUniqueName, Dictionary<string, List<string>> map, List<string> selectedSelfMember, Action<MemberChoiceTreeNode> selectionTreeNodeCreated)
		{
			// A name with no entry in the map is a leaf of the rebuilt tree and gets an empty
			// list.
			if (!map.ContainsKey(parentUniqueName))
			{
				return new List<MemberChoiceTreeNode>();
			}
			var children = new List<MemberChoiceTreeNode>();

			var childUniqueNames = map[parentUniqueName];
			foreach (var childUniqueName in childUniqueNames)
			{
				MemberChoiceTreeNode node = new MemberChoiceTreeNode(childUniqueName);
				if (selectedSelfMember.Contains(childUniqueName))
				{
					selectionTreeNodeCreated(node);
				}
				// Recursion follows the map downward, so every mapped descendant is built before
				// the next sibling.
				node.ChildNodes = GetChildren(childUniqueName, map, selectedSelfMember, selectionTreeNodeCreated);
				children.Add(node);
			}

			return children;
		}
	}
}
