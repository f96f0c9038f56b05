/*
 * Turns a dragged metadata tree node into the MDX text a drop should insert, returning
 * string.Empty whenever the node type is unknown or no text can be produced. DataToString picks a
 * case by node type and hands the node's Info to one of three Drop helpers. Each helper maps a
 * null info or an empty result to string.Empty. Dimension nodes are first resolved to a hierarchy:
 * the first direct child HierarchyTreeNode wins, and otherwise FindHierarchy searches the subtree
 * depth-first.
 */
using System;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Types;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    /// <summary>
    /// Преобразование перетаскиваемых данных в строку.
    /// </summary>
    public class DataDragDropToString
    {
        /// <summary>
        /// Возвращает mdx-выражение для узла {<see cref="DragNodeArgs{DragCompletedEventArgsTarget}.Node"/>},
        /// на котором произведена операция {<see cref="DragNodeArgs{DragCompletedEventArgsTarget}.EventArgs"/>}.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string DataToString(DragNodeArgs<DragCompletedEventArgsTarget> e)
        {
            var treeViewItem = e.Node as InfoBaseTreeNode;
            if (treeViewItem != null)
            {
                var info = treeViewItem.Info;

                // The KPI part nodes are tested before the general fallthrough to
                // DropOlapMetadata. Each therefore produces the MDX of its own KPI part (status,
                // trend, goal or value) rather than of the node's Info as a whole.
                if (treeViewItem is KpiStatusTreeNode)
                    return DropKpiDetails(info as KpiInfo, KpiType.KPIStatus);
                if (treeViewItem is KpiTrendTreeNode)
                    return DropKpiDetails(info as KpiInfo, KpiType.Trend);
                if (treeViewItem is KpiGoalTreeNode)
                    return DropKpiDetails(info as KpiInfo, KpiType.Goal);
                if (treeViewItem is KpiValueTreeNode)
                    return DropKpiDetails(info as KpiInfo, KpiType.Value);

                var dimensionTreeNode = treeViewItem as DimensionTreeNode;
                if (dimensionTreeNode != null)
                {
                    HierarchyTreeNode hierarchyNode = null;
                    // A dimension is dropped as one of its hierarchies. The loop stops at the
                    // first direct child that is a HierarchyTreeNode, so hierarchyNode is non-null
                    // after the loop only if one was found.
                    foreach (TreeViewItem ti in dimensionTreeNode.Items)
                    {
                        hierarchyNode = ti as HierarchyTreeNode;

                        if (hierarchyNode != null)
                        {
                            info = hierarchyNode.Info;
                            break;
                        }
                    }
                    if (hierarchyNode == null)
                    {
                        // HierarchyNode not found
                        hierarchyNode = FindHierarchy(dimensionTreeNode);
                        // When no direct child qualifies, the whole subtree is searched. A
                        // dimension with no hierarchy anywhere beneath it produces string.Empty.
                        if (hierarchyNode == null)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            info = hierarchyNode.Info;
                        }
                    }
                }
                return DropOlapMetadata(info);
            }

            var calcTreeNode = e.Node as CalculatedMemberTreeNode;
            if (calcTreeNode != null)
                return DropOlapMetadata(calcTreeNode.Info);

            var namedSetTreeNode = e.Node as CalculatedNamedSetTreeNode;
            if (namedSetTreeNode != null)
                return DropOlapMetadata(namedSetTreeNode.Info);

            var memberLiteTreeNode = e.Node as MemberLiteTreeNode;
            if (memberLiteTreeNode != null)
                return memberLiteTreeNode.Info != null ? DropMember(memberLiteTreeNode.Info) : string.Empty;

            // Any other node type, including a null Node, yields string.Empty.
            return string.Empty;
        }

        private static string DropKpiDetails(KpiInfo info, KpiType type)
        {
            if (info != null)
            {
                var s = info.ToMdxString(type);
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
            }
            return string.Empty;
        }

        private static string DropOlapMetadata(IMdxSupport info)
        {
            if (info != null)
            {
                var s = info.ToMdxString();
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
            }
            return string.Empty;
        }

        private static string DropMember(MemberData info)
        {
            if (info != null)
            {
                var s = info.ToMdxString();
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
            }
            return string.Empty;
        }

        private static HierarchyTreeNode FindHierarchy(TreeViewItem node)
        {
            if (node != null)
            {
                var hierarchyNode = node as HierarchyTreeNode;
                if (hierarchyNode != null)
                {
                    return hierarchyNode;
                }
                else
                {
                    // Searches depth-first in item order. For children [A, B], where A's subtree
                    // holds hierarchy H1 and B is hierarchy H2, H1 is returned because A is fully
                    // searched before B is looked at.
                    foreach (TreeViewItem item in node.Items)
                    {
                        hierarchyNode = FindHierarchy(item);
                        if (hierarchyNode != null)
                        {
                            return hierarchyNode;
                        }
                    }
                }
            }
            return null;
        }
    }
}
