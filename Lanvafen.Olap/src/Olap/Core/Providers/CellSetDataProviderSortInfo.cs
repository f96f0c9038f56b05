/*
 * Keeps sort descriptors for the columns and rows areas of a cell set, each keyed by a hierarchy's
 * unique name. Callers look up, set, merge or clear one area's descriptors by AreaType, and
 * requests for any area other than columns or rows are mostly ignored. Copying, merging and bulk
 * setting store clones of the descriptors, while setting a single member's descriptor stores the
 * given instance.
 */
namespace Lanvafen.Olap.Core.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lanvafen.Olap.Core.Common;
    using Lanvafen.Olap.Core.Types;
    using garsaNex.Core.Extensions;

    public class CellSetDataProviderSortInfo
    {
        #region Properties

        /// <summary>
        /// The field reference is readonly but the contents change through the setters; it is null
        /// only when the copying constructor receives a null dictionary.
        /// </summary>
        public readonly Dictionary<string, SortByPropertyDescriptor> ColumnsSortInfo;
        public readonly Dictionary<string, SortByPropertyDescriptor> RowsSortInfo;

        #endregion

        #region Constructors

        public CellSetDataProviderSortInfo()
        {
            this.ColumnsSortInfo = new Dictionary<string, SortByPropertyDescriptor>();
            this.RowsSortInfo = new Dictionary<string, SortByPropertyDescriptor>();
        }

        public CellSetDataProviderSortInfo(
            Dictionary<string, SortByPropertyDescriptor> columnsSortInfo,
            Dictionary<string, SortByPropertyDescriptor> rowsSortInfo)
        {
            // Builds a new dictionary holding each value's Clone result, so this instance never
            // shares a dictionary with the caller.
            this.ColumnsSortInfo = columnsSortInfo == null ? null : columnsSortInfo.ToDictionary(kv => kv.Key, kv => (SortByPropertyDescriptor)kv.Value.Clone());
            this.RowsSortInfo = rowsSortInfo == null ? null : rowsSortInfo.ToDictionary(kv => kv.Key, kv => (SortByPropertyDescriptor)kv.Value.Clone());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Goes through the copying constructor, so the copy's dictionaries and descriptors are
        /// separate from this instance's.
        /// </summary>
        public CellSetDataProviderSortInfo Clone()
        {
            return new CellSetDataProviderSortInfo(
                this.ColumnsSortInfo,
                this.RowsSortInfo);
        }

        protected bool Equals(CellSetDataProviderSortInfo other)
        {
            // SequenceEqual compares key/value pairs in enumeration order, so both dictionaries
            // must list equal entries in the same order.
            return this.ColumnsSortInfo.SequenceEqual(other.ColumnsSortInfo)
                && this.RowsSortInfo.SequenceEqual(other.RowsSortInfo);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((CellSetDataProviderSortInfo)obj);
        }

        /// <summary>
        /// Adds or overwrites entries from the other instance and leaves this instance's other keys
        /// in place.
        /// </summary>
        public void Merge(CellSetDataProviderSortInfo sortInfo)
        {
            foreach (KeyValuePair<string, SortByPropertyDescriptor> kvp in sortInfo.ColumnsSortInfo)
            {
                this.ColumnsSortInfo[kvp.Key] = (SortByPropertyDescriptor)kvp.Value.Clone();
            }

            foreach (KeyValuePair<string, SortByPropertyDescriptor> kvp in sortInfo.RowsSortInfo)
            {
                this.RowsSortInfo[kvp.Key] = (SortByPropertyDescriptor)kvp.Value.Clone();
            }
        }
        
        public SortByPropertyDescriptor GetMemberSortDescriptor(
            AreaType areaType,
            Lanvafen.Olap.Core.Data.MemberInfo memberInfo)
        {
            if (areaType == AreaType.ColumnsArea)
            {
                // Returns null when the hierarchy has no descriptor, or when the area is neither
                // columns nor rows, such as CellsArea.
                return this.ColumnsSortInfo.GetValueOrDefault(memberInfo.HierarchyUniqueName, null);
            }
            else if (areaType == AreaType.RowsArea)
            {
                return this.RowsSortInfo.GetValueOrDefault(memberInfo.HierarchyUniqueName, null);
            }

            return null;
        }

        public void SetSortInfo(AreaType areaType, Dictionary<string, SortByPropertyDescriptor> sortDetails)
        {
            if (areaType == AreaType.CellsArea)
            {
                return;
            }

            // Any area other than columns, including one outside these three values, writes to the
            // rows dictionary.
            Dictionary<string, SortByPropertyDescriptor> dest = areaType == AreaType.ColumnsArea
                ? this.ColumnsSortInfo
                : this.RowsSortInfo;
            // Clearing first makes the call replace the area's whole sort state rather than merge
            // into it.
            dest.Clear();
            foreach (KeyValuePair<string, SortByPropertyDescriptor> kvp in sortDetails)
            {
                dest[kvp.Key] = (SortByPropertyDescriptor)kvp.Value.Clone();
            }
        }

        /// <summary>
        /// Stores the given descriptor itself, not a clone as Merge and SetSortInfo do; other areas
        /// are ignored.
        /// </summary>
        public void SetMemberSortDescriptor(
            AreaType areaType,
            Lanvafen.Olap.Core.Data.MemberInfo memberInfo,
            SortByPropertyDescriptor sortDescriptor)
        {
            if (areaType == AreaType.ColumnsArea)
            {
                this.ColumnsSortInfo[memberInfo.HierarchyUniqueName] = sortDescriptor;
            }
            else if (areaType == AreaType.RowsArea)
            {
                this.RowsSortInfo[memberInfo.HierarchyUniqueName] = sortDescriptor;
            }
        }

        /// <summary>
        /// Descriptor values are left out of the hash; for example, two instances whose
        /// dictionaries are all empty both hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes each dictionary's entry count and keys, so instances that Equals reports
                // equal yield the same hash code.
                return (ColumnsSortInfo != null ? ColumnsSortInfo.Keys.Aggregate(ColumnsSortInfo.Count, (h, k) => h ^ k.GetHashCode()) : 0)*397
                       ^ (RowsSortInfo != null ? RowsSortInfo.Keys.Aggregate(RowsSortInfo.Count, (h, k) => h ^ k.GetHashCode()) : 0);
            }
        }

        /// <summary>
        /// Only the columns or rows dictionary is cleared; any other area leaves both untouched.
        /// </summary>
        public void ClearSort(AreaType areaType)
        {
            if (areaType == AreaType.ColumnsArea)
            {
                this.ColumnsSortInfo.Clear();
            }
            else if (areaType == AreaType.RowsArea)
            {
                this.RowsSortInfo.Clear();
            }
        }

        #endregion
    }
}
