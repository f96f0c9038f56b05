using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.MdxDesigner;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.Core;

namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    /// <summary>
    /// The query designer: the cube browser on the left, attached to the designer's areas in the
    /// middle, so that the cube's objects are dragged from one into the other, and on the right the
    /// grid of the designer's query, loaded through OlapDataLoader from Connection. Its query comes
    /// from Designer: each change of the areas rebuilds it (QueryChanged) and reloads the grid. The
    /// grid's drill down and drill down by (DrillByControl in its row and column menus) go through
    /// this control, which keeps their query transform and its history.
    /// </summary>
    public class QueryDesignerControl : AgControlBase, IDrillDownByMentor, IUpdateablePivotGridControlMentor
    {
        private readonly UpdateablePivotGridControl _pivotGrid;
        private readonly DrillByControl _drillByControl;
        // The designer's areas that go with the transforms of a drill-by's history entry.
        private readonly ConditionalWeakTable<QueryTransform, MdxLayoutWrapper> _areas = new ConditionalWeakTable<QueryTransform, MdxLayoutWrapper>();

        public QueryDesignerControl()
        {
            CubeBrowser = new CubeBrowserCtrl();
            Designer = new PivotAreasQueryDesignerControl { GetOlapDataLoader = () => OlapDataLoader, QueryTransform = new QueryTransform() };
            Designer.AttachCubeBrowser(CubeBrowser);
            Designer.AfterAreasQueryDesignerChange += (sender, e) => Refresh();
            HistoryManager = new UIHistoryManager();
            _pivotGrid = new UpdateablePivotGridControl { Mentor = this };
            _drillByControl = new DrillByControl(this);

            var root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            var splitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Stretch, IsTabStop = false };
            var gridSplitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Stretch, IsTabStop = false };
            Grid.SetColumn(splitter, 1);
            Grid.SetColumn(Designer, 2);
            Grid.SetColumn(gridSplitter, 3);
            Grid.SetColumn(_pivotGrid, 4);
            root.Children.Add(CubeBrowser);
            root.Children.Add(splitter);
            root.Children.Add(Designer);
            root.Children.Add(gridSplitter);
            root.Children.Add(_pivotGrid);
            Content = root;
        }

        public CubeBrowserCtrl CubeBrowser { get; private set; }

        public PivotAreasQueryDesignerControl Designer { get; private set; }

        /// <summary>
        /// The cube that the browser shows, the designer queries and drill down by offers.
        /// </summary>
        public CubeDefInfo Cube
        {
            get { return Designer.Cube; }
            set
            {
                Designer.Cube = value;
                CubeBrowser.CubeInfo = value;
                _drillByControl.CubeDefInfo = value;
            }
        }

        /// <summary>
        /// The connection that the designer's filters and the grid load from.
        /// </summary>
        public string Connection
        {
            get { return Designer.Connection; }
            set { Designer.Connection = _pivotGrid.Connection = value; }
        }

        /// <summary>
        /// The loader of the designer's filters and of the grid.
        /// </summary>
        public IDataLoader OlapDataLoader
        {
            get { return _pivotGrid.OlapDataLoader; }
            set { _pivotGrid.OlapDataLoader = value; }
        }

        #region IUpdateablePivotGridControlMentor

        /// <summary>
        /// Rebuilds the designer's query with the transform (QueryChanged) and shows it in the grid.
        /// </summary>
        public Action Refresh
        {
            get { return ((IDrillDownByMentor)this).Refresh; }
        }

        public UIHistoryManager HistoryManager { get; private set; }

        public List<CalcMemberInfo> CalculatedMembers
        {
            get { return Designer.CalculatedMembers; }
        }

        /// <summary>
        /// The designer's transform: the grid's drills and sorts, which its query carries. A
        /// transform of a drill-by's history entry, set by undo or redo, puts its areas back too.
        /// </summary>
        public QueryTransform QueryTransform
        {
            get { return Designer.QueryTransform; }
            set
            {
                Designer.QueryTransform = value;
                MdxLayoutWrapper areas;
                if (_areas.TryGetValue(value, out areas))
                    Designer.ImportLayout(areas);
            }
        }

        /// <summary>
        /// The active filters show on the designer's items, which hold them; nothing is to be
        /// loaded, so onComplete runs at once.
        /// </summary>
        public void RefreshActiveFilters(Action onComplete)
        {
            onComplete();
        }

        #endregion

        #region IDrillDownByMentor

        PivotGridControl IDrillDownByMentor.PivotGrid
        {
            get { return _pivotGrid; }
        }

        UpdateablePivotGridControl IDrillDownByMentor.UpdateablePivotGrid
        {
            get { return _pivotGrid; }
        }

        PivotAreaContainer IDrillDownByMentor.FilterAreaContainer
        {
            get { return Designer.m_FilterAreaContainer; }
        }

        PivotAreaContainer IDrillDownByMentor.RowAreaContainer
        {
            get { return Designer.m_RowsAreaContainer; }
        }

        PivotAreaContainer IDrillDownByMentor.ColumnAreaContainer
        {
            get { return Designer.m_ColumnsAreaContainer; }
        }

        PivotAreaContainer IDrillDownByMentor.DataAreaContainer
        {
            get { return Designer.m_DataAreaContainer; }
        }

        bool IDrillDownByMentor.CanDrillDownBy
        {
            get { return true; }
        }

        /// <summary>
        /// The change that follows, until the result is disposed, is one entry of the history: the
        /// transform in force before it, with the designer's areas before it and after it.
        /// </summary>
        IDisposable IDrillDownByMentor.EnterHistoryChange()
        {
            QueryTransform previous = QueryTransform;
            MdxLayoutWrapper areas = GetAreas();
            return new DelegateDisposable(() =>
            {
                _areas.Remove(QueryTransform);
                _areas.Add(QueryTransform, GetAreas());
                _areas.Remove(previous);
                _areas.Add(previous, areas);
                HistoryManager.AddHistoryItem(previous);
            });
        }

        private MdxLayoutWrapper GetAreas()
        {
            return new MdxLayoutWrapper
            {
                Filters = Designer.m_FilterAreaContainer.GetItemWrappers(),
                Rows = Designer.m_RowsAreaContainer.GetItemWrappers(),
                Columns = Designer.m_ColumnsAreaContainer.GetItemWrappers(),
                Data = Designer.m_DataAreaContainer.GetItemWrappers()
            };
        }

        /// <summary>
        /// The grid keeps the query before the transform, to which its drills add; it shows the
        /// designer's query, which carries the transform.
        /// </summary>
        void IDrillDownByMentor.Refresh()
        {
            Designer.GenerateMdxEventQueryChanged();
            _pivotGrid.Query = Designer.GenerateMdxQuery((QueryTransform)null);
            QueryTransform transform = QueryTransform;
            OlapDataLoader.CreateLoadCellSetTask(CommandHelper.CreateMdxQueryArgs(Connection, Designer.Query)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    LogManager.LogError(this, t.Exception.GetBaseException());
                    return;
                }
                _pivotGrid.AxisIsRotated = transform.RotateAxes;
                _pivotGrid.CellSetData = t.Result;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        void IDrillDownByMentor.AddAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl)
        {
            Designer.IDrillDownByMentor_AddAreaItem(container, areaItemControl);
        }

        void IDrillDownByMentor.RemoveAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl)
        {
            Designer.IDrillDownByMentor_RemoveAreaItem(container, areaItemControl);
        }

        #endregion

        public override void Dispose(bool disposing)
        {
            Designer.DetachCubeBrowser(CubeBrowser);
            Designer.Dispose();
            base.Dispose(disposing);
        }
    }
}
