/*
 * Editable pivot grid that turns keyboard, mouse and clipboard actions into cell edits and reports
 * them through events instead of writing data itself. Focus and selection are linked: setting
 * FocusRange rebuilds Selection as the rectangle between the focus and an anchor cell, and setting
 * Selection pushes it to the cells panel and refreshes header highlighting. Edits follow a fixed
 * order: new text goes into a cell range's LocalValue, ValidateTextChange handlers judge it, and
 * only valid changes go out in TextChanged, while reverted cells go out in ChangesCanceled. Axis
 * data, counts and cell ranges are all read from the attached controller's cell set, and frozen
 * column and row ranges are recomputed whenever that data is built or initialized.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Lanvafen.AgOlap.Controls.General;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
    using Lanvafen.Olap.Mdx;
    using Lanvafen.AgOlap.Utils;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Core.Interfaces;
    using garsaNex.Core;
    using garsaNex.Core.Monads;
    using garsaNex.XamlCore;
    using garsaNex.UI;
    using garsaNex.UI.Panels;
    using garsaNex.UI.Panels.TablePanel;
    using garsaNex.UI.Panels.TablePanel.Structures;
    using garsaNex.Core.Extensions;
    using Localization = Lanvafen.AgOlap.Localization;
    using TextChangedEventArgs = Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update.TextChangedEventArgs;

    /// <summary>
    ///     Grid for PivotEditorControl.
    /// </summary>
    public class PivotEditorGrid : PivotGrid
    {
        /// <summary>
        /// Anchor of a Shift or drag range selection; the selection is the rectangle between it and
        /// FocusRange, and null makes the focus its own anchor.
        /// </summary>
        private ICellRange _expandSelectionStartRange;
        /// <summary>
        /// Backing field of FocusRange; writes go through the property so focus change handling
        /// runs.
        /// </summary>
        private ICellRange _focusRange;
        private bool _isReadonly;
        /// <summary>
        /// Element that received the last right button press; a right-button release raises a
        /// context event only when it lands on this same element.
        /// </summary>
        private UIElement _mouseEventElement;
        /// <summary>
        /// Set when the focused cell had no control or was not fully inside the panel's client box;
        /// OnLayoutUpdated then retries UpdateFocusedCell once after the next layout pass.
        /// </summary>
        private bool _queryUpdateFocus;
        /// <summary>
        /// True while the left button is captured for drag selection, from OnMouseLeftButtonDown
        /// until OnMouseLeftButtonUp.
        /// </summary>
        private bool _selecting;
        private ICellRange _selection;
        /// <summary>
        /// Unique names whose last matching axis position ends the frozen area; null leaves
        /// FixedColumnRange and FixedRowRange as they are.
        /// </summary>
        private string _fixedColumnMemberUniqueName;
        private string _fixedRowMemberUniqueName;

        #region Events

        public event EventHandler CellsPanelRightClick;

        /// <summary>
        /// Carries the cell data whose local edits were reverted.
        /// </summary>
        public event EventHandler<ChangesCanceledEventArgs> ChangesCanceled;

        public event EventHandler<HierarchyHeaderEventArgs> HeaderPanelRightClick;

        internal event EventHandler IsReadonlyChanged;

        public event EventHandler<MemberEventArgs> MemberPanelRightClick;

        public event EventHandler<PropertyHeaderEventArgs> PropertyHeaderRightClick;

        /// <summary>
        /// Carries the cell changes that passed validation, or the cells that Delete set to zero.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Raised before edits are applied so handlers can mark each CellValidation invalid; the
        /// grid reads IsValid after the handlers return.
        /// </summary>
        public event EventHandler<ValidateTextChangeEventArgs> ValidateTextChange;

        #endregion

        public PivotEditorGrid()
        {
            // Layout updates drive the deferred focus retry flagged by _queryUpdateFocus.
            LayoutUpdated += OnLayoutUpdated;
        }

        #region Properties

        /// <summary>
        ///     Gets current <see cref="CellSetData">cell set</see>.
        /// </summary>
        protected CellSetData CellSet
        {
            // Null when no editor controller is attached or it holds no data, so the counts below
            // fall back to 0.
            get { return Monads.Return(Controller, c => c.CellSetData); }
        }

        protected internal AxisData ColumnAxisData
        {
            // Axis 0 of the cell set is the column axis; RowAxisData reads axis 1.
            get { return GetAxisData(0); }
        }

        public int ColumnCount
        {
            // Zero when no cell set or column axis is present.
            get { return Monads.Return(ColumnAxisData, a => a.Positions.Count, 0); }
        }

        public IAdomdAsyncCommentManager CommentManager { get; set; }

        protected PivotEditorFormGridController Controller
        {
            get { return Monads.As<PivotEditorFormGridController>(PivotGridController); }
        }

        protected ICellRange FocusRange
        {
            get { return _focusRange; }
            set
            {
                // Equal ranges return early, so reassigning the same cell raises no
                // FocusRangeChanged and does not rebuild the selection.
                if (CellRangeUtils.AreEqual(_focusRange, value))
                {
                    return;
                }
                _focusRange = value;
                OnFocusRangeChanged();
            }
        }

        public PivotEditorGridCellControl FocusedCell
        {
            // Null when there is no focus or no realized cell control covers the focused range.
            get { return Monads.Return(FocusRange, FindDataCell, (PivotEditorGridCellControl)null); }
        }

        public bool IsReadonly
        {
            get { return _isReadonly; }
            set
            {
                // No equality check: every assignment raises IsReadonlyChanged.
                _isReadonly = value;

                OnIsReadonlyChanged();
            }
        }

        internal protected AxisData RowAxisData
        {
            get { return GetAxisData(1); }
        }

        public int RowCount
        {
            get { return Monads.Return(RowAxisData, a => a.Positions.Count, 0); }
        }

        public ICellRange Selection
        {
            get { return _selection; }
            set
            {
                // Each assignment pushes the range to the cells panel and refreshes header
                // highlighting, even when the value is unchanged.
                _selection = value;
                OnSelectionChanged();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating the <see cref="MemberData.UniqueName">unique name</see> of MemberData object
        ///     that has to be displayed last in the column headers area.
        ///     Affects <see cref="FixedColumnRange"/>.
        /// </summary>
        public string FixedColumnMemberUniqueName
        {
            get { return _fixedColumnMemberUniqueName; }
            set
            {
                _fixedColumnMemberUniqueName = value;
                // UpdateFixedArea returns at once without a cell set, so a name set before data
                // arrives takes effect on controller initialization or the next build.
                UpdateFixedArea();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating the <see cref="MemberData.UniqueName">unique name</see> of MemberData object
        ///     that has to be displayed last in the row headers area.
        ///     Affects <see cref="FixedRowRange"/>.
        /// </summary>
        public string FixedRowMemberUniqueName
        {
            get { return _fixedRowMemberUniqueName; }
            set
            {
                _fixedRowMemberUniqueName = value;
                UpdateFixedArea();
            }
        }

        #endregion

        /// <summary>
        ///     Copies selected cells value to clipboard.
        /// </summary>
        public void CopySelectionToClipboard()
        {
            CopySelectionToClipboardImpl();
        }

        /// <summary>
        /// Returns true only when the clipboard accepted the text, so CutSelectionToClipboard
        /// clears cells only after a successful copy. Requires a non-null Selection, which
        /// CanCopySelection checks.
        /// </summary>
        private bool CopySelectionToClipboardImpl()
        {
            var value = new System.Text.StringBuilder();
            // Builds tab-separated columns and CRLF-separated rows with no trailing separator; a
            // 2x2 selection holding a, b over c, d gives "a\tb\r\nc\td".
            for (var row = Selection.Row; row < Selection.Row + Selection.RowSpan; row++)
            {
                for (var column = Selection.Column; column < Selection.Column + Selection.ColumnSpan; column++)
                {
                    var cellRange = (PivotEditorDataCellRange)Controller.CellsDefinition.CellRangeProvider.GetCellRange(column, row);
                    var formattable = cellRange.CellDataValue as IFormattable;
                    // Unchanged formattable values are written with the general "G" format in the
                    // current culture; edited cells write their local Value text, and a null value
                    // becomes an empty string.
                    var cellValue = (formattable != null && !cellRange.IsChanged)
                                    ? formattable.ToString("G", CultureInfo.CurrentCulture)
                                    : cellRange.Value ?? string.Empty;
                    value.Append(cellValue);
                    if (column != Selection.Column + Selection.ColumnSpan - 1)
                    {
                        value.Append('\t');
                    }
                }
                if (row != Selection.Row + Selection.RowSpan - 1)
                {
                    value.Append("\r\n");
                }
            }
            try
            {
                Clipboard.SetText(value.ToString());
                return true;
            }
            catch (Exception)
            {
                // Falls back to a plain message window when no UI service was supplied.
                if (UIService != null)
                {
                    UIService.ShowError(Localization.Clipboard_UnableCopy);
                }
                else
                {
                    MessageWindow.Show(Localization.Clipboard_UnableCopy, r => { });
                }
            }
            return false;
        }

        /// <summary>
        ///     Copies selected cells value to clipboard and removes them from the grid.
        /// </summary>
        public void CutSelectionToClipboard()
        {
            if (CopySelectionToClipboardImpl()) { HandleDelete(); }
        }

        /// <summary>
        ///     Scrolls the grid so that specified member is visible.
        /// </summary>
        /// <param name="memberCellRange">Member cell range.</param>
        public void MakeVisible(MemberCellRange memberCellRange)
        {
            // Column members scroll the column header panel; members of any other axis scroll the
            // row header panel.
            var panel = memberCellRange.AxisType == AxisType.Columns ? _columnsPanel : _rowsPanel;
            panel.MakeVisible(memberCellRange.Column, memberCellRange.Row);
        }

        /// <summary>
        ///     Called when the template gets applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Subscribes after the base call has applied the template; header highlighting is then
            // reapplied each time a header panel is measured.
            base.OnApplyTemplate();

            _columnsPanel.Measured += ColumnsPanelOnMeasured;
            _rowsPanel.Measured += RowsPanelOnMeasured;
        }

        /// <summary>
        ///     Pastes text from clipboard to selected cells.
        /// </summary>
        /// <exception cref="Exception">
        ///     Paste clipboard contents to area greater then selection - <see cref="ControlLocalization.PasteInvalidAreaException" />.
        ///     Paste to non-editable cells - <see cref="ControlLocalization.PasteReadonlyCellsException"/>.
        /// </exception>
        public void PasteSelectionFromClipboard()
        {
            string clipboardValue;

            try
            {
                // TrimEnd with an empty array removes trailing white space, so text ending in a
                // line break does not produce an extra empty row.
                clipboardValue = Clipboard.GetText().TrimEnd(new char[] { });
            }
            catch (Exception)
            {
                if (UIService != null)
                {
                    UIService.ShowError(Localization.Clipboard_ClipboardUnavailable);
                }
                else
                {
                    MessageWindow.Show(Localization.Clipboard_ClipboardUnavailable, r => { });
                }
                return;
            }

            // check if copied area size is valid
            var rows = clipboardValue.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (rows.Length == 0) { rows = new[] { "" }; }
            // Block size is the number of lines and the tab-separated fields of the first
            // non-empty line. Pasting "1\t2\r\n3\t4" at row 5 needs at least 7 rows and, from the
            // selected column, 2 columns; otherwise the paste is rejected before any cell changes.
            var clipRows = rows.Length;
            var columns = rows.FirstOrDefault(r => !string.IsNullOrEmpty(r));
            var clipColumns = columns == null ? 0 : columns.Split('\t').Length;
            if (RowCount - Selection.Row < clipRows || ColumnCount - Selection.Column < clipColumns)
            {
                throw new Exception(ControlLocalization.PasteInvalidAreaException);
            }

            //paste cellset value to selection as is
            var singleValue = default(string);
            // A single line with one field is a single value repeated across the whole selection,
            // so pasting "5" into a 3x2 selection writes 5 into all six cells; with more fields
            // the clipboard's own shape is used.
            if (rows.Length == 1)
            {
                var parts = rows[0].Split('\t');
                singleValue = (parts.Length == 1) ? parts[0].Trim() : null;
            }

            // update cells with entered value
            var cellChanges = new List<Tuple<PivotEditorDataCellRange, CellChange>>();
            var cellsToCancel = new List<PivotEditorDataCellRange>();
            var emptyArray = new string[] { };
            // Single values span the selection size and clipboard blocks their own size; the loop
            // bounds clip both at the grid's last row and column.
            var rowCount = singleValue == null ? clipRows : Selection.RowSpan;
            var colCount = singleValue == null ? clipColumns : Selection.ColumnSpan;
            for (int row = Selection.Row, rowIndex = 0; row < RowCount && rowIndex < rowCount; row++, rowIndex++)
            {
                string rowText = null;
                if (singleValue != null)
                {
                    rowText = singleValue;
                }
                else if (rowIndex < rows.Length)
                {
                    rowText = rows[rowIndex];
                }
                // Empty lines leave their row untouched; an empty clipboard therefore changes
                // nothing, though both events below still fire with empty lists.
                if (string.IsNullOrEmpty(rowText))
                {
                    continue;
                }

                string[] colItems = (singleValue == null) ? rowText.Split('\t') : emptyArray;
                for (int col = Selection.Column, colIndex = 0; col < ColumnCount && colIndex < colCount; col++, colIndex++)
                {
                    var cellRange = (PivotEditorDataCellRange)Controller.CellsDefinition.CellRangeProvider.GetCellRange(col, row);
                    // One non-updatable cell aborts the whole paste, and since changes are only
                    // collected up to here, no cell has been modified yet. A cell without a value
                    // description counts as non-updatable too.
                    if (!Monads.Return(cellRange.CellData.Value, v => v.CanUpdate, false))
                    {
                        throw new Exception(ControlLocalization.PasteReadonlyCellsException);
                    }

                    // Missing trailing fields in a short line count as blank text.
                    var newText = (singleValue ?? colItems.ElementAtOrDefault(colIndex) ?? string.Empty).Trim();
                    var oldValue = cellRange.CellDataValue;
                    // Blank text on a cell with an original value becomes a change to "0"; on a
                    // cell without one any pending edit is cancelled instead, and an untouched
                    // empty cell stays as it is.
                    if (string.IsNullOrWhiteSpace(newText))
                    {
                        if (oldValue != null)
                        {
                            const string DefaultValue = "0";
                            cellChanges.Add(Tuple.Create(cellRange, new CellChange(cellRange.CellData, DefaultValue, cellRange.LocalValue)));
                        }
                        else if (cellRange.IsChanged)
                        {
                            cellsToCancel.Add(cellRange);
                        }
                    }
                    else
                    {
                        cellChanges.Add(Tuple.Create(cellRange, new CellChange(cellRange.CellData, newText, cellRange.LocalValue)));
                    }
                }
            }

            // Cancellations go out first through ChangesCanceled, before any new text is
            // validated.
            CancelChanges(cellsToCancel);

            var cellChangesByCell = cellChanges.Select(t => t.Item2).ToList();
            // Each change gets its own CellValidation, and ValidateTextChange handlers fill them
            // in before the loop below reads IsValid.
            var cellValidationByChange = cellChangesByCell.ToDictionary(c => c, c => new CellValidation(c));
            OnValidateTextChange(new ValidateTextChangeEventArgs(cellValidationByChange.Values.ToList()));

            var sentToModelChanges = new List<CellChange>();
            foreach (var change in cellChanges)
            {
                var cellRange = change.Item1;
                var cellChange = change.Item2;
                var validation = cellValidationByChange[cellChange];
                // Every pasted cell shows its new text, but only valid changes are sent on;
                // invalid ones keep their error on the cell range.
                cellRange.LocalValue = cellChange.NewText;
                if (!validation.IsValid)
                {
                    cellRange.ValidationError = validation.ValidationError;
                    cellRange.IsValid = false;
                }
                else
                {
                    sentToModelChanges.Add(cellChange);
                    cellRange.IsValid = true;
                }
            }

            // update validation behavior on cells
            foreach (var cell in _cellsPanel.CellElements.OfType<PivotEditorGridCellControl>())
            {
                cell.UpdateValidation();
            }
            
            OnTextChanged(new TextChangedEventArgs(sentToModelChanges));
        }

        /// <summary>
        ///     Gets a value indicating whether there are cell value errors.
        /// </summary>
        public bool HasErrors
        {
            // Scans every data cell range the provider enumerates, not only the selected ones.
            get { return EnumerateDataCellRanges().Any(c => !c.IsValid); }
        }

        /// <summary>
        ///     UI service that is used for showing message boxes.
        /// </summary>
        public IUIService UIService { get; set; }

        /// <summary>
        ///     Sets cell value.
        /// </summary>
        /// <param name="column">Column index.</param>
        /// <param name="row">Row index.</param>
        /// <param name="value">Value.</param>
        public void SetDataCellValue(int column, int row, string value)
        {
            // Writes local text only; no validation runs and no event is raised.
            PivotEditorDataCellRange cellRange = (PivotEditorDataCellRange)Controller.CellsDefinition.CellRangeProvider.GetCellRange(column, row);
            cellRange.LocalValue = value;
        }

        /// <summary>
        ///     Shows dialog window for hiding or showing the measures and members in columns or rows area.
        /// </summary>
        /// <param name="axisType">
        ///     Axis whose measures and members are shown in the dialog window.
        /// </param>
        public void ShowDefinitionsDialog(AxisType axisType)
        {
            var definitionHeaders = Controller.HeaderDefinitions;
            // The dialog edits this definitions object; on OK it is assigned back to the header
            // definitions.
            var definitions = axisType == AxisType.Columns ? definitionHeaders.ColumnAreaDefinition : definitionHeaders.RowAreaDefinition;
            FloatingWindow window = new FloatingWindow
                                        {
                                            Title = (axisType == AxisType.Columns) ? Localization.PivotEditor_ShowHideColumnsAreaRows : Localization.PivotEditor_ShowHideRowsAreaColumns,
                                            Width = 300,
                                            Height = 400,
                                            WindowStartupLocation = WindowStartupLocation.Manual,
                                            Buttons = AgOlap.Controls.Buttons.CommonWindowButtons.OkCancelButtons,
                                            Content = new DefinitionsOptionControl { Definitions = definitions }
                                        };

            window.ShowDialog(r =>
            {
                if (r.HasValue && r.Value)
                {
                    if (axisType == AxisType.Columns)
                    {
                        definitionHeaders.ColumnAreaDefinition = definitions;
                    }
                    else
                    {
                        definitionHeaders.RowAreaDefinition = definitions;
                    }
                    // Re-initializes the definitions, then rebuilds only the header area of the
                    // affected axis.
                    Controller.InitDefinitions(false, null);
                    BuildPivotGrid(axisType == AxisType.Columns ? PivotGrid.BuildArea.ColumnsHeader : PivotGrid.BuildArea.RowsHeader);
                }
            });
        }

        #region Focus cell handling

        protected void MoveFocus(FocusNavigationAction action, bool expandSelection)
        {
            // Works on a copy of the focus so the FocusRange setter sees a new value; with no
            // focus, navigation starts from the top-left cell (0,0).
            var focusRange = Monads.Return(FocusRange, f => new CellRange(f.Column, f.Row), new CellRange(0, 0));
            switch (action)
            {
                case FocusNavigationAction.Left:
                    if (focusRange.Column > 0)
                    {
                        focusRange.Column -= 1;
                    }
                    break;
                case FocusNavigationAction.Up:
                    if (focusRange.Row > 0)
                    {
                        focusRange.Row -= 1;
                    }
                    break;
                case FocusNavigationAction.Right:
                    // Arrow movements stop at the grid edges instead of wrapping.
                    if (focusRange.Column + 1 < ColumnCount)
                    {
                        focusRange.Column += 1;
                    }

                    break;
                case FocusNavigationAction.Down:
                    if (focusRange.Row + 1 < RowCount)
                    {
                        focusRange.Row += 1;
                    }

                    break;
                case FocusNavigationAction.StartRow:
                    focusRange.Column = 0;
                    break;
                case FocusNavigationAction.EndRow:
                    // Guards an empty grid, where ColumnCount - 1 would be -1.
                    focusRange.Column = ColumnCount > 0 ? ColumnCount - 1 : 0;
                    break;
                case FocusNavigationAction.StartColumn:
                    focusRange.Row = 0;
                    break;
                case FocusNavigationAction.EndColumn:
                    focusRange.Row = RowCount > 0 ? RowCount - 1 : 0;
                    break;
                case FocusNavigationAction.Home:
                    focusRange.Column = 0;
                    focusRange.Row = 0;
                    break;
                case FocusNavigationAction.Next:
                    // Searches column by column, top to bottom, for the next cell whose data
                    // allows updates, wrapping from the last cell to (0,0). Returning to the start
                    // means the loop found none, and the extra step below then moves the focus one
                    // cell past the start.
                    var startCellRange = new CellRange(focusRange.Column, focusRange.Row);
                    var found = false;
                    do
                    {
                        MoveCellRangeNext(focusRange);

                        var cellData = GetCellData(focusRange);
                        if (cellData != null && cellData.Value.CanUpdate)
                        {
                            found = true;
                            break;
                        }
                    }
                    while (!CellRangeUtils.AreEqual(focusRange, startCellRange));
                    if (!found)
                    {
                        MoveCellRangeNext(focusRange);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("action");
            }

            // Without Shift the new focus becomes the anchor, collapsing the selection to one
            // cell; with Shift the anchor stays and the selection stretches to the new focus.
            if (!expandSelection)
            {
                _expandSelectionStartRange = focusRange;
            }

            // The setter rebuilds Selection and scrolls the focus into view.
            FocusRange = focusRange;
        }

        /// <summary>
        /// Mutates the range in place: down one row, else to the top of the next column, else back
        /// to (0,0). With 2 columns and 3 rows, (column 0, row 2) goes to (1, 0) and (1, 2) goes to
        /// (0, 0).
        /// </summary>
        private void MoveCellRangeNext(ICellRange cellRange)
        {
            if (cellRange.Row + 1 < RowCount)
            {
                cellRange.Row += 1;
            }
            else if (cellRange.Column + 1 < ColumnCount)
            {
                cellRange.Column += 1;
                cellRange.Row = 0;
            }
            else
            {
                cellRange.Column = 0;
                cellRange.Row = 0;
            }
        }
        #endregion

        protected virtual void OnCellsPanelRightClick()
        {
            if (CellsPanelRightClick != null) { CellsPanelRightClick(this, EventArgs.Empty); }
        }

        protected virtual void OnChangesCanceled(ChangesCanceledEventArgs e)
        {
            if (ChangesCanceled != null) { ChangesCanceled(this, e); }
        }

        protected override void OnControllerAttached(IPivotGridController pivotGridController)
        {
            base.OnControllerAttached(pivotGridController);
            // Gives realized cell controls a grid reference, refreshes header highlighting on
            // scrolling, and rechecks focus and frozen ranges when new data is initialized.
            Controller.CellsDefinition.CellGenerator.CellCreated += OnDataCellCreated;
            Controller.CellsDefinition.CellGenerator.CellDestroyed += OnDataCellDestroyed;
            Controller.ScrollController.VerticalScrollView.OffsetChanged += VerticalScrollViewOnOffsetChanged;
            Controller.ScrollController.HorizontalScrollView.OffsetChanged += HorizontalScrollViewOnOffsetChanged;
            Controller.Initialized += OnControllerInitialized;
        }

        private void OnControllerInitialized(object sender, EventArgs eventArgs)
        {
            CoerceFocusedCell();
            UpdateFixedArea();
        }

        /// <summary>
        /// A focus outside new data moves to the top-left cell, or is cleared when the grid has no
        /// rows or no columns; a focus still inside is kept.
        /// </summary>
        private void CoerceFocusedCell()
        {
            if (FocusRange == null) { return; }
            if (FocusRange.Column >= ColumnCount || FocusRange.Row >= RowCount)
            {
                FocusRange = ColumnCount > 0 && RowCount > 0 ? new CellRange(0, 0) : null;
            }
        }
        protected virtual void OnHeaderPanelRightClick(HierarchyHeaderEventArgs e)
        {
            if (HeaderPanelRightClick != null) { HeaderPanelRightClick(this, e); }
        }

        /// <summary>Called before the event occurs.</summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Shift turns arrow, Home and End keys into selection growth; Tab ignores it.
            var expandSelection = ((Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            switch (e.Key)
            {
                case Key.Tab:
                    // Marked handled and returned before the base call, so the base class never
                    // sees Tab.
                    MoveFocus(FocusNavigationAction.Next, false);
                    e.Handled = true;
                    return;
                case Key.End:
                    // Home and End move within the current row; the column-start, column-end and
                    // Home navigation actions have no key here.
                    MoveFocus(FocusNavigationAction.EndRow, expandSelection);
                    break;
                case Key.Home:
                    MoveFocus(FocusNavigationAction.StartRow, expandSelection);
                    break;
                case Key.Left:
                    MoveFocus(FocusNavigationAction.Left, expandSelection);
                    break;
                case Key.Up:
                    MoveFocus(FocusNavigationAction.Up, expandSelection);
                    break;
                case Key.Right:
                    MoveFocus(FocusNavigationAction.Right, expandSelection);
                    break;
                case Key.Down:
                    MoveFocus(FocusNavigationAction.Down, expandSelection);
                    break;
                case Key.Delete:
                    HandleDelete();
                    break;
                case Key.Insert:
                    break;
            }
            base.OnKeyDown(e);
        }
        #region DELETE
        /// <summary>
        /// A pending edit counts as a value even when its text is empty; an original value counts
        /// only when its text is not empty.
        /// </summary>
        private bool CellHasValue(PivotEditorDataCellRange cellRange)
        {
            return cellRange.IsChanged || (cellRange.CellDataValue != null && !string.IsNullOrEmpty(cellRange.CellDataValue.ToString()));
        }

        /// <summary>
        ///     Handles delete key press.
        /// </summary>
        internal void HandleDelete()
        {
            // Read-only cells and cells without a value are skipped. If any remaining cell has a
            // pending edit, all pending edits in the selection are reverted and nothing is zeroed;
            // only a selection without pending edits is set to zero, so a first Delete undoes
            // typing and a second clears the original values.
            var selectedCells = EnumerateSelectedCellRanges().Where(c => !c.IsReadonly && CellHasValue(c)).ToList();
            if (selectedCells.Any(c => c.IsChanged))
            {
                CancelChanges(selectedCells);
            }
            else
            {
                DeleteCellValues(selectedCells);
            }
        }

        private void DeleteCellValues(List<PivotEditorDataCellRange> cells)
        {
            // Deletion writes zero in the current culture's format instead of an empty value.
            var newText = 0.ToString(CultureInfo.CurrentCulture);
            var cellChanges = new List<CellChange>();
            foreach (var cellRange in cells.Where(c => !c.IsChanged && CellHasValue(c)))
            {
                // The old text is the cell's display value; the cell shows zero at once, with no
                // validation step before TextChanged.
                cellChanges.Add(new CellChange(cellRange.CellData, newText, cellRange.CellDataDisplayValue));
                cellRange.LocalValue = newText;
            }
            OnTextChanged(new TextChangedEventArgs(cellChanges));
        }
        #endregion

        protected virtual void OnMemberPanelRightClick(MemberEventArgs e)
        {
            if (MemberPanelRightClick != null) { MemberPanelRightClick(this, e); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A data cell click starts a selection; a click on a non-property member selects that
            // member's whole span instead.
            var cellControl = GetCellControl(e);
            if (cellControl != null)
            {
                // Selection is set before FocusRange because the focus setter rebuilds Selection
                // from the anchor: with Shift held the anchor is kept and the selection becomes
                // the rectangle from the anchor to the clicked cell.
                Selection = cellControl.ActualCellRange;

                if (((Keyboard.Modifiers & ModifierKeys.Shift) == 0))
                {
                    _expandSelectionStartRange = cellControl.ActualCellRange;
                }
                FocusRange = cellControl.ActualCellRange;
                // Capturing the mouse keeps move events arriving during a drag; _selecting follows
                // whether capture succeeded.
                e.Handled = _selecting = CaptureMouse();
                // Double-click enters edit mode only on cells that are not read-only.
                if (e.ClickCount == 2 && !cellControl.IsReadonly)
                {
                    cellControl.IsEditState = true;
                }
            }
            else
            {
                var memberControl = GetMemberControl(e);
                if (memberControl != null && !memberControl.IsProperty)
                {
                    SelectByMember(memberControl);
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (_selecting)
            {
                ReleaseMouseCapture();
                _selecting = false;
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!_selecting)
            {
                return;
            }

            var cellControl = GetCellControl(e);
            if (cellControl == null)
            {
                return;
            }

            // While dragging, the selection spans from the focused cell to the cell under the
            // pointer; moves over anything but a data cell keep the last selection.
            Selection = new[] { FocusRange, cellControl.ActualCellRange }.GetBoundingCellRange();
        }
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // Takes keyboard focus so later key commands reach the grid.
            Focus();
            var memberControl = GetMemberControl(e);
            var cellControl = GetCellControl(e);
            var headerControl = GetMemberHeaderControl(e);
            // Remembers the pressed element, member first, then data cell, then hierarchy header,
            // for matching on release.
            _mouseEventElement = memberControl ?? (UIElement)cellControl ?? headerControl;
            if (memberControl != null && !memberControl.IsProperty)
            {
                SelectByMember(memberControl);
            }
            
            if (cellControl != null)
            {
                // Right-clicking inside an existing selection keeps it so a context command can
                // act on several cells; a cell outside replaces selection, anchor and focus.
                if (Selection == null || !Selection.Contains(cellControl.ActualCellRange))
                {
                    Selection = cellControl.ActualCellRange;
                    _expandSelectionStartRange = cellControl.ActualCellRange;
                    FocusRange = cellControl.ActualCellRange;
                }
            }
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            var memberControl = GetMemberControl(e);
            var cellControl = GetCellControl(e);
            var headerControl = GetMemberHeaderControl(e);

            // Each event fires only when the button is released over the same element it was
            // pressed on; members are checked before cells and headers.
            if (memberControl != null && memberControl == _mouseEventElement)
            {
                var axisType = memberControl.AxisType;
                var axisData = axisType == AxisType.Columns ? ColumnAxisData : RowAxisData;
                var memberCellRange = memberControl.CellRange as MemberCellRange;
                var propertyCellRange = memberControl.CellRange as PropertyCellRange;
                if (memberCellRange != null)
                {
                    // Passes the axis positions the member spans, taken by GetPositions from its
                    // column or row range.
                    OnMemberPanelRightClick(new MemberEventArgs(
                        CellSet.Cells,
                        GetPositions(axisType, memberCellRange),
                        memberControl.MemberData,
                        memberCellRange.IndexPositionMemberData,
                        axisData));
                }

                if (propertyCellRange != null)
                {
                    OnPropertyHeaderRightClick(new PropertyHeaderEventArgs(axisType));
                }
            }
            else if (cellControl != null && cellControl == _mouseEventElement)
            {
                OnCellsPanelRightClick();
            }
            else if (headerControl != null && headerControl == _mouseEventElement)
            {
                OnHeaderPanelRightClick(new HierarchyHeaderEventArgs(headerControl.Hierarchy, headerControl.AxisData));
            }

            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            var scrollView = Controller.ScrollController.VerticalScrollView;
            // A wheel notch reports a delta of 120, so delta 120 lowers the offset by 1 and delta
            // -240 raises it by 2, clamped between 0 and Extent minus Viewport.
            var offsetDelta = (0 - (e.Delta / 120d));
            var offset = DoubleUtil.MinMaxConstraint(scrollView.Offset + offsetDelta, 0d, scrollView.Extent - scrollView.Viewport);
            scrollView.Offset = offset;
            e.Handled = true;
        }

        protected virtual void OnPropertyHeaderRightClick(PropertyHeaderEventArgs e)
        {
            if (PropertyHeaderRightClick != null) { PropertyHeaderRightClick(this, e); }
        }

        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
            if (TextChanged != null) { TextChanged(this, e); }
        }

        protected virtual void OnValidateTextChange(ValidateTextChangeEventArgs e)
        {
            if (ValidateTextChange != null) { ValidateTextChange(this, e); }
        }

        internal void CancelCellEdit(PivotEditorGridCellControl cell)
        {
        }

        internal void CommitCellEdit(PivotEditorGridCellControl cell, string text)
        {
            // The old text is saved before the new local value is set, because the change record
            // needs both.
            var oldText = cell.PivotCellRange.LocalValue;
            cell.PivotCellRange.LocalValue = text;
            // When the committed text leaves the cell unchanged, the edit is reported through
            // ChangesCanceled instead of being validated.
            if (!cell.PivotCellRange.IsChanged)
            {
                OnCancelCellChanges(new List<CellData> { cell.PivotCellRange.CellData });
                return;
            }

            var cellChange = new CellChange(cell.CellData, text, oldText);
            var validation = new CellValidation(cellChange);
            var validationEvent = new ValidateTextChangeEventArgs(new List<CellValidation> { validation });
            // Handlers decide validity during this call; the result is copied to the cell, and
            // only a valid edit is raised as TextChanged.
            OnValidateTextChange(validationEvent);

            cell.IsValid = validation.IsValid;
            if (!validation.IsValid)
            {
                cell.ValidationError = validation.ValidationError;
            }

            if (validation.IsValid)
            {
                OnTextChanged(new TextChangedEventArgs(new List<CellChange> { cellChange }));
            }
        }

        private CellData GetCellData(ICellRange cellRange)
        {
            if (CellSet == null)
            {
                return null;
            }

            // Null when no cell set is loaded.
            return CellSet.GetCellDescription(cellRange.Column, cellRange.Row);
        }

        internal void FocusNextCell()
        {
            MoveFocus(FocusNavigationAction.Next, false);
        }

        private void CancelChanges(IEnumerable<PivotEditorDataCellRange> cells)
        {
            var cellsToCancel = new List<CellData>();
            // Only cells with pending edits are restored; ChangesCanceled fires even when the list
            // is empty.
            foreach (var cellRange in cells.Where(c => c.IsChanged))
            {
                cellRange.RestoreDisplayValue();
                cellsToCancel.Add(cellRange.CellData);
            }
            OnCancelCellChanges(cellsToCancel);
        }

        private IEnumerable<PivotEditorDataCellRange> EnumerateDataCellRanges()
        {
            var provider = Controller.CellsDefinition.CellRangeProvider;
            // Covers every column and row the provider reports, starting from (0,0).
            return provider.EnumerateCellRanges(0, 0, provider.ColumnCount, provider.RowCount).Cast<PivotEditorDataCellRange>();
        }

        private IEnumerable<PivotEditorDataCellRange> EnumerateSelectedCellRanges()
        {
            // No selection yields nothing, so Delete and Cut without a selection change no cell.
            if (Selection == null)
            {
                return Enumerable.Empty<PivotEditorDataCellRange>();
            }

            return
                Controller.CellsDefinition.CellRangeProvider.EnumerateCellRanges(Selection.Column, Selection.Row, Selection.ColumnSpan, Selection.RowSpan).Cast
                    <PivotEditorDataCellRange>();
        }

        private PivotEditorGridCellControl FindDataCell(ICellRange cellRange)
        {
            // First realized cell control whose range contains the given range; null when no
            // control covers it.
            return _cellsPanel.CellElements.OfType<PivotEditorGridCellControl>().FirstOrDefault(cell => cell.ActualCellRange.Contains(cellRange));
        }

        private AxisData GetAxisData(int index)
        {
            // Returns null at any missing link: no cell set, no axes, or fewer axes than index +
            // 1.
            return Monads.Return(
                   Monads
                       .With(
                            Monads.With(CellSet, c => c.Axes),
                            a => a.AsEnumerable()),
                   e => e.ElementAtOrDefault(index), null);
        }

        private PivotEditorGridCellControl GetCellControl(MouseEventArgs e)
        {
            // Searches the visual ancestors of the event's original source for the first data cell
            // control; null when the pointer is not over one.
            return e.OriginalSource.DirectCast<UIElement>().VisualAncestors().OfType<PivotEditorGridCellControl>().FirstOrDefault();
        }

        private PivotEditorGridMemberControl GetMemberControl(MouseEventArgs e)
        {
            return e.OriginalSource.DirectCast<UIElement>().VisualAncestors().OfType<PivotEditorGridMemberControl>().FirstOrDefault();
        }

        private PivotEditorGridMemberHeaderControl GetMemberHeaderControl(MouseEventArgs e)
        {
            return e.OriginalSource.DirectCast<UIElement>().VisualAncestors().OfType<PivotEditorGridMemberHeaderControl>().FirstOrDefault();
        }

        /// <summary>
        /// Positions the member covers on its axis: a member at column 2 with span 3 yields
        /// positions 2, 3 and 4 of the column axis.
        /// </summary>
        private List<PositionData> GetPositions(AxisType axisType, CellRange cellRange)
        {
            switch (axisType)
            {
                case AxisType.Columns:
                    return ColumnAxisData.Positions.Skip(cellRange.Column).Take(cellRange.ColumnSpan).ToList();
                case AxisType.Rows:
                    return RowAxisData.Positions.Skip(cellRange.Row).Take(cellRange.RowSpan).ToList();
                default:
                    throw new ArgumentOutOfRangeException("axisType");
            }

        }

        private ICellRange HitTest(AxisType axis, MouseEventArgs args)
        {
            switch (axis)
            {
                case AxisType.Columns:
                    return _columnsPanel.HitTest(args.GetPosition(_columnsPanel));
                case AxisType.Rows:
                    return _rowsPanel.HitTest(args.GetPosition(_rowsPanel));
                default:
                    throw new ArgumentOutOfRangeException("axis");
            }
        }

        /// <summary>
        /// Smallest rectangle holding both cells. For (column 4, row 3) and (column 2, row 5),
        /// columns 2..4 and rows 3..5 give CellRange(2, 3, 3, 3).
        /// </summary>
        private CellRange MakeSelection(ICellRange range1, ICellRange range2)
        {
            var minColumn = Math.Min(range1.Column, range2.Column);
            var maxColumn = Math.Max(range1.Column, range2.Column);
            var minRow = Math.Min(range1.Row, range2.Row);
            var maxRow = Math.Max(range1.Row, range2.Row);
            return new CellRange(minColumn, minRow, maxColumn - minColumn + 1, maxRow - minRow + 1);
        }

        private void OnCancelCellChanges(List<CellData> cells)
        {
            OnChangesCanceled(new ChangesCanceledEventArgs(cells));
        }

        #region Focus cell handling

        /// <summary>
        ///     Occurs when focused range is changed.
        /// </summary>
        public event EventHandler FocusRangeChanged;

        private void OnFocusRangeChanged()
        {
            // The panel receives the new focus first; then the selection is rebuilt from focus and
            // anchor.
            _cellsPanel.FocusRange = FocusRange;

            if (FocusRange == null)
            {
                Selection = null;
            }
            else if (!UpdateFocusedCell())
            {
                // When the focused cell has no control or is not fully visible, the panel scrolls
                // it into view and the selection and keyboard focus are redone after the next
                // layout pass.
                Monads.Do(_cellsPanel, p => p.MakeVisible(FocusRange.Column, FocusRange.Row));
                _queryUpdateFocus = true;
            }

            if (FocusRangeChanged != null) { FocusRangeChanged(this, EventArgs.Empty); }
        }
        #endregion
        private void OnIsReadonlyChanged()
        {
            if (IsReadonlyChanged != null)
            {
                IsReadonlyChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectionChanged()
        {
            // Header highlighting follows every selection change.
            _cellsPanel.Selection = Selection;
            UpdateColumnMembersHighlight();
            UpdateRowMembersHighlight();
        }

        #region Selection handling

        private void SelectByMember(PivotEditorGridMemberControl memberControl)
        {
            AxisType axisType = memberControl.AxisType;
            ICellRange cellRange = memberControl.CellRange;
            // An empty cell set clears anchor, focus and selection.
            if (CellSet.Cells.Count == 0)
            {
                _expandSelectionStartRange = null;
                FocusRange = null;
                Selection = null;
            }
            else
            {
                switch (axisType)
                {
                    case AxisType.Columns:
                        // Column members focus the first column at the cells panel's VariableRange
                        // row; row members focus the first row at its VariableRange column.
                        _expandSelectionStartRange = new CellRange(cellRange.Column, _cellsPanel.VariableRange.Row);
                        FocusRange = _expandSelectionStartRange;
                        // Selection is set after the focus because the FocusRange setter rebuilds
                        // it from the anchor; this assignment then widens it to all rows of the
                        // member's columns.
                        Selection = new CellRange(cellRange.Column, 0, cellRange.ColumnSpan, RowCount);
                        break;
                    case AxisType.Rows:
                        _expandSelectionStartRange = new CellRange(_cellsPanel.VariableRange.Column, cellRange.Row);
                        FocusRange = new CellRange(_cellsPanel.VariableRange.Column, cellRange.Row);
                        Selection = new CellRange(0, cellRange.Row, ColumnCount, cellRange.RowSpan);
                        break;
                }
            }
        }

        private void UpdateColumnMembersHighlight()
        {
            // Column indices from first to last selected, so column 2 with span 3 gives 2..4; with
            // no selection, -1..-1 matches no column.
            Range<int> range1 = Selection != null
                                    ? new Range<int>(Selection.Column, Selection.Column + Selection.ColumnSpan - 1)
                                    : new Range<int>(-1, -1);
            foreach (PivotEditorGridMemberControl cellElement in _columnsPanel.CellElements.Cast<PivotEditorGridMemberControl>())
            {
                ICellRange cellRange = cellElement.ActualCellRange;
                // Only members on the last row of the column header panel whose column is selected
                // are highlighted; all others lose both highlight and highlight line.
                if (cellRange.Row == _columnsPanel.RowCount - 1 && range1.ContainsValue(cellRange.Column))
                {
                    cellElement.Highlighted = true;
                }
                else
                {
                    cellElement.Highlighted = false;
                    cellElement.ShowHighlightLine = false;
                }
            }
        }

        private bool UpdateFocusedCell()
        {
            if (FocusRange == null)
            {
                Selection = null;
                return true;
            }
            // Selection is the rectangle from focus to anchor, or just the focus cell when there
            // is no anchor.
            Selection = MakeSelection(FocusRange, _expandSelectionStartRange ?? FocusRange);
            PivotEditorGridCellControl cellControl = FindDataCell(FocusRange);
            if (cellControl != null)
            {
                cellControl.SetFocus();
            }
            if (cellControl != null)
            {
                // True only when the cell control's bounds lie inside the panel's client box;
                // false makes OnFocusRangeChanged scroll and retry after layout.
                return _cellsPanel.GetClientBox().Contains(VirtualizingTablePanel.GetCellBounds(cellControl));
            }
            return false;
        }

        private void UpdateRowMembersHighlight()
        {
            Range<int> range1 = Selection != null
                                    ? new Range<int>(Selection.Row, Selection.Row + Selection.RowSpan - 1)
                                    : new Range<int>(-1, -1);
            foreach (PivotEditorGridMemberControl cellElement in _rowsPanel.CellElements.Cast<PivotEditorGridMemberControl>())
            {
                ICellRange cellRange = cellElement.ActualCellRange;
                // Mirror of the column rule: members on the last column of the row header panel
                // whose row is selected.
                if (cellRange.Column == _rowsPanel.ColumnCount - 1 && range1.ContainsValue(cellRange.Row))
                {
                    cellElement.Highlighted = true;
                }
                else
                {
                    cellElement.Highlighted = false;
                    cellElement.ShowHighlightLine = false;
                }
            }
        }
        #endregion

        protected override void BuildPivotGrid(BuildArea areaKind = BuildArea.All)
        {
            base.BuildPivotGrid(areaKind);

            // A rebuild can move member positions, so frozen ranges are recomputed from the member
            // names.
            UpdateFixedArea();
        }


        #region Events

        private void ColumnsPanelOnMeasured(object sender, EventArgs eventArgs)
        {
            // Reapplies highlighting to the header elements present after the column panel is
            // measured.
            UpdateColumnMembersHighlight();
        }

        private void HorizontalScrollViewOnOffsetChanged(object sender, EventArgs eventArgs)
        {
            UpdateColumnMembersHighlight();
            UpdateRowMembersHighlight();
        }

        private void OnDataCellCreated(object sender, PivotEditorGridCellEventArgs e)
        {
            // Gives each new cell control a reference back to this grid; OnDataCellDestroyed
            // clears it again.
            e.CellControl.DirectCast<PivotEditorGridCellControl>().PivotGrid = this;
        }

        private void OnDataCellDestroyed(object sender, PivotEditorGridCellEventArgs e)
        {
            e.CellControl.DirectCast<PivotEditorGridCellControl>().PivotGrid = null;
        }

        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            // Runs once per request: the flag is cleared after the retry, and nothing happens
            // before the cells panel exists.
            if (!_queryUpdateFocus || _cellsPanel == null)
            {
                return;
            }
            UpdateFocusedCell();
            _queryUpdateFocus = false;
        }

        private void RowsPanelOnMeasured(object sender, EventArgs eventArgs)
        {
            UpdateRowMembersHighlight();
        }

        private void VerticalScrollViewOnOffsetChanged(object sender, EventArgs eventArgs)
        {
            UpdateColumnMembersHighlight();
            UpdateRowMembersHighlight();
        }

        #endregion

        # region  Frozen columns

        /// <summary>
        ///     Fixes the columns and rows before the focused cell and resets the scroll offsets to 0.
        /// </summary>
        public bool CreateFixedArea()
        {
            // With no focus the top-left cell is used, which freezes nothing.
            if (FocusRange == null)
            {
                FocusRange = new CellRange(0, 0);
            }

            // A focus outside the scrollable range cannot start a new frozen area.
            if (!_cellsPanel.VariableRange.Contains(FocusRange))
            {
                return false;
            }

            // Freezes the scrollable columns before the focus: with VariableRange starting at
            // column 0 and focus at column 3, columns 0..2 become fixed; focus on the first
            // scrollable column leaves the default range. Rows follow the same rule.
            FixedColumnRange = FocusRange.Column <= _cellsPanel.VariableRange.Column
                                ? default(Range<int>)
                                : new Range<int>(_cellsPanel.VariableRange.Column, FocusRange.Column - 1);
            FixedRowRange = FocusRange.Row <= _cellsPanel.VariableRange.Row
                            ? default(Range<int>)
                            : new Range<int>(_cellsPanel.VariableRange.Row, FocusRange.Row - 1);
            // Both scroll offsets reset to 0 after freezing.
            PivotGridController.ScrollController.HorizontalScrollView.Offset = 0;
            PivotGridController.ScrollController.VerticalScrollView.Offset = 0;
            // True when at least one of the two ranges is valid.
            return FixedColumnRange.IsValid || FixedRowRange.IsValid;
        }

        public bool CanCreateFixedArea()
        {
            // False at the origin cell, where nothing lies before the focus to freeze.
            return FocusRange != null && (FocusRange.Row != 0 || FocusRange.Column != 0);
        }

        /// <summary>
        /// Removes columns and rows specified in the properties FixedColumnRange and FixedRowRange.
        /// </summary>
        public void RemoveFixedArea()
        {
            PivotGridScrollController scrollController = PivotGridController.ScrollController;
            // Adds each fixed range's Minimum to the current offset before clearing the ranges:
            // fixed columns starting at 2 with horizontal offset 3 give offset 5.
            double horizontalScrollOffset = scrollController.HorizontalScrollView.Offset +
                                            FixedColumnRange.Minimum;
            double verticalScrollOffset = scrollController.VerticalScrollView.Offset + FixedRowRange.Minimum;
            FixedColumnRange = new Range<int>();
            FixedRowRange = new Range<int>();
            scrollController.HorizontalScrollView.Offset = horizontalScrollOffset;
            scrollController.VerticalScrollView.Offset = verticalScrollOffset;
        }

        /// <summary>
        /// Returns the 1-based number of the last axis position holding a member with this unique
        /// name, compared case-insensitively, or -1. For positions P0, P1, P2 with the member in P0
        /// and P1, the result is 2.
        /// </summary>
        private int FindLastMemberIndex(AxisData axis, string memberUniqName)
        {
            int tupleIndex = 0;
            int foundIndex = -1;
            foreach (PositionData tuple in axis.Positions)
            {
                ++tupleIndex;
                if (tuple.Members.Any(positionMemberData =>
                    axis.Members[positionMemberData.Id].UniqueName.Equals(memberUniqName, StringComparison.OrdinalIgnoreCase)))
                {
                    foundIndex = tupleIndex;
                }
            }
            return foundIndex;
        }
        #endregion

        private void UpdateFixedArea()
        {
            // Without data nothing is computed; the names are applied on initialization or the
            // next build.
            if (CellSet == null)
            {
                return;
            }

            if (FixedColumnMemberUniqueName != null)
            {
                // Axis 0 holds the columns and axis 1 the rows.
                int foundIndex = FindLastMemberIndex(CellSet.Axes[0], FixedColumnMemberUniqueName);
                if (foundIndex != -1)
                {
                    // Freezes positions 0 through the last one containing the member, so a result
                    // of 2 gives Range(0, 1); when the name is not found the current range is
                    // kept.
                    FixedColumnRange = new Range<int>(0, foundIndex - 1);
                }
            }

            if (FixedRowMemberUniqueName != null)
            {
                int foundIndex = FindLastMemberIndex(CellSet.Axes[1], FixedRowMemberUniqueName);
                if (foundIndex != -1)
                {
                    FixedRowRange = new Range<int>(0, foundIndex - 1);
                }
            }
        }

        internal bool CanCopySelection()
        {
            return Selection != null;
        }

        internal bool CanCutSelection()
        {
            // Cut and paste change cells, so they also need an editable grid; copy needs only a
            // selection.
            return !IsReadonly && Selection != null;
        }

        internal bool CanPasteSelection()
        {
            return !IsReadonly && Selection != null;
        }
    }
}
