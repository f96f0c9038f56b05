/*
 * Builds a member-selection tree from two MDX queries on the same cube. The first returns the
 * members of the given set, and the second returns those members plus their ascendants in
 * hierarchy order. Convert groups the second result into a parent-to-children map and starts the
 * tree at the parentless members. GetChildren then recurses through that map and flags each node
 * from the original set as Self.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;
using Lanvafen.Olap.Core.Processing.Filter;
using Lanvafen.Olap.Mdx.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility
{
    public class MembersFilterConverter
    {

        /// <summary>
        /// Spaces are ignored only for the check. "Sales" becomes "[Sales]", while " [Sales] " is
        /// returned unchanged with its spaces.
        /// </summary>
        public static string ParseCubeName(string strCubeName)
        {
            if (strCubeName.Replace(" ", String.Empty).StartsWith("[") && strCubeName.Replace(" ", String.Empty).EndsWith("]"))
            { return strCubeName; }
            else
            { return String.Format("[{0}]", strCubeName); }
        }

        /// <summary>
        /// Only the first member of each position is read.
        /// </summary>
        static Func<Position, string> AsText = member => member.Members[0].UniqueName;

        /// <summary>
        /// Создание дерева элементов для выбора в unitree веб виджете
        /// </summary>
        public static List<MemberChoiceTreeNode> Convert(OlapDataProvider olapDataProvider, string cubeName, string set, string hierarchy)
        {
            // The row axis is empty, and only the column positions are read, to learn which
            // members the set itself holds.
            string query = string.Format("SELECT {0} ON 0, {{}} ON 1 FROM {1}", set, ParseCubeName(cubeName));
            // GENERATE collects each set member with its ascendants and drops duplicate tuples,
            // and Hierarchize puts parents before children. For a set {[2020].[Q1]}, the rows are
            // the All member, [2020], then [Q1].
            string queryWithParents = @"SELECT  
								{} on 0,
								{ Hierarchize( GENERATE(" + set + ",ASCENDANTS(" + hierarchy + @".CurrentMember)))}  ON 1
								FROM " + ParseCubeName(cubeName);

            CellSet cellSet_Set = olapDataProvider.GetAdomdCellSet(query);
            CellSet cellSet_SetWithParents = olapDataProvider.GetAdomdCellSet(queryWithParents);
            List<string> selectedSelfMember = cellSet_Set.Axes[0].Positions.Cast<Position>().Select(AsText).ToList();
            List<MemberChoiceTreeNode> list = new List<MemberChoiceTreeNode>();
            List<Member> root = new List<Member>();
            Dictionary<string, List<string>> map = new Dictionary<string, List<string>>();
            foreach (Position element in cellSet_SetWithParents.Axes[1].Positions)
            {
                Member member = element.Members[0];
                // Parentless members become roots, and every other member is filed under its
                // parent's unique name in row order.
                if (member.Parent == null)
                {
                    root.Add(member);
                    continue;
                }
                string parenUniqueName = member.Parent.UniqueName;
                if (map.ContainsKey(parenUniqueName))
                {
                    List<string> children = map[parenUniqueName];
                    children.Add(member.UniqueName);
                }
                else
                    map.Add(parenUniqueName, new List<string>() { member.UniqueName });

            }
            foreach (Member member in root)
            {
                MemberChoiceTreeNode item = new MemberChoiceTreeNode(member.UniqueName);
                if (selectedSelfMember.Contains(member.UniqueName))
                    item.Self = true;
                // ChildCount comes from cube metadata, not from the map, so a childless root is
                // dropped even if it is in the set.
                if (member.ChildCount == 0)
                    continue;
                item.ChildNodes = GetChildren(item.UniqueName, map, selectedSelfMember);
                list.Add(item);
            }
            return list;
        }



        private static List<MemberChoiceTreeNode> GetChildren(string parentUniqueName, Dictionary<string, List<string>> map, List<string> selectedSelfMember)
        {
            // A member never seen as a parent is a leaf and gets an empty list, not null.
            if (!map.ContainsKey(parentUniqueName))
                return new List<MemberChoiceTreeNode>();
            List<MemberChoiceTreeNode> result = new List<MemberChoiceTreeNode>();
            List<string> children = map[parentUniqueName];
            foreach (var child in children)
            {
                var item = new MemberChoiceTreeNode(child);
                if (selectedSelfMember.Contains(child))
                    item.Self = true;
                // In the example above, Q1 ends as a Self leaf under 2020 under All.
                item.ChildNodes = GetChildren(child, map, selectedSelfMember);
                result.Add(item);
            }
            return result;
        }
    }

}
