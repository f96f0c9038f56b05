using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using garsaNex.Core.Extensions;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// A cell set with the header trees of its columns (axis 0) and rows (axis 1), which the pivot
    /// grid and the exports are built from. Consecutive positions that share their outer members
    /// share those members' nodes (the merged header of MergeHeader, the one kind there is); a
    /// member whose PARENT_UNIQUE_NAME names a member before it under the same node is put under
    /// that member as drilled down from it. The lowest members, one for each position, keep their
    /// position in MemberIndexInAxis.
    /// </summary>
    public class CellSetDataProvider
    {
        private const string MeasuresHierarchy = "[Measures]";

        private readonly Dictionary<int, MemberInfo> _columnsByPosition;
        private readonly Dictionary<int, MemberInfo> _rowsByPosition;

        /// <param name="measureItemsOrder">Unique names of measures: the measures under each node
        /// take this order, those it leaves out after them.</param>
        public CellSetDataProvider(CellSetData cellSet, DataReorganizationTypes dataReorganizationType, List<string> measureItemsOrder = null)
        {
            CellSet_Description = cellSet;
            Columns = BuildTree(cellSet.Axes.Count > 0 ? cellSet.Axes[0] : null, out _columnsByPosition);
            Rows = BuildTree(cellSet.Axes.Count > 1 ? cellSet.Axes[1] : null, out _rowsByPosition);
            if (measureItemsOrder != null)
            {
                Func<MemberInfo, object> order = m => measureItemsOrder.Contains(m.UniqueName) ? measureItemsOrder.IndexOf(m.UniqueName) : int.MaxValue;
                Reorder(Columns, MeasuresHierarchy, order, false);
                Reorder(Rows, MeasuresHierarchy, order, false);
            }
            RefreshLowestMembers();
        }

        public CellSetData CellSet_Description { get; private set; }

        /// <summary>
        /// The top members of the columns; the members under a node are those of the next
        /// hierarchy, then those drilled down from it.
        /// </summary>
        public List<MemberInfo> Columns { get; private set; }

        public List<MemberInfo> Rows { get; private set; }

        /// <summary>
        /// The lowest row members, in the order the rows show them.
        /// </summary>
        public List<MemberInfo> Rows_LowestMembers { get; private set; }

        /// <summary>
        /// The lowest row members by the index of the row that shows them.
        /// </summary>
        public Dictionary<int, MemberInfo> Rows_Sorted_LowestMembers { get; private set; }

        /// <summary>
        /// The cell at those positions of the columns and rows; -1 stands for an axis that the cell
        /// set lacks.
        /// </summary>
        public CellInfo GetCellInfo(int columnIndex, int rowIndex)
        {
            CellData cell;
            switch (CellSet_Description.Axes.Count)
            {
                case 0:
                    cell = CellSet_Description.GetCellDescription();
                    break;
                case 1:
                    cell = CellSet_Description.GetCellDescription(columnIndex);
                    break;
                default:
                    cell = CellSet_Description.GetCellDescription(columnIndex, rowIndex);
                    break;
            }
            return new CellInfo
            {
                CellDescr = cell,
                ColumnMember = _columnsByPosition.GetValueOrDefault(columnIndex) ?? new MemberInfo(),
                RowMember = _rowsByPosition.GetValueOrDefault(rowIndex) ?? new MemberInfo()
            };
        }

        /// <summary>
        /// Orders the members of the hierarchy under each node (and at the top) by the property
        /// (a member property, or the caption when the member has no such property): numbers as
        /// numbers, other values as text. A descriptor of type None leaves the order as it is.
        /// </summary>
        public void Sort(string hierarchyUniqueName, SortByPropertyDescriptor descriptor)
        {
            if (descriptor.Type == SortTypes.None)
                return;
            Func<MemberInfo, object> key = m =>
            {
                object value;
                return descriptor.Property != null && m.PropertiesDictionary.TryGetValue(descriptor.Property, out value) && value != null ? value : m.Caption;
            };
            Reorder(Columns, hierarchyUniqueName, key, descriptor.Type == SortTypes.Desc);
            Reorder(Rows, hierarchyUniqueName, key, descriptor.Type == SortTypes.Desc);
            RefreshLowestMembers();
        }

        private static List<MemberInfo> BuildTree(AxisData axis, out Dictionary<int, MemberInfo> byPosition)
        {
            var top = new List<MemberInfo>();
            byPosition = new Dictionary<int, MemberInfo>();
            if (axis == null)
                return top;

            // By node (the top list for the top members): its members by unique name, drilled down or not.
            var groups = new Dictionary<object, Dictionary<string, MemberInfo>>();
            MemberInfo[] previous = null;
            for (var p = 0; p < axis.Positions.Count; p++)
            {
                var members = axis.Positions[p].Members;
                var path = new MemberInfo[members.Count];
                MemberInfo parent = null;
                var samePrefix = previous != null;
                for (var h = 0; h < members.Count; h++)
                {
                    var data = axis.Members[members[h].Id];
                    samePrefix = samePrefix && previous[h].UniqueName == data.UniqueName;
                    if (samePrefix && h < members.Count - 1)
                    {
                        parent = path[h] = previous[h];
                        continue;
                    }

                    var node = ToMemberInfo(data, members[h].DrilledDown, p);
                    node.IsDublicate = samePrefix;
                    var group = groups.GetValueOrCreate(parent ?? (object)top, () => new Dictionary<string, MemberInfo>());
                    MemberInfo drilledFrom;
                    if (node.ParentUniqueName != null && group.TryGetValue(node.ParentUniqueName, out drilledFrom))
                    {
                        node.Parent = drilledFrom;
                        drilledFrom.Children.Add(node);
                    }
                    else
                    {
                        node.Parent = parent;
                        (parent == null ? top : parent.Children).Add(node);
                    }
                    group[node.UniqueName] = node;
                    parent = path[h] = node;
                    samePrefix = false;
                }
                if (members.Count > 0)
                    byPosition[p] = path[members.Count - 1];
                previous = path;
            }
            return top;
        }

        private static MemberInfo ToMemberInfo(MemberData data, bool drilledDown, int position)
        {
            var info = new MemberInfo
            {
                UniqueName = data.UniqueName,
                HierarchyUniqueName = data.HierarchyUniqueName,
                Caption = data.Caption,
                Name = data.Name,
                Description = data.Description,
                LevelName = data.LevelName,
                LevelDepth = data.LevelDepth,
                ChildCount = data.ChildCount,
                DrilledDown = drilledDown,
                ParentSameAsPrevious = data.ParentSameAsPrevious,
                MemberIndexInAxis = position
            };
            var parentName = data.MemberProperties.GetValueOrDefault("PARENT_UNIQUE_NAME");
            info.ParentUniqueName = parentName != null && parentName.Value != null ? parentName.Value.ToString() : null;
            foreach (var property in data.Properties.Values.Concat(data.MemberProperties.Values))
                if (!info.PropertiesDictionary.ContainsKey(property.Name))
                    info.PropertiesDictionary.Add(property.Name, property.Value);
            return info;
        }

        /// <summary>
        /// Orders the members of the hierarchy in each list of the tree among themselves; the
        /// members of other hierarchies keep their places.
        /// </summary>
        private static void Reorder(List<MemberInfo> members, string hierarchyUniqueName, Func<MemberInfo, object> key, bool descending)
        {
            var places = Enumerable.Range(0, members.Count).Where(i => members[i].HierarchyUniqueName == hierarchyUniqueName).ToList();
            var comparer = Comparer<object>.Create(CompareValues);
            var ordered = places.Select(i => members[i]);
            ordered = descending ? ordered.OrderByDescending(key, comparer) : ordered.OrderBy(key, comparer);
            var sorted = ordered.ToList();
            for (var i = 0; i < places.Count; i++)
                members[places[i]] = sorted[i];
            foreach (var member in members)
                Reorder(member.Children, hierarchyUniqueName, key, descending);
        }

        private static int CompareValues(object x, object y)
        {
            double a, b;
            if (double.TryParse(Convert.ToString(x, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out a)
                && double.TryParse(Convert.ToString(y, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out b))
                return a.CompareTo(b);
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
        }

        private void RefreshLowestMembers()
        {
            Rows_LowestMembers = new List<MemberInfo>();
            CollectLowest(Rows, Rows_LowestMembers);
            Rows_Sorted_LowestMembers = Enumerable.Range(0, Rows_LowestMembers.Count).ToDictionary(i => i, i => Rows_LowestMembers[i]);
        }

        /// <summary>
        /// In the order that MembersAreaInfo lays the members out: a member's members of the next
        /// hierarchy (or the member itself when it is of the last), then those drilled down from it.
        /// </summary>
        private static void CollectLowest(IEnumerable<MemberInfo> members, List<MemberInfo> lowest)
        {
            foreach (var member in members)
            {
                var nested = member.Children.Where(c => c.HierarchyUniqueName != member.HierarchyUniqueName).ToList();
                if (nested.Count == 0)
                    lowest.Add(member);
                else
                    CollectLowest(nested, lowest);
                CollectLowest(member.Children.Where(c => c.HierarchyUniqueName == member.HierarchyUniqueName), lowest);
            }
        }
    }
}
