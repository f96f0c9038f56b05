/*
 * Holds one pivot field: its kind, the area it is placed in, and the caption or unique name that
 * identifies it.
 */
using System;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridLayoutItem
    {
        public DynamicPivotGridLayoutItemType Type { get; set; }
        public DynamicPivotGridLayoutArea Area { get; set; }
        public string Caption { get; set; }
        public string UniqueName { get; set; }
    }
}
