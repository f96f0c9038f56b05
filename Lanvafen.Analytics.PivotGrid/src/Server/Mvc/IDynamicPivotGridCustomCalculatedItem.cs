/*
 * Describes a user-defined calculated item on a dynamic pivot grid page: its caption, expression,
 * foreground and background colors, and whether it is a calculated member or a calculated named
 * set.
 */
using System;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public interface IDynamicPivotGridCustomCalculatedItem
    {
        String Caption { get; set; }
        String Expression { get; set; }
        System.Drawing.Color ForeColor { get; set; }
        System.Drawing.Color BackColor { get; set; }
        DynamicPivotGridCustomCalculatedItemType Type { get; set; }
    }

    public enum DynamicPivotGridCustomCalculatedItemType
    {
        CalculatedMember = 0,
        CalculatedNamedSet = 1
    }
}
