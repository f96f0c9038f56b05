/*
 * Keeps custom calculated items for the dynamic pivot grid in one list, each tagged as a
 * calculated member or a calculated named set, and returns them split by that tag. Every add path
 * goes through CreateItem, which both builds an item and appends it, so each returned list keeps
 * insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
    {
    public class DynamicPivotGridCustomCalculatedItem
    {
        public string Caption { get; set; }
        public string Expression { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public DynamicPivotGridCustomCalculatedItemType Type { get; set; }
    }
    
    public class DynamicPivotGridCustomCalculatedItemCollection : CollectionBase
    {
        /// <summary>
        /// Returns a new list on each call, so changing the result does not change the collection.
        /// </summary>
        public IList<DynamicPivotGridCustomCalculatedItem> GetCalculatedMembers()
        {
            return List.Cast<DynamicPivotGridCustomCalculatedItem>()
                                  .Where(item => item.Type == DynamicPivotGridCustomCalculatedItemType.CalculatedMember)
                                  .ToList();
        }

        public IList<DynamicPivotGridCustomCalculatedItem> GetCalculatedNamedSets()
        {
            return List.Cast<DynamicPivotGridCustomCalculatedItem>()
                                     .Where(item => item.Type == DynamicPivotGridCustomCalculatedItemType.CalculatedNamedSet)
                                     .ToList();
        }

        /// <summary>
        /// Appends to CollectionBase's inner list, the store both getters read from.
        /// </summary>
        private void AddCore(DynamicPivotGridCustomCalculatedItem calculatedItem)
        {
            List.Add(calculatedItem);
        }

        private DynamicPivotGridCustomCalculatedItem CreateItem(DynamicPivotGridCustomCalculatedItemType type, 
            string caption, string expression, Color foreColor, Color backColor)
        {
            var newItem = new DynamicPivotGridCustomCalculatedItem
            {
                Caption = caption,
                Expression = expression,
                Type = type,
                ForeColor = foreColor,
                BackColor = backColor
            };
            AddCore(newItem);
            return newItem;
        }

        /// <summary>
        /// Creates an empty member (blank caption and expression, Color.Empty colors) that is
        /// already in the list before a callback fills it in.
        /// </summary>
        private DynamicPivotGridCustomCalculatedItem AddCalculatedMember()
        {
            return CreateItem(DynamicPivotGridCustomCalculatedItemType.CalculatedMember, 
                string.Empty, string.Empty, Color.Empty, Color.Empty);
        }

        public DynamicPivotGridCustomCalculatedItem AddCalculatedMember(string caption, string expression, 
            Color foreColor, Color backColor)
        {
            return CreateItem(DynamicPivotGridCustomCalculatedItemType.CalculatedMember, 
                caption, expression, foreColor, backColor);
        }

        /// <summary>
        /// Example: AddCalculatedMember(m =&gt; { m.Caption = "Margin"; m.Expression = "..."; })
        /// adds one member and lets the callback set its fields.
        /// </summary>
        public void AddCalculatedMember(Action<DynamicPivotGridCustomCalculatedItem> method)
        {
            method(AddCalculatedMember());
        }

        /// <summary>
        /// Named sets always get Color.Empty for both colors.
        /// </summary>
        public DynamicPivotGridCustomCalculatedItem AddCalculatedNamedSet(string caption, string expression)
        {
            return CreateItem(DynamicPivotGridCustomCalculatedItemType.CalculatedNamedSet, 
                caption, expression, Color.Empty, Color.Empty);
        }

        /// <summary>
        /// Appends copies of the given items without clearing existing ones, so calling it twice
        /// duplicates them; a null list throws ArgumentNullException.
        /// </summary>
        public void AssignCustomCalculatedItems(IList<IDynamicPivotGridCustomCalculatedItem> customCalculatedItems)
        {
            if (customCalculatedItems == null)
            {
                throw new System.ArgumentNullException("customCalculatedItems");
            }

            foreach (var item in customCalculatedItems)
            {
                CreateItem(item.Type, item.Caption, item.Expression, item.ForeColor, item.BackColor);
            }
        }
    }
}
