/*
 * Defines two event-argument classes that carry data to handlers of pivot area interactions: one
 * for a drop onto an area container, and one for a change to the query designer's areas.
 */
using System;
using System.Windows;
using Lanvafen.Olap.Core.Common;
using System.ComponentModel;
using Lanvafen.AgOlap.Controls.Filters;
using Lanvafen.Olap.Core;
using Lanvafen.AgOlap.Controls.MdxDesigner;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.UI.Controls;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;
using MenuItem = System.Windows.Controls.MenuItem;
using Lanvafen.AgOlap.Controls.MdxDesigner.Setting;

namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
  internal class PivotAreasDropEventArgs : System.EventArgs
  {
    public readonly PivotAreaContainer Container;
    /// <summary>
    /// Both fields are readonly, so handlers see exactly the container and info given at
    /// construction; the constructor does not check either for null.
    /// </summary>
    public readonly IMdxSupport Info;

    public PivotAreasDropEventArgs(PivotAreaContainer container, IMdxSupport info)
    {
      Container = container;
      Info = info;
    }
  }

  /// <summary>
  /// Аргументы события изменения областей дизайнера запроса
  /// </summary>
  internal class AreasQueryDesignerChangeEventArgs : EventArgs
  {
    public readonly AreasQueryDesignerChangeAction Action;
    public readonly AreaItemWrapper ItemWrapper;
    public readonly string SelectedSet;

    public AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction action, AreaItemWrapper itemWrapper, string selectedSet = null)
    {
      Action = action;
      ItemWrapper = itemWrapper;
      // SelectedSet stays null when the selectedSet argument is omitted.
      SelectedSet = selectedSet;
    }
  }
}
