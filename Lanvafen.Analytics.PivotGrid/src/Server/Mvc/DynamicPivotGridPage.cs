/*
 * Describes one pivot page: its identity and cube name, display flags, query-designer settings,
 * pivot fields and custom calculated items. The three nested objects are created on first access,
 * and the same instance is returned afterwards, so callers fill them in place rather than
 * replacing them. Assign copies only the scalar values from an IDynamicPivotGridPage.
 */
using System;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridPage
    {
        private DynamicPivotGridLayoutItemCollection _fields;
        private DynamicPivotGridCustomCalculatedItemCollection _customCalculatedItems;
        private DynamicPivotGridQueryDesignerSettings _queryDesignerSettings;

        public DynamicPivotGridPage()
        {
            Init();
        }

        private void Init()
        {
            // These are the values DynamicPivotGridHelper renders for a page built through the Add
            // callback when the caller leaves the flags unset.
            AutoExecuteMdxQuery = true;
            PlacementLayoutModeQueryDesigner = 0;
            ShowMetadataAndQueryDesigner = true;
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public string CubeName { get; set; }
        public bool AutoExecuteMdxQuery { get; set; }
        public int PlacementLayoutModeQueryDesigner { get; set; }
        public bool ShowMetadataAndQueryDesigner { get; set; }
        public DynamicPivotGridQueryDesignerSettings QueryDesignerSettings { get { return _queryDesignerSettings ?? (_queryDesignerSettings = new DynamicPivotGridQueryDesignerSettings()); } }
        public DynamicPivotGridLayoutItemCollection Fields { get { return _fields ?? (_fields = new DynamicPivotGridLayoutItemCollection()); } }
        public DynamicPivotGridCustomCalculatedItemCollection CustomCalculatedItems { get { return _customCalculatedItems ?? (_customCalculatedItems = new DynamicPivotGridCustomCalculatedItemCollection()); } }
        /// <summary>
        /// Each access queries CustomCalculatedItems again instead of keeping its own list.
        /// </summary>
        public IList<DynamicPivotGridCustomCalculatedItem> CalculatedMembers { get { return CustomCalculatedItems.GetCalculatedMembers(); } }
        public IList<DynamicPivotGridCustomCalculatedItem> CalculatedNamedSets { get { return CustomCalculatedItems.GetCalculatedNamedSets(); } }

        public void Assign(IDynamicPivotGridPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            
            // All three required strings are checked before anything is copied, so a failing call
            // leaves the page unchanged. An empty string throws ArgumentNullException just as null
            // does.
            if (string.IsNullOrEmpty(page.Id))
            {
                throw new ArgumentNullException("page.Id");
            }

            if (string.IsNullOrEmpty(page.Caption))
            {
                throw new ArgumentNullException("page.Caption");
            }

            if (string.IsNullOrEmpty(page.CubeName))
            {
                throw new ArgumentNullException("page.CubeName");
            }

            // Settings, fields and calculated items are not copied here;
            // DynamicPivotGridPageCollection.AssignPage copies them after this call.
            Id = page.Id;
            Caption = page.Caption;
            CubeName = page.CubeName;
            AutoExecuteMdxQuery = page.AutoExecuteMdxQuery;
            PlacementLayoutModeQueryDesigner = page.PlacementLayoutModeQueryDesigner;
            ShowMetadataAndQueryDesigner = page.ShowMetadataAndQueryDesigner;
        }
    }
}
