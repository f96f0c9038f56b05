/*
 * A WPF control that places FrameworkElements into a grid of columns and rows computed by a Table
 * model, scrolls them through offset properties, and draws grid lines only for the columns and
 * rows currently in the viewport. ColumnCount, RowCount and template application rebuild the Table
 * through UpdateTable, which runs UpdateViewport and then UpdateSize. Offset and viewport changes
 * go through UpdateViewport alone, which shifts the host and diffs the visible index ranges to
 * take lines from, or return them to, a pool. Width and height changes mark the size dirty, and
 * SuspendSizeUpdate/ResumeSizeUpdate can batch them into one recomputation.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

#endregion

namespace garsaNex.UI.TableGrid
{
    public class TableControl : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty GridLinesBrushProperty = DependencyPropertyManager.Register(
            "GridLinesBrush",
            typeof(Brush),
            typeof(TableControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ColumnCountProperty = DependencyPropertyManager.Register(
            "ColumnCount",
            typeof(int),
            typeof(TableControl),
            new PropertyMetadata(
                1,
                DP.Callback((TableControl t) => t.UpdateTable())));

        public static readonly DependencyProperty RowCountProperty = DependencyPropertyManager.Register(
            "RowCount",
            typeof(int),
            typeof(TableControl),
            new PropertyMetadata(
                1,
                DP.Callback((TableControl t) => t.UpdateTable())));

        public static readonly DependencyProperty ViewportHeightProperty = DependencyPropertyManager.Register(
            "ViewportHeight",
            typeof(double),
            typeof(TableControl),
            new PropertyMetadata(
                0.0d,
                DP.Callback((TableControl t) => t.OnViewportChanged())));

        public static readonly DependencyProperty ViewportWidthProperty = DependencyPropertyManager.Register(
            "ViewportWidth",
            typeof(double),
            typeof(TableControl),
            new PropertyMetadata(
                0.0d,
                DP.Callback((TableControl t) => t.OnViewportChanged())));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyPropertyManager.Register(
            "HorizontalOffset",
            typeof(double),
            typeof(TableControl),
            new PropertyMetadata(
                0.0d,
                DP.Callback((TableControl t) => t.OnViewportChanged())));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyPropertyManager.Register(
            "VerticalOffset",
            typeof(double),
            typeof(TableControl),
            new PropertyMetadata(
                0.0d,
                DP.Callback((TableControl t) => t.OnViewportChanged())));

        /// <summary>
        /// Every cell ever set, in insertion order; entries are never removed, and OnApplyTemplate
        /// replays them into the host.
        /// </summary>
        private readonly List<CellRange> _cells = new List<CellRange>();
        /// <summary>
        /// Maps a visible row index to the pooled line drawn for it; row 0 never has an entry.
        /// </summary>
        private readonly Dictionary<int, Line> _horizontalLines = new Dictionary<int, Line>();

        /// <summary>
        /// Its X tracks HorizontalOffset, cancelling the host's horizontal shift so horizontal
        /// lines keep spanning the viewport; the fixed Y of 0.5 adds a half-unit shift to their
        /// rounded positions.
        /// </summary>
        private readonly TranslateTransform _horizontalOffsetTransform = new TranslateTransform
                                                                             {
                                                                                 Y = 0.5
                                                                             };

        /// <summary>
        /// Moves the whole host by the negative offsets, which is how scrolling is done.
        /// </summary>
        private readonly TranslateTransform _hostTransform = new TranslateTransform();

        /// <summary>
        /// Maps a visible column index to its pooled line; column 0 never has an entry.
        /// </summary>
        private readonly Dictionary<int, Line> _verticalLines = new Dictionary<int, Line>();

        /// <summary>
        /// The vertical counterpart: Y tracks VerticalOffset, and X adds the half-unit shift.
        /// </summary>
        private readonly TranslateTransform _verticalOffsetTransform = new TranslateTransform
                                                                           {
                                                                               X = 0.5
                                                                           };

        private PanelUIElementPool<ContentPresenter> _cellPresenterPool;
        private Grid _host;
        private List<int> _visibleColumns = new List<int>();
        /// <summary>
        /// (-1, -1) means nothing has been visible yet; DistinctDefinitions adds no indices for a
        /// range with a negative bound.
        /// </summary>
        private Range<int> _visibleColumnsRange = new Range<int>(-1, -1);
        private List<int> _visibleRows = new List<int>();
        private Range<int> _visibleRowsRange = new Range<int>(-1, -1);

        /// <summary>
        /// Set when a width, height or count changed and cleared at the end of an unsuspended
        /// UpdateSize.
        /// </summary>
        private bool _isSizeDirty;
        private PanelUIElementPool<Line> _linesPool;
        private bool _suspendSizeUpdate;
        private Table _table;

        public TableControl()
        {
            DefaultStyleKey = typeof(TableControl);
            // Built from the metadata default counts, so a Table exists before any property or
            // template is applied.
            _table = new Table(ColumnCount, RowCount, 80, 24);
        }

        public double ActualTableHeight
        {
            // Reads the model's total height.
            get { return _table.Return(t => t.Height); }
        }

        public double ActualTableWidth
        {
            get { return _table.Return(t => t.Width); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public Brush GridLinesBrush
        {
            get { return (Brush)GetValue(GridLinesBrushProperty); }
            set { SetValue(GridLinesBrushProperty, value); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            set { SetValue(ViewportHeightProperty, value); }
        }

        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            set { SetValue(ViewportWidthProperty, value); }
        }

        public ReadOnlyCollection<int> VisibleColumns
        {
            // Lists every index in the visible range, column 0 included, although column 0 has no
            // line.
            get { return _visibleColumns.AsReadOnly(); }
        }

        public ReadOnlyCollection<int> VisibleRows
        {
            get { return _visibleRows.AsReadOnly(); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast throws if the template part named "host" is present but is not a Grid; when
            // it is missing, layout waits for a later template.
            _host = (Grid)GetTemplateChild("host");

            if (_host != null)
            {
                _host.RenderTransform = _hostTransform;

                // Both pools are bound to the host, and they exist only while a host exists; the
                // line handlers are reached only through UpdateViewport, which returns early
                // without a host.
                _linesPool = new PanelUIElementPool<Line>(_host, CreateLine, l => { });
                _cellPresenterPool = new PanelUIElementPool<ContentPresenter>(_host, CreateCellPresenter, c => { });
                // Adds content that SetCellContent recorded before the template existed.
                _cells.ForEach(c => _host.Children.Add(c.Content));
            }

            UpdateTable();
        }

        /// <summary>
        /// Clears the suspension and applies any change recorded while suspended; the size
        /// notifications are raised even when nothing was pending.
        /// </summary>
        public void ResumeSizeUpdate()
        {
            _suspendSizeUpdate = false;
            UpdateSize();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Content added here is sized and placed only on the next UpdateSize that finds the size
        /// dirty, since this method does not mark it. Repeated calls for one position add separate
        /// entries.
        /// </summary>
        public void SetCellContent(FrameworkElement content, int column, int row, int columnSpan = 1, int rowSpan = 1)
        {
            var cell = new CellRange
                       {
                           Column = column,
                           Row = row,
                           ColumnSpan = columnSpan,
                           RowSpan = rowSpan,
                           Content = content
                       };
            _cells.Add(cell);

            // Before the template is applied there is no host, so the content is only recorded
            // until OnApplyTemplate adds it.
            _host.Do(h => h.Children.Add(content));
        }

        /// <summary>
        /// Marks the size dirty so UpdateSize recomputes the table, cells and lines, or defers that
        /// while suspended.
        /// </summary>
        public void SetColumnWidth(int column, float width)
        {
            _table.SetColumnWidth(column, width);
            _isSizeDirty = true;
            UpdateSize();
        }

        public void SetRowHeight(int row, float height)
        {
            _table.SetRowHeight(row, height);
            _isSizeDirty = true;
            UpdateSize();
        }

        public void SuspendSizeUpdate()
        {
            _suspendSizeUpdate = true;
        }

        /// <summary>
        /// Ignores the available size and always asks for the full table size, so a surrounding
        /// scroll viewer sees the whole extent.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(_table.Width, _table.Height);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaiseOnPropertyChanged(propertyName);
        }

        protected virtual void OnViewportChanged()
        {
            UpdateViewport();
        }

        /// <summary>
        /// Returns lines for columns that left the view and takes new ones for columns that
        /// entered. Every non-zero column in oldColumns must already have a line, or the dictionary
        /// lookup throws.
        /// </summary>
        protected virtual void OnVisibleColumnsChanged(List<int> oldColumns, List<int> newColumns)
        {
            foreach (var column in oldColumns.Where(SkipLineColumn))
            {
                _linesPool.ReleaseElement(_verticalLines[column]);
                _verticalLines.Remove(column);
            }

            foreach (var column in newColumns.Where(SkipLineColumn))
            {
                // New lines get their coordinates only later, when UpdateViewport calls
                // UpdateActualLines.
                _verticalLines[column] = _linesPool.GetElement();
            }
        }

        /// <summary>
        /// Same bookkeeping as the column handler, for horizontal lines keyed by row.
        /// </summary>
        protected virtual void OnVisibleRowsChanged(List<int> oldRows, List<int> newRows)
        {
            foreach (var row in oldRows.Where(SkipLineRow))
            {
                _linesPool.ReleaseElement(_horizontalLines[row]);
                _horizontalLines.Remove(row);
            }

            foreach (var row in newRows.Where(SkipLineRow))
            {
                _horizontalLines[row] = _linesPool.GetElement();
            }
        }

        private ContentPresenter CreateCellPresenter()
        {
            return new ContentPresenter();
        }

        /// <summary>
        /// Stroke is copied from GridLinesBrush when a line is created, so changing the brush later
        /// leaves existing and pooled lines unchanged.
        /// </summary>
        private Line CreateLine()
        {
            var line = new Line
                       {
                           HorizontalAlignment = HorizontalAlignment.Left,
                           VerticalAlignment = VerticalAlignment.Top,
                           Stretch = Stretch.None,
                           Stroke = GridLinesBrush
                       };
            // A z-index of -1 draws lines beneath host children left at the default of 0, such as
            // cell content.
            Canvas.SetZIndex(line, -1);
            return line;
        }

        /// <summary>
        /// Fills oldColumns with indices leaving the view and newColumns with indices entering it,
        /// with inclusive bounds, and returns false only when the ranges are equal. The parameter
        /// names say columns, but rows use it too.
        /// </summary>
        private bool DistinctDefinitions(Range<int> oldRange,
                                         Range<int> newRange,
                                         List<int> oldColumns,
                                         List<int> newColumns)
        {
            if (oldRange.Equals(newRange))
            {
                return false;
            }

            if (oldRange.Intersects(newRange))
            {
                // Example: old 2..5 and new 4..8 give a union of 2..8; 2 and 3 go to oldColumns,
                // 6, 7 and 8 go to newColumns, and 4 and 5, present in both, are skipped.
                var unionRange = Range.Union(oldRange, newRange);

                foreach (var i in unionRange.Range())
                {
                    if (oldRange.ContainsValue(i, RangeCompareOptions.BoundsInclusive) &&
                        !newRange.ContainsValue(i, RangeCompareOptions.BoundsInclusive))
                    {
                        oldColumns.Add(i);
                    }

                    if (newRange.ContainsValue(i, RangeCompareOptions.BoundsInclusive))
                    {
                        if (oldRange.ContainsValue(i, RangeCompareOptions.BoundsInclusive))
                        {
                            continue;
                        }

                        newColumns.Add(i);
                    }
                }
            }
            else
            {
                // For disjoint ranges, everything old leaves and everything new enters. The sign
                // checks keep the initial (-1, -1) range from adding anything.
                if (oldRange.Minimum >= 0 && oldRange.Maximum >= 0)
                {
                    oldColumns.AddRange(oldRange.Range());
                }

                if (newRange.Minimum >= 0 && newRange.Maximum >= 0)
                {
                    newColumns.AddRange(newRange.Range());
                }
            }

            return true;
        }

        private void RaiseOnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True means the column gets a line, so only column 0 goes without a vertical line.
        /// </summary>
        private bool SkipLineColumn(int column)
        {
            return column != 0;
        }

        private bool SkipLineRow(int row)
        {
            return row != 0;
        }

        /// <summary>
        /// Repositions every line in use, both kept and new, from the model's current offsets.
        /// </summary>
        private void UpdateActualLines()
        {
            foreach (var verticalLine in _verticalLines)
            {
                UpdateVerticalLine(verticalLine.Value, _table.GetVerticalLineOffset(verticalLine.Key));
            }

            foreach (var horizontalLine in _horizontalLines)
            {
                UpdateHorizontalLine(horizontalLine.Value, _table.GetHorizontalLineOffset(horizontalLine.Key));
            }
        }

        /// <summary>
        /// Left and Top alignment keep layout at the host's origin, so the render transform alone
        /// places the cell. Example: bounds at Left 160 and Top 48, sized 80 by 24, give an 80 by
        /// 24 element moved 160 right and 48 down.
        /// </summary>
        private void UpdateCell(CellRange cell)
        {
            var content = cell.Content;

            content.HorizontalAlignment = HorizontalAlignment.Left;
            content.VerticalAlignment = VerticalAlignment.Top;

            var bounds = _table.GetCellBounds(cell.Column, cell.Row, cell.ColumnSpan, cell.RowSpan);

            content.Width = bounds.Width;
            content.Height = bounds.Height;

            content.RenderTransform = new TranslateTransform
                                      {
                                          X = bounds.Left,
                                          Y = bounds.Top
                                      };
        }

        private void UpdateCells()
        {
            foreach (var cell in _cells)
            {
                UpdateCell(cell);
            }
        }

        private void UpdateHorizontalLine(Line horizontalLine, float offset)
        {
            // Rounding to whole units puts the line on an exact coordinate before the shared
            // half-unit shift; for example, 47.6 becomes 48 and is drawn at 48.5.
            var correctOffset = Math.Round(offset);

            horizontalLine.X1 = 0;
            // The line spans only the viewport width, and the shared transform moves it back by
            // HorizontalOffset so that it stays in view when scrolled sideways.
            horizontalLine.X2 = ViewportWidth;
            horizontalLine.Y1 = correctOffset;
            horizontalLine.Y2 = correctOffset;

            horizontalLine.RenderTransform = _horizontalOffsetTransform;
        }

        private void UpdateSize()
        {
            // While suspended, the change is only recorded; ResumeSizeUpdate applies it later.
            if (_suspendSizeUpdate)
            {
                _isSizeDirty = true;
                return;
            }

            // Table size, cells and lines are recomputed only when a width or height changed since
            // the last update. The two size notifications are raised on every call.
            if (_isSizeDirty)
            {
                _table.UpdateSize();
                // Lets MeasureOverride report the new table size.
                InvalidateMeasure();

                // Cells and lines are placed after the next layout pass rather than immediately.
                this.InvokeOnLayoutUpdate(() =>
                                          {
                                              UpdateCells();
                                              UpdateActualLines();
                                          });
            }

            RaiseOnPropertyChanged("ActualTableWidth");
            RaiseOnPropertyChanged("ActualTableHeight");

            _isSizeDirty = false;
        }

        /// <summary>
        /// Building a new Table discards every width and height set through SetColumnWidth and
        /// SetRowHeight. This runs on every ColumnCount or RowCount change and on template
        /// application, and then lays out the visible lines, the cells and the size anew.
        /// </summary>
        private void UpdateTable()
        {
            // Ends with the size marked dirty, so the rebuilt table is measured and laid out even
            // if no width or height was set.
            _table = new Table(ColumnCount, RowCount, 80, 24);
            _isSizeDirty = true;
            UpdateViewport();
            UpdateSize();
        }

        /// <summary>
        /// The vertical counterpart of UpdateHorizontalLine: rounded X, a height of ViewportHeight,
        /// and the shared transform that cancels the vertical scroll.
        /// </summary>
        private void UpdateVerticalLine(Line verticalLine, float offset)
        {
            var correctOffset = Math.Round(offset);

            verticalLine.X1 = correctOffset;
            verticalLine.X2 = correctOffset;
            verticalLine.Y1 = 0;
            verticalLine.Y2 = ViewportHeight;

            verticalLine.RenderTransform = _verticalOffsetTransform;
        }

        private void UpdateViewport()
        {
            // Without a host there are no pools or lines to manage; OnApplyTemplate calls this
            // again through UpdateTable once a host exists.
            if (_host == null)
            {
                return;
            }

            _hostTransform.X = -HorizontalOffset;
            _hostTransform.Y = -VerticalOffset;

            _verticalOffsetTransform.Y = VerticalOffset;
            _horizontalOffsetTransform.X = HorizontalOffset;

            // The model turns the scrolled position and viewport extent into the inclusive index
            // range that should be visible.
            var visibleColumnsRange = _table.GetColumnsRange((float)HorizontalOffset, (float)ViewportWidth);
            var visibleRowsRange = _table.GetRowsRange((float)VerticalOffset, (float)ViewportHeight);

            var oldVisibleColumns = new List<int>();
            var newVisibleColumns = new List<int>();
            bool changed = false;

            if (DistinctDefinitions(
                _visibleColumnsRange,
                visibleColumnsRange,
                oldVisibleColumns,
                newVisibleColumns))
            {
                OnVisibleColumnsChanged(oldVisibleColumns, newVisibleColumns);

                _visibleColumnsRange = visibleColumnsRange;
                // The list is rebuilt from the new range only after the line handler has run with
                // the diff lists.
                _visibleColumns = new List<int>(_visibleColumnsRange.Range());
                changed = true;
            }

            var oldVisibleRows = new List<int>();
            var newVisibleRows = new List<int>();

            if (DistinctDefinitions(
                _visibleRowsRange,
                visibleRowsRange,
                oldVisibleRows,
                newVisibleRows))
            {
                OnVisibleRowsChanged(oldVisibleRows, newVisibleRows);

                _visibleRowsRange = visibleRowsRange;
                _visibleRows = new List<int>(_visibleRowsRange.Range());
                changed = true;
            }

            // Lines are repositioned only when a visible range changed, not on every offset
            // change.
            if (changed)
            {
                UpdateActualLines();
            }
        }

        /// <summary>
        /// Mutable record of one placement: the starting column and row, how many columns and rows
        /// it spans, and the element shown there.
        /// </summary>
        private class CellRange
        {
            public int Column;
            public int ColumnSpan;
            public FrameworkElement Content;
            public int Row;
            public int RowSpan;
        }
    }
}
