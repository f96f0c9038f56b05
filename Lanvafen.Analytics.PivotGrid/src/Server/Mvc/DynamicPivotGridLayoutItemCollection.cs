/*
 * Stores a page's pivot fields in one list and hands them out filtered by area. The public Add
 * methods create an item, append it, and return it or pass it to a callback. Most of them check
 * which item types an area accepts, and they store the identifying string as Caption for named
 * sets and calculated items or as UniqueName for hierarchies, levels, measures and KPI items. This
 * matches what DynamicPivotGridHelper.GetItems reads for each type. AssignFields bulk-copies items
 * from IDynamicPivotGridLayoutItem sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridLayoutItemCollection : CollectionBase
    {
        public IList<DynamicPivotGridLayoutItem> GetColumns()
        {
            // Each getter returns a new list of the items whose Area matches, in insertion order.
            // Adding to or removing from the returned list does not change the collection, but the
            // items themselves are shared.
            return List.Cast<DynamicPivotGridLayoutItem>().Where(item => item.Area == DynamicPivotGridLayoutArea.Columns).ToList();
        }

        public IList<DynamicPivotGridLayoutItem> GetRows()
        {
            return List.Cast<DynamicPivotGridLayoutItem>().Where(item => item.Area == DynamicPivotGridLayoutArea.Rows).ToList();
        }

        public IList<DynamicPivotGridLayoutItem> GetFilters()
        {
            return List.Cast<DynamicPivotGridLayoutItem>().Where(item => item.Area == DynamicPivotGridLayoutArea.Filters).ToList();
        }

        public IList<DynamicPivotGridLayoutItem> GetData()
        {
            return List.Cast<DynamicPivotGridLayoutItem>().Where(item => item.Area == DynamicPivotGridLayoutArea.Data).ToList();
        }

        private void AddCore(DynamicPivotGridLayoutItem layoutItem)
        {
            List.Add(layoutItem);
        }

        private DynamicPivotGridLayoutItem CreateItem(DynamicPivotGridLayoutItemType type, DynamicPivotGridLayoutArea area, string caption, string uniqueName)
        {
            // Every created item is added before it is returned, so callers always receive an item
            // that is already in the collection.
            DynamicPivotGridLayoutItem item = new DynamicPivotGridLayoutItem() { Caption = caption, UniqueName = uniqueName, Type = type, Area = area };
            AddCore(item);
            return item;
        }

        private DynamicPivotGridLayoutItem Add()
        {
            return CreateItem(DynamicPivotGridLayoutItemType.Values, DynamicPivotGridLayoutArea.Rows, string.Empty, string.Empty);
        }

        /// <summary>
        /// The item is added as a Values item in Rows before the callback runs. The callback
        /// therefore edits an item already in the list, and whatever Type or Area it sets is what
        /// the getters see later.
        /// </summary>
        public void Add(Action<DynamicPivotGridLayoutItem> method)
        {
            method(Add());
        }

        public DynamicPivotGridLayoutItem AddToRows()
        {
            return AddValues(DynamicPivotGridLayoutArea.Rows);
        }

        public DynamicPivotGridLayoutItem AddToColumns()
        {
            return AddValues(DynamicPivotGridLayoutArea.Columns);
        }

        /// <summary>
        /// Adds the Values placeholder with an empty caption and unique name to the given area.
        /// </summary>
        private DynamicPivotGridLayoutItem AddValues(DynamicPivotGridLayoutArea area)
        {
            return CreateItem(DynamicPivotGridLayoutItemType.Values, area, string.Empty, string.Empty);
        }

        public DynamicPivotGridLayoutItem AddToRows(DynamicPivotGridLayoutItemType type, string captionOrUniqueName)
        {
            return AddInColumnsOrInRows(type, DynamicPivotGridLayoutArea.Rows, captionOrUniqueName);
        }

        public DynamicPivotGridLayoutItem AddToColumns(DynamicPivotGridLayoutItemType type, string captionOrUniqueName)
        {
            return AddInColumnsOrInRows(type, DynamicPivotGridLayoutArea.Columns, captionOrUniqueName);
        }

        private DynamicPivotGridLayoutItem AddInColumnsOrInRows(DynamicPivotGridLayoutItemType type, DynamicPivotGridLayoutArea area, string captionOrUniqueName)
        {
            // Rows and columns accept only NamedSet, CalculatedNamedSet, Hierarchy and Level. For
            // any other type nothing is added and the caller gets null.
            switch (type)
            {
                case DynamicPivotGridLayoutItemType.NamedSet:
                case DynamicPivotGridLayoutItemType.CalculatedNamedSet:
                    return CreateItem(type, area, captionOrUniqueName, string.Empty);
                case DynamicPivotGridLayoutItemType.Hierarchy:
                case DynamicPivotGridLayoutItemType.Level:
                    return CreateItem(type, area, string.Empty, captionOrUniqueName);
                default:
                    return null;
            }
        }

        public DynamicPivotGridLayoutItem AddToFilters(DynamicPivotGridLayoutItemType type, string uniqueName)
        {
            // Filters accept only hierarchies and levels, stored by unique name. Other types
            // return null without adding anything.
            if (type != DynamicPivotGridLayoutItemType.Hierarchy && type != DynamicPivotGridLayoutItemType.Level)
            {
                return null;
            }
            return CreateItem(type, DynamicPivotGridLayoutArea.Filters, string.Empty, uniqueName);
        }

        public DynamicPivotGridLayoutItem AddToData(DynamicPivotGridLayoutItemType type, string captionOrUniqueName)
        {
            // Measures and KPI items are stored by unique name and calculated members by caption.
            // For example, AddToData(CalculatedMember, "Margin") creates an item with Caption
            // "Margin" and an empty UniqueName.
            switch (type)
            {
                case DynamicPivotGridLayoutItemType.Measure:
                case DynamicPivotGridLayoutItemType.KpiItem:
                    return CreateItem(type, DynamicPivotGridLayoutArea.Data, string.Empty, captionOrUniqueName);
                case DynamicPivotGridLayoutItemType.CalculatedMember:
                    return CreateItem(type, DynamicPivotGridLayoutArea.Data, captionOrUniqueName, string.Empty);
                default:
                    return null;
            }
        }

        public void AssignFields(IList<IDynamicPivotGridLayoutItem> layoutItems)
        {
            if (layoutItems == null)
            {
                throw new ArgumentNullException("layoutItems");
            }

            // The null check runs before any item is added. Each source item is copied field by
            // field with no check of type against area, so pairings the Add methods reject, such
            // as a Measure in Filters, are accepted here.
            foreach (var layoutItem in layoutItems)
            {
                CreateItem(layoutItem.Type, layoutItem.Area, layoutItem.Caption, layoutItem.UniqueName);
            }
        }
    }
}
