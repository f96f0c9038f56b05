/*
 * Describes one field placed on a dynamic pivot grid layout: what kind of item it is, which area
 * it sits in, and its caption and unique name.
 */
using System;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public interface IDynamicPivotGridLayoutItem
    {
        DynamicPivotGridLayoutItemType Type { get; set; }
        DynamicPivotGridLayoutArea Area { get; set; }
        String Caption { get; set; }
        String UniqueName { get; set; }
    }

    public enum DynamicPivotGridLayoutItemType
    {
        NamedSet = 0,
        Hierarchy = 1,
        Level = 2,
        Values = 3,
        Measure = 4,
        CalculatedMember = 5,
        CalculatedNamedSet = 6,
        KpiItem = 7
    }
}
