/*
 * Lays out a pivot table as a virtualizing panel that creates controls only for the cells
 * currently in view. Each measure pass splits the table into up to four areas: the fixed corner,
 * fixed columns, fixed rows and the scrolling variable area. For each area it asks the cell
 * generator for the visible cells and stores every child's rectangle in the attached CellBounds
 * property; ArrangeOverride then places children at those rectangles. Grid lines are four Path
 * children plus one divider path, and optional resize splitters come from a pool. Scroll offsets
 * count whole rows and columns and live in the two OrientedScrollView objects passed to
 * SetScrollView. Scrolling, table-definition changes and fixed-range changes all invalidate
 * measure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI;
using garsaNex.UI.Panels;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	/// <summary>
	/// Виртуализирующая таблица, которая показывает пивот-таблицу
	/// </summary>
	public class VirtualizingTablePanel : ScrollInfoPanel
	{
		#region Attached Properties

		/// <summary>
		/// Rectangle that the measure pass computes for each child and ArrangeOverride reads back.
		/// The default is a zero-size rect at the origin, not Rect.Empty.
		/// </summary>
		private static readonly DependencyProperty CellBoundsProperty =
			DependencyProperty.RegisterAttached(
				"CellBounds", typeof(Rect), typeof(VirtualizingTablePanel),
				new PropertyMetadata(new Rect()));

		/// <summary>
		/// Stroke brush for the four per-area grid-line paths, applied through the binding set up
		/// in CreateGridLinePath.
		/// </summary>
		public static readonly DependencyProperty GridLineBrushProperty =
			DependencyProperty.Register(
				"GridLineBrush", typeof(Brush),
				typeof(VirtualizingTablePanel),
				new PropertyMetadata(null));

		/// <summary>
		/// Stroke brush for the divider path drawn between the fixed areas and the variable area.
		/// </summary>
		public static readonly DependencyProperty FixedLineBrushProperty =
			DependencyProperty.Register(
				"FixedLineBrush", typeof(Brush), typeof(VirtualizingTablePanel),
				new PropertyMetadata(null));

		/// <summary>
		/// Flags choosing which cell edges get a splitter in MeasureSplitters; the default is the
		/// right and bottom edges. A change re-runs OnUseSplittersChanged, but splitters are only
		/// built while UseSplitters is true.
		/// </summary>
		public static readonly DependencyProperty CellSplittersProperty =
			DependencyProperty.Register(
				"CellSplitters",
				typeof(CellBounds),
				typeof(VirtualizingTablePanel),
				new PropertyMetadata(
					CellBounds.Right | CellBounds.Bottom,
					DP.Callback<VirtualizingTablePanel>(
						v => v.OnUseSplittersChanged, false)));

		/// <summary>
		/// Per extension control accumulator, created lazily in MeasureOverride and reset at the
		/// start of every pass. It collects the control's rectangle in each area so one union can
		/// be computed afterwards.
		/// </summary>
		public static readonly DependencyProperty CellControlRectCompositionProperty =
			DependencyProperty.RegisterAttached(
				"CellControlRectComposition", typeof(CellControlRectComposition),
				typeof(VirtualizingTablePanel), new PropertyMetadata(null));

		#endregion

		#region Layer z-index

		/// <summary>
		/// Layering: grid lines (200) sit under cells (300), a focused cell (400) sits above its
		/// neighbours, and splitters (1000) sit on top. The fixed divider uses 204, just above the
		/// grid lines.
		/// </summary>
		public static readonly int CellZIndex = 300;
		public static readonly int SplitterZIndex = 1000;
		public static readonly int FocusedCellZIndex = 400;
		public static readonly int GridLineZIndex = 200;

		#endregion

		#region Private fields

		/// <summary>
		/// There is one grid-line path per area so each area's lines can be sized and positioned to
		/// that area's bounds independently.
		/// </summary>
		private readonly Path _fixedAreaGridLinePath;
		private readonly Path _fixedColumnsGridLinePath;
		private readonly Path _fixedRowsGridLinePath;
		private readonly Path _variableGridLinePath;
		private readonly Path _fixedLinePath;

		/// <summary>
		/// Cells generated during the current measure pass, in generation order. The list is
		/// cleared at the start of each full pass and is read by MeasureSplitters and CellElements.
		/// </summary>
		private readonly List<UIElement> _cellElements = new List<UIElement>();
		/// <summary>
		/// Splitters are all released and then re-acquired on every measure, so their number
		/// follows the visible cells.
		/// </summary>
		private readonly PanelUIElementPool<PivotGridSplitter> _splittersPool;
		/// <summary>
		/// Controls registered through AddControl. Each control covers a CellRange that may cross
		/// several areas.
		/// </summary>
		private readonly List<CellRangeControl> _extensionControls = new List<CellRangeControl>();

		private bool _useSplitters;
		private bool _definitionDirty;
		/// <summary>
		/// Set by every invalidation trigger, OR-ed with a size change in MeasureOverride, and
		/// cleared at the end of a completed pass.
		/// </summary>
		private bool _fullMeasure;
		/// <summary>
		/// Last integer scroll offset seen. The initial -1 makes the first offset notification
		/// always pass the equality check.
		/// </summary>
		private int _horizontalOffset = -1;
		private int _verticalOffset = -1;
		/// <summary>
		/// Starts as Size.Empty so the first measured size never compares as close to it.
		/// </summary>
		private Size _lastMeasureSize = Size.Empty;
		private IPivotGridPanelDescription _panelDescription;
		/// <summary>
		/// Snapshot of children taken when a measure starts. Regenerated cells are removed from it,
		/// and whatever remains is collapsed to zero size by MeasureZeroCells.
		/// </summary>
		private List<UIElement> _oldChildren;
		/// <summary>
		/// Inclusive index ranges; FixedColumnSpan and FixedRowSpan count them as Length() + 1.
		/// </summary>
		private Range<int> _fixedColumnRange;
		private Range<int> _fixedRowRange;

		#endregion

		#region Constructor

		/// <summary>
		/// The grid paths are added as children first. The splitter pool is given this panel as its
		/// host, together with the create and destroy callbacks.
		/// </summary>
		public VirtualizingTablePanel()
		{
			_fixedAreaGridLinePath = CreateGridLinePath();
			_fixedColumnsGridLinePath = CreateGridLinePath();
			_fixedRowsGridLinePath = CreateGridLinePath();
			_variableGridLinePath = CreateGridLinePath();

			// The divider path is not made by CreateGridLinePath because it binds FixedLineBrush
			// and sits at z-index 204, above the ordinary grid lines.
			_fixedLinePath = new Path { StrokeThickness = 1.0 };
			_fixedLinePath.SetBinding(Shape.StrokeProperty, new Binding { Path = new PropertyPath(FixedLineBrushProperty), Source = this });
			Children.Add(_fixedLinePath);
			Canvas.SetZIndex(_fixedLinePath, GridLineZIndex + 4);

			_splittersPool = new PanelUIElementPool<PivotGridSplitter>(this, CreateSplitter, DestroySplitter);
		}

		/// <summary>
		/// Creates a 1px path whose stroke follows GridLineBrush, adds it as a child and puts it on
		/// the grid-line layer.
		/// </summary>
		private Path CreateGridLinePath()
		{
			var path = new Path { StrokeThickness = 1.0 };
			path.SetBinding(Shape.StrokeProperty, new Binding { Path = new PropertyPath(GridLineBrushProperty), Source = this });
			Children.Add(path);
			Canvas.SetZIndex(path, GridLineZIndex);
			return path;
		}

		/// <summary>
		/// Used by MeasureZeroCells to keep these four paths from being zeroed. The divider and
		/// splitters are not listed here, so they are zeroed too and get fresh bounds later in
		/// MeasureOverride.
		/// </summary>
		private IEnumerable<Path> EnumerateGridLines()
		{
			yield return _fixedAreaGridLinePath;
			yield return _fixedColumnsGridLinePath;
			yield return _fixedRowsGridLinePath;
			yield return _variableGridLinePath;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets a value indicating whether panel contains fixed rows.
		/// </summary>
		private bool HasFixedRows
		{
			// True only when the range is valid and covers at least one row.
			get { return FixedRowRange.IsValid && FixedRowSpan > 0; }
		}

		/// <summary>
		/// Gets a value indicating whether panel contains fixed columns.
		/// </summary>
		private bool HasFixedColumns
		{
			get { return FixedColumnRange.IsValid && FixedColumnSpan > 0; }
		}

		/// <summary>
		/// Range of currently visible cells of the variable area
		/// </summary>
		public CellRange VariableRange { get; private set; }

		/// <summary>
		/// Bounds of varibles cells area
		/// </summary>
		public Rect VariableAreaBounds { get; private set; }

		public Brush GridLineBrush
		{
			get { return (Brush)GetValue(GridLineBrushProperty); }
			set { SetValue(GridLineBrushProperty, value); }
		}

		public Brush FixedLineBrush
		{
			get { return (Brush)GetValue(FixedLineBrushProperty); }
			set { SetValue(FixedLineBrushProperty, value); }
		}

		public CellBounds CellSplitters
		{
			get { return (CellBounds)GetValue(CellSplittersProperty); }
			set { SetValue(CellSplittersProperty, value); }
		}

		#endregion

		#region Properties 

		/// <summary>
		/// Gets a read-only collection of cell controls.
		/// </summary>
		public ReadOnlyCollection<UIElement> CellElements
		{
			// A read-only wrapper over the live list, so it reflects later measure passes.
			get { return _cellElements.AsReadOnly(); }
		}

		/// <summary>
		/// Left column of visible cells
		/// </summary>
		public int Column
		{
			get
			{
				// The horizontal offset counts whole columns past the fixed ones; it reads 0 when
				// no scroll view has been set.
				return (int)HorizontalScrollView.Return(v => v.Offset, 0.0);
			}
			private set
			{
				// The setter needs a scroll view from SetScrollView; changing the offset leads to
				// a re-measure through the OffsetChanged handler.
				HorizontalScrollView.Offset = value;
			}
		}

		public int ColumnSpan
		{
			get
			{
				// The viewport holds the number of variable-area columns that CoerceScrolls found
				// visible.
				return (int)HorizontalScrollView.Return(v => v.Viewport, 0.0);
			}
		}

		/// <summary>
		/// Top row of visible cells
		/// </summary>
		public int Row
		{
			get
			{
				return (int)VerticalScrollView.Return(v => v.Offset, 0.0);
			}
			private set
			{
				VerticalScrollView.Offset = value;
			}
		}

		/// <summary>
		/// Gets <see cref="TableDefinitionView"/> of panel description.
		/// </summary>
		public TableDefinitionView TableDefinition
		{
			// Null until a panel description is assigned; the count properties below then fall
			// back to 0.
			get { return _panelDescription.Return(p => p.TableDefinition, null); }
		}

		/// <summary>
		/// Gets <see cref="CellGenerator"/> of panel description.
		/// </summary>
		public CellGenerator CellGenerator
		{
			get
			{
				return _panelDescription.Return(p => p.CellGenerator, null);
			}
		}

		/// <summary>
		/// Gets <see cref="ICellRangeProvider"/> of panel description.
		/// </summary>
		public ICellRangeProvider CellRangeProvider
		{
			get
			{
				return _panelDescription.Return(p => p.CellRangeProvider, null);
			}
		}

		/// <summary>
		/// Number of rows in data.
		/// </summary>
		public int RowCount
		{
			get
			{
				return TableDefinition.Return(t => t.RowsCount, 0);
			}
		}

		/// <summary>
		/// Number of columns in data.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return TableDefinition.Return(t => t.ColumnsCount, 0);
			}
		}

		/// <summary>
		/// The number of rows shown in the grid.
		/// </summary>
		public int RowSpan
		{
			get
			{
				return (int)VerticalScrollView.Return(v => v.Viewport, 0.0);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use splitters for changing row/column spans.
		/// </summary>
		public bool UseSplitters
		{
			get { return _useSplitters; }
			set
			{
				_useSplitters = value;
				// OnUseSplittersChanged runs even when the value has not changed, so each
				// assignment invalidates measure.
				OnUseSplittersChanged();
			}
		}

		public IPivotGridPanelDescription PanelDescription
		{
			get { return _panelDescription; }
			set
			{
				// Assigning the same instance does nothing, so the generator pool is not rebuilt.
				if (_panelDescription == value)
					return;

				if (_panelDescription != null)
				{
					// The old description is detached before the new one is stored, so its Changed
					// event stops dirtying this panel and its cell pool is destroyed.
					_panelDescription.TableDefinition.Changed -= OnTableDefinitionChanged;
					_panelDescription.CellGenerator.DestroyPool();
				}

				_panelDescription = value;

				if (_panelDescription != null)
				{
					_panelDescription.TableDefinition.Changed += OnTableDefinitionChanged;
					// The new generator's pool is created with this panel as host before the
					// re-measure is requested.
					_panelDescription.CellGenerator.CreatePool(this);
				}

				OnPanelDescriptionChanged();
			}
		}

		/// <summary>
		/// Gets or sets a range of columns in fixed area.
		/// </summary>
		public Range<int> FixedColumnRange
		{
			get
			{
				return _fixedColumnRange;
			}
			set
			{
				// Any assignment, even of an equal range, forces a re-measure.
				_fixedColumnRange = value;

				_fullMeasure = true;
				InvalidateMeasure();
			}
		}

		/// <summary>
		/// Gets or sets a range of rows in fixed area.
		/// </summary>
		public Range<int> FixedRowRange
		{
			get
			{
				return _fixedRowRange;
			}
			set
			{
				_fixedRowRange = value;

				_fullMeasure = true;
				InvalidateMeasure();
			}
		}

		#endregion

		#region Public methods

		public static Rect GetCellBounds(UIElement element)
		{
			// Returns the rectangle stored by the last measure, or a zero rect for an element that
			// was never measured.
			return (Rect)element.GetValue(CellBoundsProperty);
		}

		/// <summary>
		/// Returns a visual cell position object for a specified point.
		/// </summary>
		public ICellRange HitTest(Point point)
		{
			// Delegates to the table definition and returns null when there is no definition.
			return TableDefinition.Return(t => t.HitTest(point), null);
		}

		/// <summary>
		/// Column and row indices at or past the counts are ignored. colRect and rowRect map the
		/// cell into variable-area coordinates through VariableOffset. A target before the current
		/// offset becomes the new offset. Otherwise, if the cell is not fully inside [0, client
		/// size], the offset becomes the smallest start index from which the target still fits in
		/// the actual size.
		/// </summary>
		public void MakeVisible(int column, int row)
		{
			if (column >= ColumnCount || row >= RowCount)
				return;

			Rect colRect = TableDefinition.GetCellBounds(column, 0, 1, 1).Offset(VariableOffset);
			Rect rowRect = TableDefinition.GetCellBounds(0, row, 1, 1).Offset(VariableOffset);
			Rect rect = this.GetClientBox();

			if (column < Column)
				Column = column;
			else
			{
				Range<double> rangeX = Range.Create(0.0, rect.Width);
				if (!rangeX.ContainsRange(Range.Create(colRect.Left, colRect.Right), RangeCompareOptions.Closed))
					Column = CalcScrollOffsetForLine(column, Orientation.Vertical, this.GetActualSize());
			}

			if (row < Row)
				Row = row;
			else
			{
				Range<double> rangeY = Range.Create(0.0, rect.Height);
				if (!rangeY.ContainsRange(Range.Create(rowRect.Top, rowRect.Bottom), RangeCompareOptions.Closed))
					Row = CalcScrollOffsetForLine(row, Orientation.Horizontal, this.GetActualSize());
			}
		}

		/// <summary>
		/// Must be called before a non-empty table is measured, because MeasureOverride and the
		/// scroll helpers read both views without null checks.
		/// </summary>
		public void SetScrollView(OrientedScrollView horizontalScrollView, OrientedScrollView verticalScrollView)
		{
			HorizontalScrollView = horizontalScrollView;
			VerticalScrollView = verticalScrollView;
			HorizontalScrollView.OffsetChanged += OnHorizontalScrollViewOffsetChanged;
			VerticalScrollView.OffsetChanged += OnVerticalScrollOffsetChanged;
		}

		private void OnHorizontalScrollViewOffsetChanged(object sender, EventArgs e)
		{
			// The cast truncates, so only a change of whole column re-measures; moving from 2.0 to
			// 2.7 keeps offset 2 and returns early.
			var offset = (int)HorizontalScrollView.Offset;
			if (_horizontalOffset == offset)
				return;

			_horizontalOffset = offset;
			OnScrollViewOffsetChanged();
		}

		private void OnVerticalScrollOffsetChanged(object sender, EventArgs e)
		{
			var offset = (int)VerticalScrollView.Offset;
			if (_verticalOffset == offset)
				return;

			_verticalOffset = offset;
			OnScrollViewOffsetChanged();
		}

		#endregion

		#region Control logic
		/// <summary>
		/// Every child, including paths and splitters, is cast to FrameworkElement and placed at
		/// its stored rectangle.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Arrange all visible children
			foreach (FrameworkElement element in Children.Cast<FrameworkElement>())
			{
				Rect bounds = GetCellBounds(element);

				// Arrange only when element have non empty Bounds.
				element.Arrange(bounds.IsEmpty ? XamlConstants.ZeroRect : bounds);
			}

			return finalSize;
		}

		protected override double GetLineStep()
		{
			// One unit per line, page and wheel step matches the integer row and column offsets.
			return 1.0;
		}

		protected override double GetPageStep()
		{
			return 1.0;
		}

		protected override double GetWheelStep()
		{
			return 1.0;
		}

		/// <summary>
		/// Converts a start and span into inclusive index ranges; for example, column 3 with span 4
		/// becomes 3..6.
		/// </summary>
		private void MeasureGridLines(CellRange visibleRange, Point offset, Rect panelBounds, Path gridLinePath)
		{
			Range<int> columnRange = new Range<int>(visibleRange.Column, visibleRange.Column + visibleRange.ColumnSpan - 1);
			Range<int> rowRange = new Range<int>(visibleRange.Row, visibleRange.Row + visibleRange.RowSpan - 1);

			MeasureGridLines(columnRange, rowRange, offset, panelBounds, gridLinePath);
		}

		private IEnumerable<PathFigure> BuildGridLines(Range<int> columnRange, Range<int> rowRange, Point offset, Rect panelBounds)
		{
			TableBorder mergedTableBorder = TableDefinition.Border;

			//// Vertical lines

			if (columnRange.Minimum == -1)
				yield return CreateLineFigure(Orientation.Horizontal, offset.X, panelBounds);
			else
				// Draw only letf border of columns which located between columnRange.Minimum and columnRange.Maximum.
				// Last border is a right border. In this case we draw column border which index located between columnRange.Maximum and columnRange.Maximum + 1.
				for (int iVLine = columnRange.Minimum; iVLine < columnRange.Maximum + 2; iVLine++)
				{
					// Except left fixed table border
					if (iVLine == 0 && !mergedTableBorder.HasFlag(TableBorder.Left))
						continue;

					// Except right fixed table border
					if (iVLine == TableDefinition.ColumnsCount && !mergedTableBorder.HasFlag(TableBorder.Right))
						continue;

					// Orientation.Horizontal in CreateLineFigure produces a vertical line at the
					// given x.
					yield return CreateLineFigure(Orientation.Horizontal, TableDefinition.GetVerticalLineOffset(iVLine) + offset.X, panelBounds);
				}

			//// Horizontal lines

			if (rowRange.Minimum == -1)
				yield return CreateLineFigure(Orientation.Vertical, offset.Y, panelBounds);
			else
				// Draw only top border of rows which located between rowRange.Minimum and rowRange.Maximum.
				// Last border is a bottom border. In this case we draw row border which index located between rowRange.Maximum and rowRange.Maximum + 1.
				for (int iHLine = rowRange.Minimum; iHLine < rowRange.Maximum + 2; iHLine++)
				{
					// Except top fixed table border
					if (iHLine == 0 && !mergedTableBorder.HasFlag(TableBorder.Top))
						continue;

					// Except bottom fixed table border
					if (iHLine == TableDefinition.RowsCount && !mergedTableBorder.HasFlag(TableBorder.Bottom))
						continue;

					yield return CreateLineFigure(Orientation.Vertical, TableDefinition.GetHorizontalLineOffset(iHLine) + offset.Y, panelBounds);
				}
		}

		/// <summary>
		/// Materializes the lazy figure sequence into a new geometry.
		/// </summary>
		private static PathGeometry CreateGeometry(IEnumerable<PathFigure> figures)
		{
			var figureCollection = new PathFigureCollection();
			figureCollection.AddRange(figures);
			return new PathGeometry { Figures = figureCollection };
		}

		private void MeasureGridLines(Range<int> columnRange, Range<int> rowRange, Point offset, Rect panelBounds, Path gridLinePath)
		{
			// Lines are drawn in area-local coordinates; the path itself is placed at panelBounds,
			// which sets its position in the panel.
			gridLinePath.Data = CreateGeometry(BuildGridLines(columnRange, rowRange, offset, panelBounds));

			// Measure path
			gridLinePath.Measure(panelBounds.Size);
			SetCellBounds(gridLinePath, panelBounds);
		}

		/// <summary>
		/// Hook called for each cell after OnCellControlGenerated and before the cell is measured.
		/// </summary>
		protected virtual void OnMeasureCell(PivotGridCellRangeControl cell, ICellRange desiredCellRange, ICellRange actualCellRange)
		{
		}

		private static CellRange CreateCellRange(Range<int> columnRange, Range<int> rowRange)
		{
			return CellRange.CreateCellRange(columnRange, rowRange);
		}

		private int GetFirstVisibleColumn()
		{
			// First variable column = scroll offset (ignored when the view cannot scroll) + number
			// of fixed columns. With offset 5 and fixed 0..1 it is 7. A result at or past
			// ColumnsCount falls back to 0.
			int firstVisibleColumn = (HorizontalScrollView.CanScroll ? (int)HorizontalScrollView.Offset : 0) +
				(HasFixedColumns ? FixedColumnRange.Maximum + 1 : 0);

			return firstVisibleColumn < TableDefinition.ColumnsCount ? firstVisibleColumn : 0;
		}

		private int GetFirstVisibleRow()
		{
			int firstVisibleRow = (VerticalScrollView.CanScroll ? (int)VerticalScrollView.Offset : 0) +
				(HasFixedRows ? FixedRowRange.Maximum + 1 : 0);

			return firstVisibleRow < TableDefinition.RowsCount ? firstVisibleRow : 0;
		}

		private Range<int> GetVisibleColumnRange(int column, Size availableSize)
		{
			// Finds the columns that fit from this column's pixel offset. When the view cannot
			// scroll, the width is unbounded, so every remaining column is included.
			float columnOffset = TableDefinition.GetColumnOffset(column);
			return TableDefinition.GetColumnsRange(
				columnOffset,
				HorizontalScrollView.CanScroll ? (float)availableSize.Width : float.PositiveInfinity);
		}

		private Range<int> GetVisibleRowRange(int row, Size availableSize)
		{
			float rowOffset = TableDefinition.GetRowOffset(row);
			return TableDefinition.GetRowsRange(rowOffset,
				VerticalScrollView.CanScroll ? (float)availableSize.Height : float.PositiveInfinity);
		}

		/// <summary>
		/// Apply measure logic and returns currently arranged cells.
		/// </summary>
		/// <param name="availableSize">Available area.</param>
		/// <returns></returns>
		private CellRange CalculateVisibleRange(int column, int row, Size availableSize)
		{
			return CreateCellRange(GetVisibleColumnRange(column, availableSize), GetVisibleRowRange(row, availableSize));
		}

		private CellRange CalculateVisibleRange(Size availableSize)
		{
			return CalculateVisibleRange(GetFirstVisibleColumn(), GetFirstVisibleRow(), availableSize);
		}

		/// <summary>
		/// Grows the table rectangle by 1px for each border it must include. The left and top
		/// borders also shift the origin. For example, cells at (50,20) sized 100x40 with borders
		/// on all sides give (49,19) sized 102x42. The result is then clipped to the available size
		/// and moved by the client offset; an empty table rect gives ZeroRect.
		/// </summary>
		private Rect CalculateCellsBounds(CellRange visibleRange, Point offset, Size availableSize)
		{
			Rect cellsBounds = TableDefinition.GetCellBounds(visibleRange);
			if (cellsBounds.IsEmpty)
				return XamlConstants.ZeroRect;

			if (visibleRange.Column != 0 || TableDefinition.Border.HasFlag(TableBorder.Left))
			{
				// Include left border
				cellsBounds.X -= 1.0;
				cellsBounds.Width += 1.0;
			}

			if (visibleRange.Column + visibleRange.ColumnSpan != TableDefinition.ColumnsCount || TableDefinition.Border.HasFlag(TableBorder.Right))
			{
				// Include right border
				cellsBounds.Width += 1.0;
			}

			if (visibleRange.Row != 0 || TableDefinition.Border.HasFlag(TableBorder.Top))
			{
				// Include top border
				cellsBounds.Y -= 1.0;
				cellsBounds.Height += 1.0;
			}

			if (visibleRange.Row + visibleRange.RowSpan != TableDefinition.RowsCount || TableDefinition.Border.HasFlag(TableBorder.Bottom))
			{
				// Include bottom border
				cellsBounds.Height += 1.0;
			}

			// Если содержимое выходит за рамки панели, то обрезаем.
			cellsBounds.Width = Math.Min(cellsBounds.Width, availableSize.Width);
			cellsBounds.Height = Math.Min(cellsBounds.Height, availableSize.Height);

			// offset is the negative of the first line's position, so with the first line at 50
			// the rectangle starts at x = -1 in area-local terms.
			cellsBounds = cellsBounds.Offset(offset);
			return cellsBounds;
		}

		/// <summary>
		/// Reset to the origin at the start of every measure. It maps table coordinates into
		/// variable-area coordinates, without the fixed areas' size, for MakeVisible and the
		/// protected GetCellBounds.
		/// </summary>
		private Point VariableOffset { get; set; }
		/// <summary>
		/// These area values are written only by their Measure methods, so they keep the last pass
		/// in which that area existed.
		/// </summary>
		internal Rect FixedAreaBounds { get; private set; }
		internal Point FixedAreaOffset { get; private set; }
		internal CellRange FixedAreaRange { get; private set; }
		internal Rect FixedColumnsBounds { get; private set; }
		internal Point FixedColumnsOffset { get; private set; }
		internal CellRange FixedColumnsRange { get; private set; }
		internal Rect FixedRowsBounds { get; private set; }
		internal Point FixedRowsOffset { get; private set; }
		internal CellRange FixedRowsRange { get; private set; }

		/// <summary>
		/// Clips a spanned cell to the visible range, so a merged cell that is partly scrolled out
		/// is sized to its visible part only.
		/// </summary>
		private static ICellRange ConstraintCellRange(CellRange cellRange, CellRange visibleRange)
		{
			return cellRange.Intersect(visibleRange);
		}

		#endregion

		protected override Size MeasureOverride(Size availableSize)
		{
			// Paths for areas skipped in this pass are collapsed so they draw nothing.
			SetCellBounds(_fixedAreaGridLinePath, new Rect());
			SetCellBounds(_fixedColumnsGridLinePath, new Rect());
			SetCellBounds(_fixedRowsGridLinePath, new Rect());
			SetCellBounds(_variableGridLinePath, new Rect());

			VariableOffset = new Point();

			// Without a description nothing is generated, and the next pass is marked as full.
			if (_panelDescription == null)
			{
				_fullMeasure = true;
				return XamlConstants.ZeroSize;
			}

			if (_definitionDirty)
			{
				// The definition recomputes its size once per Changed notification, before Width
				// and Height are read below.
				TableDefinition.UpdateSize();
				_definitionDirty = false;
			}

			// Зафиксируем ширину и высоту секции отображения данных
			Size tableSize = new Size(Math.Max(1, TableDefinition.Width), Math.Max(1, TableDefinition.Height));

			// Если в заголовке нет строк или столбцов, считаем таблицу пустой
			// При этом ширину и высоту таблицы не обнуляем, чтобы размеры области отображения не изменялись.
			// Нечего очищать, потому что никогда ничего не рисуется - заголовка то нет.
			if (TableDefinition.ColumnsCount == 0 || TableDefinition.RowsCount == 0)
			{
				// Only the previous cells are snapshotted here, so MeasureZeroCells collapses them
				// while the paths and splitters keep their bounds.
				_oldChildren = _cellElements.ToList();
				_cellElements.Clear();

				MeasureZeroCells();
				_fullMeasure = true;
				return tableSize;
			}

			// Если в таблице есть прокрутка и размер рассчитывается для бесконечного пространства, что бывает при измерении внутри ScrollViewer,
			// то делается полный пересчет
			if (Double.IsInfinity(availableSize.Width) && Double.IsInfinity(availableSize.Height) &&
				(HorizontalScrollView.CanScroll || VerticalScrollView.CanScroll))
			{
				_fullMeasure = true;
				return tableSize;
			}

			// A size change also counts as a full measure.
			_fullMeasure = _fullMeasure || !availableSize.IsCloseTo(_lastMeasureSize);
			_lastMeasureSize = availableSize;

			_cellElements.Clear();
			// Every current child is a candidate for zeroing until MeasureCells claims it.
			_oldChildren = Children.OfType<UIElement>().ToList();

			// Resets the scroll offset to 0 when the table fits, before the visible ranges are
			// computed from it.
			CoerceScrollsBeforeMeasure(availableSize);

			Point offset = new Point(0, 0);
			Size panelSize = new Size();

			var gridLinePoints = new List<PathFigure>();

			// Init child control bounds accumulator
			foreach (CellRangeControl cellRangeControl in _extensionControls)
			{
				// Creates the accumulator on first use and clears its four area rectangles for
				// this pass.
				cellRangeControl.GetValueOrCreate(
					CellControlRectCompositionProperty,
					() => new CellControlRectComposition()
					).Reset();
			}

			// All cell generation happens inside this scope, which ends when it is disposed.
			using (this.CellGenerator.EnterGenerationState(true))
			{
				////
				// 1. Измерение областей таблицы
				// При изменении размера важно сначала определиться с размером фиксированной области, потому что она влияет на определение видимых колонок или строк.
				// А размер вычисляется после размещения ячеек
				////
				if (HasFixedColumns && HasFixedRows) // Есть закреплённая область и закреплённые столбцы и строки
				{
					// Пересчет области фиксированных ячеек
					Rect fixedBounds = MeasureFixedArea(availableSize);

					// Пересчет фиксированных столбцов
					MeasureFixedColumnsArea(new Size(availableSize.Width, availableSize.Height - fixedBounds.Height), new Point(0.0, fixedBounds.Height));

					// Пересчет фиксированных строк
					MeasureFixedRowsArea(new Size(availableSize.Width - fixedBounds.Width, availableSize.Height), new Point(fixedBounds.Width, 0.0));

					// The offset moves the variable area past the fixed corner; availableSize is
					// reduced to the space left for it.
					offset = garsaNex.XamlCore.Common.Offset(offset, new Point(fixedBounds.Width, fixedBounds.Height));
					panelSize.Width += fixedBounds.Width;
					panelSize.Height += fixedBounds.Height;
					availableSize.Width -= fixedBounds.Width;
					availableSize.Height -= fixedBounds.Height;
				}
				else if (HasFixedColumns) // Есть закреплённые столбцы
				{
					// Пересчет фиксированных столбцов
					Rect fixedBounds = MeasureFixedColumnsArea(availableSize, offset);
					offset = garsaNex.XamlCore.Common.Offset(offset, new Point(fixedBounds.Width, 0.0));
					panelSize.Width += fixedBounds.Width;
					availableSize.Width -= fixedBounds.Width;
				}
				else if (HasFixedRows) // Есть закреплённые строки
				{
					// Пересчет фиксированных строк
					Rect fixedBounds = MeasureFixedRowsArea(availableSize, offset);
					offset = garsaNex.XamlCore.Common.Offset(offset, new Point(0.0, fixedBounds.Height));
					panelSize.Height += fixedBounds.Height;
					availableSize.Height -= fixedBounds.Height;
				}

				// Measured last because its visible range depends on the space the fixed areas
				// left.
				Rect variableBounds = MeasureVariableArea(availableSize, offset);
				panelSize.Width += variableBounds.Width;
				panelSize.Height += variableBounds.Height;

				// Collapses children that no area regenerated in this pass.
				MeasureZeroCells();
			}

			foreach (CellRangeControl cellRangeControl in _extensionControls)
			{
				// Each extension control is placed at the union of the rectangles it received in
				// each area.
				CellControlRectComposition boundsAccumulator = cellRangeControl.GetValue<CellControlRectComposition>(CellControlRectCompositionProperty);
				var controlBounds = boundsAccumulator.GetBounds();
				SetCellBounds(cellRangeControl, controlBounds);

				cellRangeControl.Measure(controlBounds.Size);
			}

			_fullMeasure = false;

			var panelRect = panelSize.Rect();

			// The divider sits at offset - 1, the last pixel of the fixed area, and spans the full
			// panel.
			if (FixedColumnSpan > 0)
				gridLinePoints.Add(CreateLineFigure(Orientation.Horizontal, offset.X - 1.0, panelRect));

			if (FixedRowSpan > 0)
				gridLinePoints.Add(CreateLineFigure(Orientation.Vertical, offset.Y - 1.0, panelRect));

			// Measure center divider
			_fixedLinePath.Data = CreateGeometry(gridLinePoints);
			_fixedLinePath.Measure(panelSize);
			SetCellBounds(_fixedLinePath, panelRect);

			// Splitters need this pass's cell rectangles, so they are built after all areas are
			// measured.
			MeasureSplitters();
			// Extent and viewport are computed with the size left for the variable area.
			CoerceScrolls(availableSize);

			return panelSize;
		}

		/// <summary>
		/// For each control whose CellRange overlaps the area, stores the rectangle of the overlap
		/// in that area's slot. Controls without a range or without overlap keep the Empty value
		/// left by Reset.
		/// </summary>
		private void CalculateExtControlsCompositionRect(
			AreaKind areaKind,
			CellRange areaRange, Point tableOffset, Point areaOffset)
		{
			foreach (CellRangeControl cellRangeControl in _extensionControls)
			{
				if (cellRangeControl.CellRange == null)
					continue;

				var tempCellRange = cellRangeControl.CellRange.Intersect(areaRange);
				if (tempCellRange == null)
					continue;

				var boundsAccumulator = cellRangeControl.GetValue<CellControlRectComposition>(CellControlRectCompositionProperty);
				var rect = TableDefinition.GetCellBounds(tempCellRange).Offset(tableOffset).Offset(areaOffset);
				boundsAccumulator.SetRect(areaKind, rect.IsEmpty ? XamlConstants.ZeroRect : rect);
			}
		}

		private Rect MeasureFixedArea(Size availableSize)
		{
			// The corner covers the fixed columns crossed with the fixed rows and is placed at the
			// panel origin.
			FixedAreaRange = CreateCellRange(FixedColumnRange, FixedRowRange);
			FixedAreaOffset = GetClientOffset(FixedAreaRange);
			FixedAreaBounds = CalculateCellsBounds(FixedAreaRange, FixedAreaOffset, availableSize);

			CalculateExtControlsCompositionRect(AreaKind.Fixed, FixedAreaRange, FixedAreaOffset, default(Point));

			MeasureCells(FixedAreaRange, FixedAreaOffset, FixedAreaBounds);
			MeasureGridLines(FixedAreaRange, FixedAreaOffset, FixedAreaBounds,
					 _fixedAreaGridLinePath);
			return FixedAreaBounds;
		}

		private Rect MeasureFixedColumnsArea(Size availableSize, Point offset)
		{
			// У тела таблицы есть левый и верхний разделители, но до того, как завершается подсчёт размеров фиксированной области, тела таблицы ещё не существует.
			// В силу того, что со стороны фиксированной области разделителей нет, у области отображения получается разный сдвиг по левому и верхнему краям.
			// Чтобы верхний сдвиг соответствовал 1px, мы его задаём. У фиксированных же колонок сдвиг 0px, они утыкаются в фиксированную область.
			offset = garsaNex.XamlCore.Common.Offset(offset, new Point(0, HasFixedRows ? -1 : 0));

			// Columns are fixed, while rows follow the vertical scroll.
			FixedColumnsRange = CreateCellRange(FixedColumnRange, GetVisibleRowRange(GetFirstVisibleRow(), availableSize));
			FixedColumnsOffset = GetClientOffset(FixedColumnsRange);
			FixedColumnsBounds = CalculateCellsBounds(FixedColumnsRange, FixedColumnsOffset, availableSize).Offset(offset);

			// Extension-control rectangles get the same area offset as the cells.
			CalculateExtControlsCompositionRect(AreaKind.FixedColumns, FixedColumnsRange, FixedColumnsOffset, offset);

			MeasureCells(FixedColumnsRange, FixedColumnsOffset, FixedColumnsBounds);
			MeasureGridLines(FixedColumnsRange, FixedColumnsOffset, FixedColumnsBounds,
					 _fixedColumnsGridLinePath);

			return FixedColumnsBounds;
		}

		private Rect MeasureFixedRowsArea(Size availableSize, Point offset)
		{
			// The -1 overlaps the fixed corner's right border when there are fixed columns.
			offset = garsaNex.XamlCore.Common.Offset(offset, new Point(HasFixedColumns ? -1 : 0, 0));

			// Rows are fixed, while columns follow the horizontal scroll.
			FixedRowsRange = CreateCellRange(GetVisibleColumnRange(GetFirstVisibleColumn(), availableSize), FixedRowRange);
			FixedRowsOffset = GetClientOffset(FixedRowsRange);
			FixedRowsBounds = CalculateCellsBounds(FixedRowsRange, FixedRowsOffset, availableSize).Offset(offset);

			CalculateExtControlsCompositionRect(AreaKind.FixedRows, FixedRowsRange, FixedRowsOffset, offset);

			MeasureCells(FixedRowsRange, FixedRowsOffset, FixedRowsBounds);
			MeasureGridLines(FixedRowsRange, FixedRowsOffset, FixedRowsBounds,
					 _fixedRowsGridLinePath);

			return FixedRowsBounds;
		}

		private Rect MeasureVariableArea(Size availableSize, Point offset)
		{
			// У тела таблицы есть левый и верхний разделители, но до того, как завершается подсчёт размеров фиксированной области, тела таблицы ещё не существует.
			// В связи с этим, нужно сделать отступ, поэтому задаём смещение.
			offset = garsaNex.XamlCore.Common.Offset(offset, new Point(HasFixedColumns ? -1 : 0, HasFixedRows ? -1 : 0));

			// VariableRange is built from the first visible column and row, which skip the fixed
			// ones.
			VariableRange = CalculateVisibleRange(availableSize);
			VariableOffset = GetClientOffset(VariableRange);
			VariableAreaBounds = CalculateCellsBounds(VariableRange, VariableOffset, availableSize).Offset(offset);

			CalculateExtControlsCompositionRect(AreaKind.Variable, VariableRange, VariableOffset, offset);

			MeasureCells(VariableRange, VariableOffset, VariableAreaBounds);
			MeasureGridLines(VariableRange, VariableOffset, VariableAreaBounds,
					 _variableGridLinePath);

			return VariableAreaBounds;
		}

		/// <summary>
		/// Collapses leftover children and gives them zero bounds so ArrangeOverride places them at
		/// a zero rect. The four grid paths are skipped because their bounds were set for this
		/// pass.
		/// </summary>
		private void MeasureZeroCells()
		{
			foreach (UIElement child in _oldChildren.Except(EnumerateGridLines()))
			{
				SetCellBounds(child, XamlConstants.ZeroRect);
				child.Measure(XamlConstants.ZeroSize);
			}
		}

		private void MeasureCells(CellRange visibleRange, Point offset, Rect cellsBounds)
		{
			// Смещение области видимых ячеек на смещение верхней левой точки области ячеек
			offset = offset.Offset(cellsBounds.GetTopLeft());

			var cells = CellGenerator.GenerateCells(CellRangeProvider, visibleRange);

			foreach (var cell in cells)
			{
				// Each generated cell's full range comes from its generator data and may extend
				// past the visible range.
				CellGeneratorData generatorData = CellGenerator.GetGeneratorData(cell);

				CellRange cellRange = generatorData.CellRange;

				cell.Panel = this;

				ICellRange actualCellRange = ConstraintCellRange(cellRange, visibleRange);
				Rect actualBounds = TableDefinition.GetCellBounds(actualCellRange).Offset(offset);

				// The z-index is recomputed on every pass, so focus changes show up after the next
				// measure.
				Canvas.SetZIndex(cell, cell.IsFocused ? FocusedCellZIndex : CellZIndex);

				OnCellControlGenerated(cell, cellRange, actualCellRange);
				OnMeasureCell(cell, cellRange, actualCellRange);

				// The cell is measured with its clipped size, then its rectangle is stored for
				// ArrangeOverride.
				cell.Measure(actualBounds.Size);
				SetCellBounds(cell, actualBounds);

				// Remove returns false if element is not a child
				_oldChildren.Remove(cell);

				_cellElements.Add(cell);
			}
		}

		/// <summary>
		/// Returns a rectangle in variable-area coordinates; the fixed areas' size is not added.
		/// </summary>
		protected Rect GetCellBounds(CellRange cellRange)
		{
			return TableDefinition.GetCellBounds(cellRange).Offset(VariableOffset);
		}

		private int FixedColumnSpan
		{
			// Inclusive count: range 0..2 gives 3. An invalid range gives 0.
			get { return FixedColumnRange.IsValid ? FixedColumnRange.Length() + 1 : 0; }
		}

		private int FixedRowSpan
		{
			get { return FixedRowRange.IsValid ? FixedRowRange.Length() + 1 : 0; }
		}

		/// <summary>
		/// Resets the offset to 0 when the table is smaller than the available size; each change is
		/// made between Suspend and Resume.
		/// </summary>
		private void CoerceScrollsBeforeMeasure(Size availableSize)
		{
			if (HorizontalScrollView.CanScroll)
			{
				// Целую секцию видимых данных можно начать с любого. Выравниваем по левому краю.
				HorizontalScrollView.Suspend();
				if ((TableDefinition.Width < availableSize.Width))
					HorizontalScrollView.Offset = 0.0;
				HorizontalScrollView.Resume();
			}
			if (VerticalScrollView.CanScroll)
			{
				// Целую секцию видимых данных можно начать с любого. Выравниваем по верху.
				VerticalScrollView.Suspend();
				if ((TableDefinition.Height < availableSize.Height))
					VerticalScrollView.Offset = 0.0;
				VerticalScrollView.Resume();
			}
		}

		private void CoerceScrolls(Size availableSize)
		{
			if (HorizontalScrollView.CanScroll)
			{
				int largestDataIndex = CalcScrollOffsetForLine(TableDefinition.ColumnsCount - 1, Orientation.Vertical, availableSize);

				HorizontalScrollView.Suspend();

				double oldOffset = HorizontalScrollView.Offset;
				// Extent = visible span + the last valid start index past the fixed columns. With
				// 50 columns, fixed 0..1, 8 visible and a last page starting at 40: Extent 8 + 38
				// = 46 and Viewport 8, so offsets run 0..38 and offset 38 starts at column 40.
				HorizontalScrollView.Extent = VariableRange.ColumnSpan + Math.Max(0, largestDataIndex - (HasFixedColumns ? FixedColumnRange.Maximum + 1 : 0));
				HorizontalScrollView.Viewport = VariableRange.ColumnSpan;
				HorizontalScrollView.Resume();

				// When we change the Extent all of our scroll information including the Offset is reset.
				// To work around this we need to cache the current offset and then reset the offset to its 
				// timeless value.
				HorizontalScrollView.Offset = oldOffset;
			}
			if (VerticalScrollView.CanScroll)
			{
				int largestDataIndex = CalcScrollOffsetForLine(TableDefinition.RowsCount - 1, Orientation.Horizontal, availableSize);

				VerticalScrollView.Suspend();

				double oldOffset = VerticalScrollView.Offset;
				VerticalScrollView.Extent = VariableRange.RowSpan + Math.Max(0, largestDataIndex - (HasFixedRows ? FixedRowRange.Maximum + 1 : 0));
				VerticalScrollView.Viewport = VariableRange.RowSpan;
				VerticalScrollView.Resume();

				// When we change the Extent all of our scroll information including the Offset is reset.
				// To work around this we need to cache the current offset and then reset the offset to its 
				// timeless value.
				VerticalScrollView.Offset = oldOffset;
			}
		}

		private void MeasureSplitters()
		{
			if (!UseSplitters)
				return;

			// A copy is iterated because releasing changes the pool's busy set.
			foreach (PivotGridSplitter splitter in _splittersPool.BusyElements().ToList())
				_splittersPool.ReleaseElement(splitter);

			foreach (UIElement element in _cellElements)
			{
				// Uses the rectangle this pass stored on the cell.
				Rect cellBounds = GetCellBounds(element);

				if ((CellSplitters & CellBounds.Right) != 0)
				{
					PivotGridSplitter rightSplitter = _splittersPool.GetElement();
					CellGeneratorData rightGeneratorData = CellGenerator.GetGeneratorData(element);
					CellRange rightCellRange = rightGeneratorData.CellRange;
					// The splitter resizes the last column the cell covers.
					rightSplitter.DefinitionIndex = rightCellRange.Column + rightCellRange.ColumnSpan - 1;
					rightSplitter.Cursor = Cursors.SizeWE;
					// A zero-width rect on the cell edge, inflated by 2 on each side, gives a
					// 4px-wide grab strip.
					Rect rightBounds = (new Rect(cellBounds.Right, cellBounds.Top, 0, cellBounds.Height)).GetInflated(2, 0);
					rightSplitter.Orientation = Orientation.Horizontal;
					rightSplitter.Measure(rightBounds.Size);
					SetCellBounds(rightSplitter, rightBounds);
				}
				if ((CellSplitters & CellBounds.Left) != 0)
				{
					PivotGridSplitter leftSplitter = _splittersPool.GetElement();
					CellGeneratorData leftGeneratorData = CellGenerator.GetGeneratorData(element);
					CellRange leftCellRange = leftGeneratorData.CellRange;
					leftSplitter.DefinitionIndex = leftCellRange.Column + leftCellRange.ColumnSpan - 1;
					leftSplitter.Cursor = Cursors.SizeWE;
					Rect leftBounds = (new Rect(cellBounds.Left, cellBounds.Top, 0, cellBounds.Height)).GetInflated(2, 0);
					leftSplitter.Orientation = Orientation.Horizontal;
					leftSplitter.Measure(leftBounds.Size);
					SetCellBounds(leftSplitter, leftBounds);
				}
				if ((CellSplitters & CellBounds.Bottom) != 0)
				{
					PivotGridSplitter bottomSplitter = _splittersPool.GetElement();
					CellGeneratorData bottomGeneratorData = CellGenerator.GetGeneratorData(element);
					CellRange bottomCellRange = bottomGeneratorData.CellRange;
					// Bottom and top splitters resize the last row the cell covers and form
					// 4px-high strips.
					bottomSplitter.DefinitionIndex = bottomCellRange.Row + bottomCellRange.RowSpan - 1;
					bottomSplitter.Cursor = Cursors.SizeNS;
					Rect bottomBounds = (new Rect(cellBounds.Left, cellBounds.Bottom, cellBounds.Width, 0)).GetInflated(0, 2);
					bottomSplitter.Orientation = Orientation.Vertical;
					bottomSplitter.Measure(bottomBounds.Size);
					SetCellBounds(bottomSplitter, bottomBounds);
				}
				if ((CellSplitters & CellBounds.Top) != 0)
				{
					PivotGridSplitter topSplitter = _splittersPool.GetElement();
					CellGeneratorData topGeneratorData = CellGenerator.GetGeneratorData(element);
					CellRange topCellRange = topGeneratorData.CellRange;
					topSplitter.DefinitionIndex = topCellRange.Row + topCellRange.RowSpan - 1;
					topSplitter.Cursor = Cursors.SizeNS;
					Rect topBounds = (new Rect(cellBounds.Left, cellBounds.Top, cellBounds.Width, 0)).GetInflated(0, 2);
					topSplitter.Orientation = Orientation.Vertical;
					topSplitter.Measure(topBounds.Size);
					SetCellBounds(topSplitter, topBounds);
				}
			}
		}

		/// <summary>
		/// Occurs after new control is created.
		/// </summary>
		/// <param name="cellControl">Generated control.</param>
		/// <param name="desiredCellRange">Range on which control should be rendered.</param>
		/// <param name="actualCellRange">Range of currently visible cells.</param>
		protected virtual void OnCellControlGenerated(UIElement cellControl, ICellRange desiredCellRange, ICellRange actualCellRange)
		{
		}

		/// <summary>
		/// Stores a rectangle that ArrangeOverride later reads.
		/// </summary>
		protected static void SetCellBounds(UIElement element, Rect value)
		{
			element.SetValue(CellBoundsProperty, value);
		}

		/// <summary>
		/// Returns the smallest start index from which lines start..index fit in the size.
		/// Horizontal measures row heights; Vertical measures column widths. For rows of 20px,
		/// height 70 and index 9, the walk stops at 6 (80 &gt; 70) and the check returns 7. A line
		/// taller than the size on its own returns index + 1.
		/// </summary>
		private int CalcScrollOffsetForLine(int index, Orientation orientation, Size size)
		{
			switch (orientation)
			{
				case Orientation.Horizontal:
					int row = index;
					for (; row > 0; --row)
					{
						var cellBounds = TableDefinition.GetCellBounds(0, row, 1, index - row + 1);

						if (cellBounds.Height > size.Height)
							break;
					}

					if (TableDefinition.GetCellBounds(0, row, 1, index - row + 1).Height > size.Height)
						row++;

					return row;
				case Orientation.Vertical:
					int column = index;
					for (; column > 0; --column)
					{
						var cellBounds = TableDefinition.GetCellBounds(column, 0, index - column + 1, 1);

						if (cellBounds.Width > size.Width)
							break;
					}

					if (TableDefinition.GetCellBounds(column, 0, index - column + 1, 1).Width > size.Width)
						column++;

					return column;
				default:
					throw new ArgumentOutOfRangeException("orientation");
			}
		}

		/// <summary>
		/// Создаёт линию разделения, в зависимости от заданной ориентации
		/// </summary>
		/// <param name="orientation"></param>
		/// <param name="offset">смещение линии</param>
		/// <param name="bounds">размер панели</param>
		/// <returns></returns>
		private PathFigure CreateLineFigure(Orientation orientation, double offset, Rect bounds)
		{
			const double sign = 0.5;

			switch (orientation)
			{
				case Orientation.Horizontal:
					double x = offset + sign;//отображение линии по середине и растяжением с каждой стороны
					return new PathFigure
					{
						StartPoint = new Point(x, 0),
						Segments = {
							   new LineSegment {
									 Point = new Point(x, bounds.Height)
							   }
						},
					};
				case Orientation.Vertical:
					double y = offset + sign;
					return new PathFigure
					{
						StartPoint = new Point(0, y),
						Segments = {
							   new LineSegment {
									 Point = new Point(bounds.Width, y)
							   }
						},
					};
				default:
					throw new ArgumentOutOfRangeException("orientation");
			}
		}

		/// <summary>
		/// Calculates client offset.
		/// </summary>
		/// <param name="visibleRange"></param>
		/// <returns></returns>
		private Point GetClientOffset(CellRange visibleRange)
		{
			try
			{
				return new Point(-TableDefinition.GetVerticalLineOffset(visibleRange.Column), -TableDefinition.GetHorizontalLineOffset(visibleRange.Row));
			}
			catch (Exception)
			{
				return new Point();
			}
		}

		/// <summary>
		/// Вызывается, когда изменяется значение свойства <see cref="UseSplitters"/>.
		/// </summary>
		private void OnUseSplittersChanged()
		{
			// Turning splitters off resets the pool; turning them on lets the next
			// MeasureSplitters fill it.
			if (!UseSplitters)
				_splittersPool.Reset();

			InvalidateMeasure();
		}

		private void OnPanelDescriptionChanged()
		{
			_fullMeasure = true;
			InvalidateMeasure();
		}

		private void OnScrollViewOffsetChanged()
		{
			_fullMeasure = true;
			InvalidateMeasure();
		}

		/// <summary>
		/// Marks the definition for UpdateSize on the next measure.
		/// </summary>
		private void OnTableDefinitionChanged(object sender, EventArgs eventArgs)
		{
			_definitionDirty = true;
			_fullMeasure = true;
			InvalidateMeasure();
		}

		#region Child Classes

		/// <summary>
		/// Names the four slots of CellControlRectComposition, one per table area.
		/// </summary>
		private enum AreaKind
		{
			Fixed,
			FixedColumns,
			FixedRows,
			Variable,
		}

		/// <summary>
		/// Holds one rectangle per area for an extension control. GetBounds returns the bounds of
		/// the non-empty rectangles only.
		/// </summary>
		private class CellControlRectComposition
		{
			Rect FixedAreaRect;
			Rect FixedColumnsRect;
			Rect FixedRowsRect;
			Rect VariableAreaRect;

			public void Reset()
			{
				FixedAreaRect = Rect.Empty;
				FixedColumnsRect = Rect.Empty;
				FixedRowsRect = Rect.Empty;
				VariableAreaRect = Rect.Empty;
			}

			public Rect GetBounds()
			{
				var rectColl = new[]
					{
						FixedAreaRect,
						FixedColumnsRect,
						FixedRowsRect,
						VariableAreaRect
					}.Enumerate();

				var interestedRects = rectColl.WhereNot(r => r.IsEmpty);

				return interestedRects.CalcBounds();
			}

			public void SetRect(AreaKind areaKind, Rect rect)
			{
				switch (areaKind)
				{
					case AreaKind.Fixed:
						FixedAreaRect = rect;
						break;
					case AreaKind.FixedColumns:
						FixedColumnsRect = rect;
						break;
					case AreaKind.FixedRows:
						FixedRowsRect = rect;
						break;
					case AreaKind.Variable:
						VariableAreaRect = rect;
						break;
				}
			}
		}
		#endregion

		#region Public event

		/// <summary>
		/// Raised when a splitter is pressed; the event args carry that splitter.
		/// </summary>
		public event EventHandler<PivotGridDefinitionResizeEventArgs> DefinitionResize;

		protected virtual void OnDefinitionResize(PivotGridDefinitionResizeEventArgs e)
		{
			var tmp = DefinitionResize;
			if (tmp != null)
				tmp(this, e);
		}

		#endregion

		#region Cell generation

		#region Splitters generation

		/// <summary>
		/// Each pooled splitter gets the press handler and the top z-index once, when created.
		/// </summary>
		private PivotGridSplitter CreateSplitter()
		{
			var splitter = new PivotGridSplitter();
			splitter.MouseLeftButtonDown += SplitterOnMouseLeftButtonDown;
			Canvas.SetZIndex(splitter, SplitterZIndex);
			return splitter;
		}

		private void SplitterOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var splitter = (PivotGridSplitter)sender;
			OnDefinitionResize(new PivotGridDefinitionResizeEventArgs(splitter));
		}

		private void DestroySplitter(PivotGridSplitter splitter)
		{
		}
		#endregion

		#region Cell controls handling
		/// <summary>
		/// Registers the control for per-area bounds computation on the next measure.
		/// </summary>
		protected void AddControl(CellRangeControl cellRangeControl)
		{
			_extensionControls.Add(cellRangeControl);
			InvalidateMeasure();
		}

		/// <summary>
		/// After removal, the control is no longer given bounds in later measures.
		/// </summary>
		protected void RemoveControl(CellRangeControl cellRangeControl)
		{
			_extensionControls.Remove(cellRangeControl);
			InvalidateMeasure();
		}

		#endregion
		#endregion
	}
}
