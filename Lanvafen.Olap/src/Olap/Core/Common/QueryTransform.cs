/*
 * Keeps a user's pivot changes on top of a base query: an ordered chain of member actions, a
 * per-axis transform record for rows and columns, a flag to swap the axes, and optional
 * sort-by-property info for the cell set. AddAction filters new actions against the last one in
 * the chain. Sorting is kept per axis in one of two places: a value sort in the axis's
 * AxisTransformInfo, or a property sort in CellSetSortInfo. ImportSortDetails and
 * ExportSortDetails move both kinds to and from PivotGridSortDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core;
using garsaNex.Core.Monads;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.Olap.Core.Common
{
  /// <summary>
  /// Plain data holder that gathers, for one hierarchy, the level depth and name, the expand type
  /// and the members an action applies to.
  /// </summary>
  public class ActionTransformInfo
  {
    public string HierarchyUniqueName;
    public int LevelDepth;
    public string LevelName;
    public Lanvafen.Olap.Core.Types.ExpandType ExpandType;
    public List<ActionMemberInfo> Members;

    public ActionTransformInfo(
      string hierarchyUniqueName, int levelDepth, string levelName, ExpandType expandType, List<ActionMemberInfo> members)
    {
      HierarchyUniqueName = hierarchyUniqueName;
      LevelDepth = levelDepth;
      LevelName = levelName;
      ExpandType = expandType;
      Members = members;
    }
  }

  public class QueryTransform : IEquatable<QueryTransform>
  {
    /// <summary>
    /// Order matters here: Equals compares the chain position by position, and AddAction only
    /// checks the newest entry.
    /// </summary>
    private readonly List<MemberAction> _actionChain = new List<MemberAction>();

    public AxisTransformInfo RowTransformInfo;
    public AxisTransformInfo ColumnTransformInfo;
    public bool RotateAxes;

    public CellSetDataProviderSortInfo CellSetSortInfo;

    public QueryTransform()
    {
      RowTransformInfo = new AxisTransformInfo();
      ColumnTransformInfo = new AxisTransformInfo();
    }

    /// <summary>
    /// Makes a copy that does not share the action list or the axis records, so changes to the
    /// clone do not touch the source; a null CellSetSortInfo stays null.
    /// </summary>
    public QueryTransform(QueryTransform source)
    {
      _actionChain.AddRange(source._actionChain.Select(m => m.Clone()));

      RowTransformInfo = source.RowTransformInfo.Clone();
      ColumnTransformInfo = source.ColumnTransformInfo.Clone();

      RotateAxes = source.RotateAxes;
      CellSetSortInfo = source.CellSetSortInfo != null ? source.CellSetSortInfo.Clone() : null;
    }

    public IEnumerable<MemberAction> MemberActions { get { return _actionChain; } }

    public List<MemberAction> GetAxisActions(Lanvafen.Olap.Mdx.AxisType axisType)
    {
      return MemberActions.Where(a => a.ActionMemberInfo.AxisType == axisType).ToList();
    }

    /// <summary>
    /// Two transforms holding the same actions in a different order are not equal, because
    /// SequenceEqual compares by position.
    /// </summary>
    public bool Equals(QueryTransform other)
    {
      return _actionChain.SequenceEqual(other._actionChain)
          && Equals(RowTransformInfo, other.RowTransformInfo)
          && Equals(ColumnTransformInfo, other.ColumnTransformInfo)
          && Equals(CellSetSortInfo, other.CellSetSortInfo)
          && RotateAxes.Equals(other.RotateAxes)
          ;
    }

    public SortByPropertyDescriptor GetCellSetSortDescriptor(AreaType areaType, MemberInfo memberInfo)
    {
      if (CellSetSortInfo == null)
        return null;

      return CellSetSortInfo.GetMemberSortDescriptor(areaType, memberInfo);
    }

    /// <summary>
    /// CellSetSortInfo is created only on demand, so readers must allow for null, as
    /// GetCellSetSortDescriptor and ClearCellSetSort do.
    /// </summary>
    private void EnsureCellSetSortInfo()
    {
      if (CellSetSortInfo == null)
        CellSetSortInfo = new CellSetDataProviderSortInfo();
    }

    public QueryTransform Clone()
    {
      return new QueryTransform(this);
    }

    public void SetCellSetSortDescriptor(AreaType areaType, MemberInfo memberInfo, SortByPropertyDescriptor sortDescriptor)
    {
      EnsureCellSetSortInfo();
      CellSetSortInfo.SetMemberSortDescriptor(areaType, memberInfo, sortDescriptor);
    }

    /// <summary>
    /// With useRotateFlag set and RotateAxes true, the requested axis goes through Flip before the
    /// lookup. Any type other than Columns or Rows throws.
    /// </summary>
    public AxisTransformInfo GetAxisActionInfo(AxisType axisType, bool useRotateFlag = false)
    {
      AxisType type = axisType;

      if (useRotateFlag)
        type = RotateAxes ? axisType.Flip() : axisType;

      switch (type)
      {
        case AxisType.Columns:
          return ColumnTransformInfo;
        case AxisType.Rows:
          return RowTransformInfo;
        default:
          throw new ArgumentOutOfRangeException("axisType");
      }
    }

    public void SetAxisSort(AreaType areaType, SortDescriptor sort)
    {
      // Sorting goes to the axis named by the area, ignoring RotateAxes, because the rotate flag
      // is not passed.
      AxisTransformInfo actionInfo = GetAxisActionInfo(areaType.GetAxisType(), false);
      actionInfo.MeasuresSort = sort;
    }

    public void ClearAxisSort(AreaType areaType)
    {
      AxisTransformInfo actionInfo = GetAxisActionInfo(areaType.GetAxisType(), false);
      actionInfo.MeasuresSort = null;
    }

    public SortDescriptor GetAxisSort(AreaType areaType)
    {
      AxisTransformInfo actionInfo = GetAxisActionInfo(areaType.GetAxisType(), false);
      return actionInfo.MeasuresSort;
    }

    public void ClearCellSetSort(AreaType areaType)
    {
      if (CellSetSortInfo != null)
        CellSetSortInfo.ClearSort(areaType);
    }

    public void SetCellSetSortInfo(AreaType columnsArea, Dictionary<string, SortByPropertyDescriptor> sortInfo)
    {
      EnsureCellSetSortInfo();
      CellSetSortInfo.SetSortInfo(columnsArea, sortInfo);
    }

    /// <summary>
    /// For each axis, a value sort wins over a property sort, and setting one clears the other. For
    /// example, Columns_SortByValue set and Rows both null leaves a value sort on columns and no
    /// sort of either kind on rows.
    /// </summary>
    public void ImportSortDetails(PivotGridSortDetails sortDetails)
    {
      if (sortDetails.Columns_SortByValue != null)
      {
        SetAxisSort(AreaType.ColumnsArea, sortDetails.Columns_SortByValue);
        ClearCellSetSort(AreaType.ColumnsArea);
      }
      else if (sortDetails.Columns_SortByProperty != null)
      {
        SetCellSetSortInfo(AreaType.ColumnsArea, sortDetails.Columns_SortByProperty);
        ClearAxisSort(AreaType.ColumnsArea);
      }
      else
      {
        ClearCellSetSort(AreaType.ColumnsArea);
        ClearAxisSort(AreaType.ColumnsArea);
      }

      if (sortDetails.Rows_SortByValue != null)
      {
        SetAxisSort(AreaType.RowsArea, sortDetails.Rows_SortByValue);
        ClearCellSetSort(AreaType.RowsArea);
      }
      else if (sortDetails.Rows_SortByProperty != null)
      {
        SetCellSetSortInfo(AreaType.RowsArea, sortDetails.Rows_SortByProperty);
        ClearAxisSort(AreaType.RowsArea);
      }
      else
      {
        ClearCellSetSort(AreaType.RowsArea);
        ClearAxisSort(AreaType.RowsArea);
      }
    }

    public void FilterActions(Func<MemberAction, bool> filter)
    {
      // ToList takes a snapshot first, because removing items from a List while enumerating it
      // directly would throw. Actions for which the filter returns true are removed.
      foreach (MemberAction memberAction in _actionChain.Where(filter).ToList())
      {
        _actionChain.Remove(memberAction);
      }
    }

    public void AddAction(MemberAction action)
    {
      MemberAction lastAction = _actionChain.LastOrDefault();

      // Only the last action is compared. Expand then Collapse on the same member cancel out, so
      // neither stays in the chain. A second drill-down on the same member is dropped.
      if (lastAction != null && lastAction.ActionMemberInfo.Equals(action.ActionMemberInfo))
      {
        if ((lastAction is MemberActionDrillDown) && (action is MemberActionDrillDown))
          return;

        if (((lastAction is MemberActionExpand) && (action is MemberActionCollapse)) ||
            ((lastAction is MemberActionCollapse) && (action is MemberActionExpand)))
        {
          _actionChain.RemoveAt(_actionChain.Count - 1);
          return;
        }
      }

      _actionChain.Add(action);
    }

    public void RemoveAction(MemberAction action)
    {
      // List.Remove deletes only the first equal entry and does nothing if the action is absent.
      _actionChain.Remove(action);
    }

    public PivotGridSortDetails ExportSortDetails()
    {
      PivotGridSortDetails pivotGridSortDetails = new PivotGridSortDetails()
      {
        Columns_SortByValue = (SortByValueDescriptor)GetAxisSort(AreaType.ColumnsArea),
        Columns_SortByProperty = CellSetSortInfo.Return(c => c.ColumnsSortInfo, new Dictionary<string, SortByPropertyDescriptor>()),
        Rows_SortByValue = (SortByValueDescriptor)GetAxisSort(AreaType.RowsArea),
        Rows_SortByProperty = CellSetSortInfo.Return(c => c.RowsSortInfo, new Dictionary<string, SortByPropertyDescriptor>())
      };

      return pivotGridSortDetails;
    }
  }
}
