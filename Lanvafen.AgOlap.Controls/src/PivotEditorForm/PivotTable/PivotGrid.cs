/*
 * Hosts a pivot table made of four template panels and one shared splitter overlay. These are the
 * column headers, row headers, the row-header captions and the data cells. An attached
 * IPivotGridController supplies each panel's layout definition and the scroll views. Column
 * headers scroll horizontally together with the cells, and row headers scroll vertically with
 * them. The grid is built only once both the template parts and a controller exist, so controller
 * assignment and OnApplyTemplate both trigger a build. Dragging a header splitter records which
 * panel started it, moves the overlay splitter over the grid, and on completion writes the new
 * width or height into the header definition and into the matching cells or row-header definition.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using garsaNex.Core;
    using garsaNex.XamlCore;
    using garsaNex.UI.Panels;
    using garsaNex.UI.Panels.TablePanel;


    /// <summary>
    /// Pivot grid control that can be used to do sophisticated data aggregation.
    /// </summary>
    public class PivotGrid : Control {

        /// <summary>
        /// Flags selecting which panels a build or reset touches. All is 7, the bitwise union of
        /// the three single areas.
        /// </summary>
        [Flags]
        protected enum BuildArea {
            RowsHeader    = 1,
            ColumnsHeader = 2,
            Data          = 4,
            All           = Data | RowsHeader | ColumnsHeader
        }

        /// <summary>
        /// Template parts looked up by name in OnApplyTemplate; they stay null until the template
        /// is applied.
        /// </summary>
        protected PivotGridCellsPanel _cellsPanel;
        protected PivotGridPanel _columnsPanel;
        ScrollBar _horizontalScrollBar;
        IPivotGridController _pivotGridController;
        /// <summary>
        /// Set by the three DefinitionResize handlers and read in SplitterOnResizeCompleted, so the
        /// completion logic knows which panel's definitions to update.
        /// </summary>
        PanelKind _resizeSplitterPanel;
        PivotGridPanel _rowHeadersPanel;
        protected PivotGridPanel _rowsPanel;
        PivotGridSplitter _splitter;
        ScrollBar _verticalScrollBar;
        Grid _pivotHost;

        #region Static & Constant Members

        #region private enum PanelKind

        /// <summary>
        /// Identifies the panel whose splitter started the current resize. Cells is never assigned
        /// by the handlers shown here, so it reaches the throwing default in
        /// SplitterOnResizeCompleted.
        /// </summary>
        enum PanelKind {
            ColumnsMember,
            RowsMember,
            RowsMemberHeader,
            Cells
        }

        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PivotGrid"/> class.
        /// </summary>
        public PivotGrid() {
            // Makes the control look up its default template by its own type.
            DefaultStyleKey = typeof (PivotGrid);
        }


        #region Properties and Indexers

        /// <summary>
        /// Gets or sets the pivot grid controller.
        /// </summary>
        /// <value>The pivot grid controller.</value>
        public IPivotGridController PivotGridController {
            get { return _pivotGridController; }
            set {
                // Assigning the same instance again returns here, so neither the detach nor the
                // attach hook runs and the grid is not rebuilt.
                if (ReferenceEquals(_pivotGridController, value)) {
                    return;
                }
                if (_pivotGridController != null) {
                    OnControllerDetached(_pivotGridController);
                }
                // Detach runs against the old controller before the field changes; attach runs
                // with the new one. Setting null therefore only detaches.
                _pivotGridController = value;
                if (_pivotGridController != null) {
                    OnControllerAttached(_pivotGridController);
                }
            }
        }

        #endregion

        public void MakeVisibleDataCellRange(CellRange cellRange) {
        }

        /// <summary>
        /// Kept here as well as in the panels, so values assigned before the template is applied
        /// can be pushed to the panels once they exist.
        /// </summary>
        Range<int> _fixedColumnRange;
        Range<int> _fixedRowRange;

        /// <summary>
        /// Forwards the range at once to the cells and column-header panels when present.
        /// BuildPivotGrid re-applies it after each rebuild.
        /// </summary>
        public Range<int> FixedColumnRange {
            get => _fixedColumnRange;
            set {
                _fixedColumnRange = value;
                if (_cellsPanel != null) {
                    _cellsPanel.FixedColumnRange = _fixedColumnRange;
                }
                if (_columnsPanel != null) {
                    _columnsPanel.FixedColumnRange = _fixedColumnRange;
                }
            }
        }
        /// <summary>
        /// Stores the range, pushes it to whichever panels already exist, and is re-applied to the
        /// cells and row panels by BuildPivotGrid.
        /// </summary>
        public Range<int> FixedRowRange {
            get => _fixedRowRange;
            set {
                _fixedRowRange = value;
                if (_cellsPanel != null) {
                    _cellsPanel.FixedRowRange = _fixedRowRange;
                }
                if (_columnsPanel != null) {
                    _rowsPanel.FixedRowRange = _fixedRowRange;
                }
            }
        }

        #region Overridden Members

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // The template must provide each of these named parts with the cast types. The
            // following lines dereference the panels and the splitter directly.
            _pivotHost = (Grid)GetTemplateChild("pivotHost");
            _columnsPanel = (PivotGridPanel) GetTemplateChild("_columnsPanel");
            _rowsPanel = (PivotGridPanel) GetTemplateChild("_rowsPanel");
            _rowHeadersPanel = (PivotGridPanel) GetTemplateChild("_rowHeadersPanel");
            _cellsPanel = (PivotGridCellsPanel) GetTemplateChild("_cellsPanel");
            // Turns on splitters in the three header panels, whose DefinitionResize events are the
            // entry points of a resize.
            _columnsPanel.UseSplitters = true;
            _rowsPanel.UseSplitters = true;
            _rowHeadersPanel.UseSplitters = true;
            _columnsPanel.DefinitionResize += ColumnsPanelOnDefinitionResize;
            _rowsPanel.DefinitionResize += RowsPanelOnDefinitionResize;
            _rowHeadersPanel.DefinitionResize += RowHeadersPanelOnDefinitionResize;
            _verticalScrollBar = (ScrollBar) GetTemplateChild("_verticalScrollBar");
            _horizontalScrollBar = (ScrollBar) GetTemplateChild("_horizontalScrollBar");
            _splitter = (PivotGridSplitter) GetTemplateChild("_splitter");
            // Completion is handled once here for all panels; _resizeSplitterPanel tells which
            // panel began the drag.
            _splitter.ResizeCompleted += SplitterOnResizeCompleted;
            // Aligns the overlay splitter to its current orientation before the first build.
            UpdateSplitter();
            BuildPivotGrid();
        }

        /// <summary>
        /// Rebuilds all areas. Before the template is applied the panels are null, so the build
        /// returns at once and OnApplyTemplate builds later.
        /// </summary>
        protected virtual void OnControllerAttached(IPivotGridController pivotGridController) {
            BuildPivotGrid();
        }

        protected virtual void OnControllerDetached(IPivotGridController pivotGridController) {
        }

        #endregion

        #region Members

        /// <summary>
        /// Does nothing until the template parts are present. It clears the requested areas, stops
        /// there if no controller is set, and otherwise gives each requested panel its definition
        /// and scroll views. For example, passing ColumnsHeader | Data (6) rebuilds the column
        /// headers and cells but leaves the row panels as they were.
        /// </summary>
        protected virtual void BuildPivotGrid(BuildArea areaKind = BuildArea.All) {
            if (_columnsPanel == null
                || _rowsPanel == null
                || _cellsPanel == null
                || _verticalScrollBar == null
                || _horizontalScrollBar == null) {
                return;
            }
            // Clearing happens before the controller check, so detaching a controller and
            // rebuilding leaves the chosen panels without a description.
            ResetPivotGrid(areaKind);
            if (_pivotGridController == null) {
                return;
            }
            _pivotGridController.ScrollController.AttachScrollBars(_horizontalScrollBar, _verticalScrollBar);
            if (areaKind.HasFlag(BuildArea.ColumnsHeader)) {
                _columnsPanel.PanelDescription = _pivotGridController.ColumnMembersDefinition;
                // Column headers share the controller's horizontal scroll view with the cells but
                // get a vertical view that cannot scroll, so they stay pinned at the top.
                _columnsPanel.SetScrollView(_pivotGridController.ScrollController.HorizontalScrollView,
                                            new OrientedScrollView(Orientation.Vertical) {CanScroll = false});
            }
            if (areaKind.HasFlag(BuildArea.RowsHeader)) {
                _rowsPanel.PanelDescription = _pivotGridController.RowMembersDefinition;
                _rowHeadersPanel.PanelDescription = _pivotGridController.RowMemberHeaderDefinition;
                // Row-member captions get two non-scrolling views. The row panel below shares only
                // the vertical scroll view, so rows track the cells vertically but not
                // horizontally.
                _rowHeadersPanel.SetScrollView(new OrientedScrollView(Orientation.Horizontal) {CanScroll = false},
                                               new OrientedScrollView(Orientation.Vertical) {CanScroll = false});
                _rowsPanel.SetScrollView(new OrientedScrollView(Orientation.Horizontal) {CanScroll = false},
                                         _pivotGridController.ScrollController.VerticalScrollView);
            }
            if (areaKind.HasFlag(BuildArea.Data)) {
                _cellsPanel.PanelDescription = _pivotGridController.CellsDefinition;
                _cellsPanel.SetScrollView(_pivotGridController.ScrollController.HorizontalScrollView,
                                          _pivotGridController.ScrollController.VerticalScrollView);
            }
            
            // The fixed ranges are pushed again after every build, whatever areaKind was, so the
            // panels keep the values set through the properties.
            _cellsPanel.FixedColumnRange = _fixedColumnRange;
            _cellsPanel.FixedRowRange = _fixedRowRange;
            _columnsPanel.FixedColumnRange = _fixedColumnRange;
            _rowsPanel.FixedRowRange = _fixedRowRange;
        }

        /// <summary>
        /// Positions the single overlay splitter to act for a header splitter. It copies
        /// orientation and definition index, then sets BaseOffset to the gap between the two
        /// host-relative locations along the drag axis. For example, a vertical header splitter at
        /// X=120 with the overlay at X=20 gives BaseOffset (100, 0).
        /// </summary>
        void PrepareSplitter(PivotGridSplitter headerSplitter) {
            _splitter.Orientation = headerSplitter.Orientation;
            _splitter.DefinitionIndex = headerSplitter.DefinitionIndex;
            UpdateSplitter();
            Point headerSplitterPoint = headerSplitter.GetHostRelativeLocation();
            Point cellSplitterPoint = _splitter.GetHostRelativeLocation();
            switch (_splitter.Orientation) {
                case Orientation.Vertical:
                    _splitter.BaseOffset = new Point(-cellSplitterPoint.X + headerSplitterPoint.X, 0);
                    break;
                case Orientation.Horizontal:
                    _splitter.BaseOffset = new Point(0, -cellSplitterPoint.Y + headerSplitterPoint.Y);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Clears the panel descriptions for the areas chosen by the flags. It runs only after
        /// BuildPivotGrid has checked that the panels it touches are non-null.
        /// </summary>
        void ResetPivotGrid(BuildArea areaKind = BuildArea.All) {
            if (areaKind.HasFlag(BuildArea.ColumnsHeader)) {
                _columnsPanel.PanelDescription = null;
            }
            if (areaKind.HasFlag(BuildArea.RowsHeader)) {
                _rowsPanel.PanelDescription = null;
                _rowHeadersPanel.PanelDescription = null;
            }
            if (areaKind.HasFlag(BuildArea.Data)) {
                _cellsPanel.PanelDescription = null;
            }
        }

        /// <summary>
        /// A vertical splitter is a left-aligned line stretched over the full height; a horizontal
        /// one is a top-aligned line stretched over the full width. Any other orientation throws.
        /// </summary>
        void UpdateSplitter() {
            switch (_splitter.Orientation) {
                case Orientation.Vertical:
                    _splitter.HorizontalAlignment = HorizontalAlignment.Left;
                    _splitter.VerticalAlignment = VerticalAlignment.Stretch;
                    break;
                case Orientation.Horizontal:
                    _splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                    _splitter.VerticalAlignment = VerticalAlignment.Top;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        /// <summary>
        /// Starts a resize from the column headers. A horizontal splitter changes a header row's
        /// height, and its clip is the columns panel's variable area. A vertical splitter changes a
        /// column's width, and its clip also extends down over the cells' variable area, so the
        /// guide line spans the data as well.
        /// </summary>
        void ColumnsPanelOnDefinitionResize(object sender, PivotGridDefinitionResizeEventArgs e) {
            _resizeSplitterPanel = PanelKind.ColumnsMember;
            double resizeDelta;
            if (e.Splitter.Orientation == Orientation.Horizontal) {
                float height =
                    PivotGridController.ColumnMembersDefinition.TableDefinition.GetRowHeight(e.Splitter.DefinitionIndex);
                // Together with SplitterOnResizeCompleted, which adds the final delta to the size,
                // this value corresponds to a size of 4. For example, a height of 30 gives -26,
                // and 30 + (-26) leaves 4.
                resizeDelta = -(height - 4f);
                // Converts the panel's origin into its parent panel's coordinates, so the clip
                // rectangle sits where the columns panel is drawn.
                Point topLeft =
                    _columnsPanel.TransformToVisual(_columnsPanel.FindVisualParent<Panel>()).Transform(new Point(0, 0));
                _splitter.Clip = new RectangleGeometry {Rect = _columnsPanel.VariableAreaBounds.Offset(topLeft)};
            } else {
                float width =
                    PivotGridController.ColumnMembersDefinition.TableDefinition.GetColumnWidth(e.Splitter.DefinitionIndex);
                resizeDelta = -(width - 4f);
                _splitter.Clip = new RectangleGeometry {
                    Rect = new Rect(0, 0,
                                    _columnsPanel.VariableAreaBounds.Width,
                                    _columnsPanel.VariableAreaBounds.Height + _cellsPanel.VariableAreaBounds.Height)
                };
            }
            PrepareSplitter(e.Splitter);
            // PrepareSplitter runs after the clip is set and before StartResizing, so the overlay
            // already has the header splitter's orientation, index and offset when the drag
            // begins.
            _splitter.StartResizing(resizeDelta, double.PositiveInfinity);
        }

        /// <summary>
        /// Starts a resize from the row headers. A vertical splitter changes a row-member column's
        /// width, with a clip spanning the whole control width and both row panels' height,
        /// starting at the row-header panel's top. A horizontal splitter changes a row's height,
        /// with a clip running across the rows and the cells.
        /// </summary>
        void RowsPanelOnDefinitionResize(object sender, PivotGridDefinitionResizeEventArgs e) {
            _resizeSplitterPanel = PanelKind.RowsMember;
            double resizeDelta;
            if (e.Splitter.Orientation == Orientation.Vertical) {
                float width =
                    PivotGridController.RowMembersDefinition.TableDefinition.GetColumnWidth(e.Splitter.DefinitionIndex);
                resizeDelta = -(width - 4f);
                // The Y offset of the row-header panel inside the template's host grid, so the
                // clip begins at the caption row rather than at the top of the control.
                double top = _rowHeadersPanel.TransformToVisual(_pivotHost).Transform(new Point(0, 0)).Y;
                _splitter.Clip = new RectangleGeometry {
                    Rect = new Rect(0, top,
                                    ActualWidth,
                                    _rowHeadersPanel.ActualHeight + _rowsPanel.ActualHeight)
                };
            } else {
                float height =
                    PivotGridController.RowMembersDefinition.TableDefinition.GetRowHeight(e.Splitter.DefinitionIndex);
                resizeDelta = -(height - 4f);
                _splitter.Clip = new RectangleGeometry {
                    Rect = new Rect(0, 0,
                                    _rowsPanel.VariableAreaBounds.Width + _cellsPanel.VariableAreaBounds.Width,
                                    _rowsPanel.VariableAreaBounds.Height)
                };
            }
            PrepareSplitter(e.Splitter);
            _splitter.StartResizing(resizeDelta, double.PositiveInfinity);
        }

        /// <summary>
        /// Row-header captions share the row-member column widths, so the width is read from
        /// RowMembersDefinition.
        /// </summary>
        void RowHeadersPanelOnDefinitionResize(object sender, PivotGridDefinitionResizeEventArgs e) {
            _resizeSplitterPanel = PanelKind.RowsMemberHeader;
            double resizeDelta;
            if (e.Splitter.Orientation == Orientation.Vertical) {
                float width =
                    PivotGridController.RowMembersDefinition.TableDefinition.GetColumnWidth(e.Splitter.DefinitionIndex);
                resizeDelta = -(width - 4f);
                double top = _rowHeadersPanel.TransformToVisual(_pivotHost).Transform(new Point(0, 0)).Y;
                _splitter.Clip = new RectangleGeometry {
                    Rect = new Rect(0, top,
                                    ActualWidth,
                                    _rowHeadersPanel.ActualHeight + _rowsPanel.ActualHeight)
                };
            } else {
                // A horizontal splitter in the caption panel starts no resize, so
                // _resizeSplitterPanel is already RowsMemberHeader but nothing else changes.
                return;
            }
            PrepareSplitter(e.Splitter);
            _splitter.StartResizing(resizeDelta, double.PositiveInfinity);
        }

        /// <summary>
        /// Applies the finished drag. It picks the header definition from the panel recorded at
        /// start, adds e.Delta to the current width or height, and writes the result back. It
        /// mirrors the new size into the definition that must stay aligned, then requests a new
        /// measure pass.
        /// </summary>
        void SplitterOnResizeCompleted(object sender, PivotGridSplitterResizeCompletedEventArgs e) {
            // True while Ctrl is held. In that case the one-argument SetColumnWidth and
            // SetRowHeight overloads are called instead of the index-based ones.
            bool isFixed = !((Keyboard.Modifiers & ModifierKeys.Control) == 0);
            TableDefinitionView tableDefinitionView;
            switch (_resizeSplitterPanel) {
                case PanelKind.ColumnsMember:
                    tableDefinitionView = PivotGridController.ColumnMembersDefinition.TableDefinition;
                    break;
                case PanelKind.RowsMember:
                    tableDefinitionView = PivotGridController.RowMembersDefinition.TableDefinition;
                    break;
                case PanelKind.RowsMemberHeader:
                    // Caption resizes also take their widths from the row-member definition,
                    // matching how RowHeadersPanelOnDefinitionResize read the starting width.
                    tableDefinitionView = PivotGridController.RowMembersDefinition.TableDefinition;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            switch (_splitter.Orientation) {
                case Orientation.Vertical:
                    int columnIndex = _splitter.DefinitionIndex;
                    float columnWidth = tableDefinitionView.GetColumnWidth(columnIndex);
                    // Example: a column 80 wide dragged with e.Delta of -20 becomes 60.
                    var newWidth = (float) (columnWidth + e.Delta);
                    if(isFixed){
                        tableDefinitionView.SetColumnWidth(newWidth);
                    }
                    else{
                        tableDefinitionView.SetColumnWidth(columnIndex, newWidth);
                    }
                    // Column-header widths are copied to the cells definition so data columns stay
                    // under their headers. Row-member widths go to the caption definition instead,
                    // keeping captions aligned with the row columns.
                    if (_resizeSplitterPanel == PanelKind.ColumnsMember) {
                        if (isFixed) {
                            PivotGridController.CellsDefinition.TableDefinition.SetColumnWidth(newWidth);
                        } else {
                            PivotGridController.CellsDefinition.TableDefinition.SetColumnWidth(columnIndex, newWidth);
                        }
                    }
                    else {
                        if (isFixed) {
                            PivotGridController.RowMemberHeaderDefinition.TableDefinition.SetColumnWidth(newWidth);
                        } else {
                            PivotGridController.RowMemberHeaderDefinition.TableDefinition.SetColumnWidth(columnIndex, newWidth);
                        }
                    }
                    break;
                case Orientation.Horizontal:
                    // Height changes started from the caption panel are ignored here, consistent
                    // with that handler never starting a horizontal resize.
                    if (_resizeSplitterPanel != PanelKind.RowsMemberHeader) {
                        int rowIndex = _splitter.DefinitionIndex;
                        float rowHeight = tableDefinitionView.GetRowHeight(rowIndex);
                        var newHeight = (float) (rowHeight + e.Delta);
                        if (isFixed) {
                            tableDefinitionView.SetRowHeight(newHeight);
                        }
                        else {
                            tableDefinitionView.SetRowHeight(rowIndex, newHeight);
                        }
                        // Only row-member height changes are mirrored into the cells;
                        // column-header row heights change in the header definition alone.
                        if (_resizeSplitterPanel == PanelKind.RowsMember) {
                            if (isFixed) {
                                PivotGridController.CellsDefinition.TableDefinition.SetRowHeight(newHeight);
                            }
                            else {
                                PivotGridController.CellsDefinition.TableDefinition.SetRowHeight(rowIndex, newHeight);
                            }
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Definitions changed without the panels being rebuilt, so a new measure pass is
            // requested to lay out the new sizes.
            InvalidateMeasure();
        }
    }
}
