/*
 * A pivot data cell that lets the user edit its value in place and attach a comment to its cell.
 * Typing a printable character or pressing F2 on a writable cell sets IsEditState. When the
 * template is applied in that state, the edit box is looked up, filled from InputText and focused.
 * Edits end by Enter, by the edit box losing focus, or by a left click outside the cell. Commits
 * reach the grid only when the text differs from the stored value. Comments go through the grid's
 * asynchronous CommentManager, and the comment dialog's close handler chooses to update, fetch
 * then update, or create then update.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Lanvafen.AgOlap.Controls.Behaviors;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Interfaces;

using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Input;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.XamlCore.Services;
using garsaNex.UI;
using garsaNex.UI.Panels.TablePanel;

using System.Globalization;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridCellControl : PivotGridCellControl
    {
        /// <summary>
        /// Its change callback runs the begin-edit or end-edit handling and then recomputes
        /// CanReuse.
        /// </summary>
        public static readonly DependencyProperty IsEditStateProperty =
            DependencyProperty.Register("IsEditState", typeof(bool), typeof(PivotEditorGridCellControl),
                                        new PropertyMetadata(false, DP.Callback<PivotEditorGridCellControl>(c => c.OnIsEditStateChanged, false)));

        /// <summary>
        /// Set from the cell data's BackColor in OnCellRangeChanged, and null when that color is
        /// Int32.MinValue.
        /// </summary>
        public static readonly DependencyProperty BackgroundOverrideProperty =
            DependencyProperty.Register("BackgroundOverride", typeof(Brush), typeof(PivotEditorGridCellControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundOverrideProperty =
            DependencyProperty.Register("ForegroundOverride", typeof(Brush), typeof(PivotEditorGridCellControl), new PropertyMetadata(null));

        /// <summary>
        /// Comment loaded or created through CommentManager; reset to null whenever the cell range
        /// changes or the comment is deleted.
        /// </summary>
        private CellDataComment _cellDataComment;
        private TextBox _editBox;
        private bool _hasComment;
        private bool _isChanged;
        /// <summary>
        /// Set true after a comment load succeeds or fails, and cleared when the cell range
        /// changes.
        /// </summary>
        private bool _isCommentLoaded;
        private bool _isReadonly;
        private PivotEditorGrid _pivotGrid;


        public PivotEditorGridCellControl()
        {
            DefaultStyleKey = typeof(PivotEditorGridCellControl);
        }


        public Brush BackgroundOverride
        {
            get
            {
                return (Brush)GetValue(BackgroundOverrideProperty);
            }
            set
            {
                SetValue(BackgroundOverrideProperty, value);
            }
        }
        
        /// <summary>
        /// The setter raises CellDataComment only when the reference actually differs.
        /// </summary>
        public CellDataComment CellDataComment
        {
            get
            {
                EnsureComment();
                return _cellDataComment;
            }
            private set
            {
                if (_cellDataComment == value)
                    return;
                _cellDataComment = value;
                OnPropertyChanged("CellDataComment");
            }
        }

        /// <summary>
        /// Read from the owning grid, so PivotGrid must be assigned before any comment operation.
        /// </summary>
        private IAdomdAsyncCommentManager CommentManager
        {
            get
            {
                return PivotGrid.CommentManager;
            }
        }

        public Brush ForegroundOverride
        {
            get
            {
                return (Brush)GetValue(ForegroundOverrideProperty);
            }
            set
            {
                SetValue(ForegroundOverrideProperty, value);
            }
        }

        public bool HasComment
        {
            get
            {
                return _hasComment;
            }
            private set
            {
                _hasComment = value;
                OnPropertyChanged("HasComment");
            }
        }

        /// <summary>
        /// Text placed in the edit box when it is created: the first typed character when an edit
        /// starts by typing, otherwise the range's Value.
        /// </summary>
        private string InputText { get; set; }

        public bool IsCommentLoading { get; set; }

        public bool IsEditState
        {
            get
            {
                return (bool)GetValue(IsEditStateProperty);
            }
            set
            {
                SetValue(IsEditStateProperty, value);
            }
        }

        /// <summary>
        /// Setting it also refreshes the visual state, so the Readonly state follows immediately.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return _isReadonly;
            }
            private set
            {
                _isReadonly = value;

                UpdateVisualState();
            }
        }


        /// <summary>
        /// Delegates to the cell range through the Return/Do helpers, reading false when there is
        /// no range; setting it re-applies the validation error display.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return PivotCellRange.Return(c => c.IsValid, false);
            }
            set
            {
                PivotCellRange.Do(c => { c.IsValid = value; });
                UpdateValidation();
            }
        }

        /// <summary>
        /// A plain cast of the base CellRange, so any other range type assigned to this control
        /// throws InvalidCastException here.
        /// </summary>
        public PivotEditorDataCellRange PivotCellRange
        {
            get
            {
                return (PivotEditorDataCellRange)CellRange;
            }
        }

        /// <summary>
        /// Moves the IsReadonlyChanged subscription from the old grid to the new one, so a cell
        /// moved between grids stops reacting to the previous grid.
        /// </summary>
        public PivotEditorGrid PivotGrid
        {
            get
            {
                return _pivotGrid;
            }
            internal set
            {
                if (_pivotGrid == value)
                    return;

                if (_pivotGrid != null)
                    DetachPivotGrid(_pivotGrid);

                _pivotGrid = value;

                if (_pivotGrid != null)
                    AttachPivotGrid(_pivotGrid);
            }
        }

        public string ValidationError
        {
            get
            {
                return PivotCellRange.Return(c => c.ValidationError, null);
            }
            set
            {
                PivotCellRange.Do(c => { c.ValidationError = value; });
                UpdateValidation();
            }
        }



        /// <summary>
        /// Clears a stale IsFocused flag when keyboard focus has moved to an element outside this
        /// cell; a null or non-FrameworkElement focus leaves the flag unchanged.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (IsFocused)
            {
                FrameworkElement focus = Keyboard.FocusedElement as FrameworkElement;

                if (focus != null &&
                    !UIHelper.IsVisualDescendantOf(focus, this) &&
                    !ReferenceEquals(focus, this))
                {
                    IsFocused = false;
                }
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Asks the manager to delete the comment keyed by the cell's tuple string. The cached
        /// comment is dropped at once, while HasComment is cleared only in the success callback.
        /// </summary>
        public void DeleteComment()
        {
            if (CommentManager == null)
                return;
            CommentManager.DeleteComment(CellData.GetTupleString(),
                () =>
                {
                    CellData.HasComment = false;
                    UpdateHasComment();
                },
                e =>
                {
                });

            CellDataComment = null;
        }

        public void EditComment()
        {
            if (CommentManager == null)
                return;
            // The editor receives this cell as content; the entered text is handled in
            // OnCommentEditorClosed after the dialog closes.
            var wnd = new FloatingWindow
            {
                Title = "Comment Editor",
                Buttons = Buttons.CommonWindowButtons.OkCancelButtons,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Width = 400,
                Height = 300,
                Content = new PivotEditorCellCommentEditorControl { Cell = this }
            };

            wnd.Closed += OnCommentEditorClosed;
            wnd.ShowDialog();
        }

        /// <summary>
        /// The previous edit box's LostFocus handler is removed first, so a replaced template
        /// cannot commit from a box that is no longer shown.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_editBox != null)
                _editBox.LostFocus -= EditBoxOnLostFocus;

            _editBox = null;

            if (IsEditState)
            {
                _editBox = (TextBox)GetTemplateChild("editBox");
                _editBox.Text = InputText;

                if (_editBox != null)
                {
                    _editBox.Focus();
                    // The caret goes after the seeded text, so a typed first character is followed
                    // by the next keystrokes rather than overwritten.
                    _editBox.SelectionStart = _editBox.Text.Length;
                    _editBox.LostFocus += EditBoxOnLostFocus;
                }
            }

            UpdateVisualState();
            UpdateValidation();
        }

        /// <summary>
        /// LostFocus is unhooked before leaving edit state, so the focus loss that follows cannot
        /// commit the text that was just cancelled.
        /// </summary>
        protected void CancelEdit()
        {
            if (_editBox != null)
            {
                _editBox.LostFocus -= EditBoxOnLostFocus;
            }

            PivotGrid.CancelCellEdit(this);

            IsEditState = false;
        }

        /// <summary>
        /// Requires an existing edit box. Example: stored Value "12" and box text "12" sends
        /// nothing, while "12.5" goes to CommitCellEdit; edit state ends either way.
        /// </summary>
        protected void CommitEdit()
        {
            _editBox.LostFocus -= EditBoxOnLostFocus;

            if (!string.Equals(_editBox.Text, PivotCellRange.Value))
            {
                PivotGrid.CommitCellEdit(this, _editBox.Text);
            }

            IsEditState = false;
        }

        /// <summary>
        /// Controls are recycled across ranges, so each range change unhooks the old range and
        /// resets the comment cache, read-only state, comment flag, input text and color overrides
        /// before the new range is hooked.
        /// </summary>
        protected override void OnCellRangeChanged(ICellRange oldCellRange)
        {
            base.OnCellRangeChanged(oldCellRange);

            OnPropertyChanged("PivotCellRange");

            if (oldCellRange != null)
                ((PivotEditorDataCellRange)oldCellRange).PropertyChanged -= OnCellRangePropertyChanged;

            UpdateReadonlyState();

            CellDataComment = null;
            _isCommentLoaded = false;

            UpdateHasComment();
            UpdateInputText();

            if (PivotCellRange != null)
            {
                PivotCellRange.PropertyChanged += OnCellRangePropertyChanged;
                int bgcolor = PivotCellRange.CellData.BackColor;
                int forecolor = PivotCellRange.CellData.ForeColor; ;
                // Int32.MinValue marks "no color", leaving the override null; any other value is
                // turned into a solid brush through ColorHelper.FromRgb.
                BackgroundOverride = bgcolor != Int32.MinValue ? new SolidColorBrush(ColorHelper.FromRgb(bgcolor)) : null;
                ForegroundOverride = forecolor != Int32.MinValue ? new SolidColorBrush(ColorHelper.FromRgb(forecolor)) : null;
            }

            UpdateVisualState();
            UpdateValidation();
        }

        /// <summary>
        /// Focus affects whether the control may be recycled, so CanReuse is recomputed.
        /// </summary>
        protected override void OnIsFocusedChanged()
        {
            base.OnIsFocusedChanged();

            UpdateCanReuseState();
        }

        /// <summary>
        /// Enter commits when editing and always moves on to the next cell. Escape cancels. F2
        /// starts editing only on writable cells. The keypad decimal key inserts the culture's
        /// separator instead of the key's own character.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        if (IsEditState)
                        {
                            CommitEdit();
                        }
                        e.Handled = true;
                        PivotGrid.FocusNextCell();
                        break;
                    }
                case Key.Escape:
                    {
                        if (IsEditState)
                        {
                            CancelEdit();
                        }

                        // Focus is deferred through the dispatcher so it runs after the edit-state
                        // change has been processed.
                        Dispatcher.BeginInvoke(() => Focus());

                        e.Handled = true;
                        break;
                    }
                case Key.F2:
                    {
                        if (!IsReadonly)
                        {
                            IsEditState = true;
                            e.Handled = true;
                        }
                        break;
                    }
                // Example with separator ",": text "1234" with "23" selected (start 1, length 2)
                // becomes "14", then "1,4", and the caret is placed at 2.
                case Key.Decimal:
                    {
                        if (IsEditState)
                        {
                            InputText += NumberDecimalSeparator;

                            int caretPosition = _editBox.SelectionStart;

                            string text = _editBox.Text;

                            if (_editBox.SelectionLength > 0)
                            {
                                text = text.Remove(caretPosition, _editBox.SelectionLength);
                            }

                            _editBox.Text = text.Insert(_editBox.SelectionStart, NumberDecimalSeparator);
                            _editBox.Select(caretPosition + 1, 0);
                            InputText = _editBox.Text;
                            e.Handled = true;
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }
                        break;
                    }
                default:
                    {
                        base.OnKeyDown(e);
                        break;
                    }
            }


        }

        /// <summary>
        /// Taken from the current culture, so the keypad decimal key types "," or "." to match the
        /// user's number format.
        /// </summary>
        protected string NumberDecimalSeparator
        {
            get
            {
                return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
        }

        /// <summary>
        /// Single control characters other than backspace are ignored. The first other input on a
        /// writable, non-editing cell starts editing and becomes the initial text, with backspace
        /// starting from an empty box.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            if (e.Text != null && e.Text.Length == 1)
            {
                char ch = e.Text[0];

                if (Char.IsControl(ch) && (ch != '\b'))
                {
                    return;
                }
            }
            if (!IsEditState)
            {
                if (!IsReadonly)
                {
                    IsEditState = true;
                    InputText = (e.Text == "\b") ? String.Empty : e.Text;
                }
            }
        }

        private void AttachPivotGrid(PivotEditorGrid pivotGrid)
        {
            pivotGrid.IsReadonlyChanged += OnPivotGridReadonlyChanged;
        }

        private void DetachPivotGrid(PivotEditorGrid pivotGrid)
        {
            pivotGrid.IsReadonlyChanged -= OnPivotGridReadonlyChanged;
        }

        private void EnsureComment()
        {
        }

        /// <summary>
        /// Clears any shown validation error while typing and listens to global left clicks so that
        /// a click outside the cell commits.
        /// </summary>
        private void OnBeginEdit()
        {
            this.ClearValidationError();
            MouseXm.MouseLeftButtonDown += MouseServiceOnMouseLeftButtonDown;
        }

        /// <summary>
        /// Commits only when the click source is a UIElement outside this cell's visual tree and an
        /// edit box exists.
        /// </summary>
        private void MouseServiceOnMouseLeftButtonDown(object sender, MouseButtonEventArgsXm e)
        {
            var visual = e.OriginalSource as UIElement;

            if (visual != null && !visual.IsVisualDescendantOf(this) && _editBox != null)
            {
                CommitEdit();
            }
        }

        private void OnCommentLoadError(Exception obj)
        {
            _isCommentLoaded = true;
        }

        /// <summary>
        /// Marks loading finished; this also runs before UpdateComment in the dialog's fetch and
        /// create callbacks.
        /// </summary>
        private void OnCommentLoaded(CellDataComment comment)
        {
            CellDataComment = comment;
            IsCommentLoading = false;
            _isCommentLoaded = true;
        }

        /// <summary>
        /// Resets InputText to the stored value so the next edit starts from it unless a typed
        /// character replaces it.
        /// </summary>
        private void OnEndEdit()
        {
            MouseXm.MouseLeftButtonDown -= MouseServiceOnMouseLeftButtonDown;
            UpdateInputText();
        }

        private void OnIsEditStateChanged()
        {
            if (!IsEditState)
            {
                OnEndEdit();
            }
            else
            {
                OnBeginEdit();
            }

            UpdateCanReuseState();
        }

        /// <summary>
        /// Records whether Focus actually succeeded, rather than assuming it did.
        /// </summary>
        internal void SetFocus()
        {
            IsFocused = Focus();
        }

        /// <summary>
        /// A cell may be recycled only when it is neither editing nor focused.
        /// </summary>
        private void UpdateCanReuseState()
        {
            CanReuse = !IsEditState && !IsFocused;
        }

        /// <summary>
        /// Does nothing until a comment object exists. Otherwise it sends the new text to the
        /// manager and marks the cell data as commented without waiting for the result.
        /// </summary>
        private void UpdateComment(string commentText)
        {
            if (CellDataComment == null)
                return;

            CellDataComment.Text = commentText;

            CommentManager.UpdateComment(CellDataComment,
                                         () =>
                                         {
                                         },
                                         e =>
                                         {
                                         });
            CellData.HasComment = true;
            UpdateHasComment();
        }

        private void UpdateHasComment()
        {
            HasComment = CellData.HasComment;
        }

        private void UpdateInputText()
        {
            InputText = PivotCellRange.Value;
        }

        private void UpdateReadonlyState()
        {
            // Read-only if the whole grid is read-only or the cell's value reports it cannot be
            // updated.
            IsReadonly = PivotGrid.IsReadonly || !CellData.Value.CanUpdate;
        }

        /// <summary>
        /// With no range, IsValid reads false, so the error branch runs with a null message.
        /// </summary>
        internal void UpdateValidation()
        {
            if (IsValid)
            {
                this.ClearValidationError();
            }
            else
            {
                this.SetValidationError(ValidationError);
            }
        }

        /// <summary>
        /// Priority is Readonly, then Changed (the range holds an uncommitted change), then Normal.
        /// </summary>
        private void UpdateVisualState()
        {
            if (IsReadonly)
            {
                VisualStateManager.GoToState(this, "Readonly", true);
                return;
            }

            if ((PivotCellRange != null) && (PivotCellRange.IsChanged))
            {
                VisualStateManager.GoToState(this, "Changed", true);

                return;
            }

            VisualStateManager.GoToState(this, "Normal", true);
        }

        #region Event Handlers

        private void EditBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            CommitEdit();
        }

        /// <summary>
        /// "IsValid" re-runs validation and "LocalValue" refreshes the input text; every change
        /// refreshes the visual state because IsChanged may have moved.
        /// </summary>
        private void OnCellRangePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsValid":
                    UpdateValidation();
                    break;
                case "LocalValue":
                    UpdateInputText();
                    break;
            }

            UpdateVisualState();
        }

        /// <summary>
        /// Proceeds only when DialogResult is true. A cached comment is updated directly. An
        /// existing but unloaded comment is fetched and then updated. Otherwise a new comment is
        /// created and then updated.
        /// </summary>
        private void OnCommentEditorClosed(object sender, EventArgs eventArgs)
        {
            var wnd = (FloatingWindow)sender;

            if (!wnd.DialogResult.GetValueOrDefault() ||
                !wnd.DialogResult.HasValue)
            {
                return;
            }

            var editor = (PivotEditorCellCommentEditorControl)wnd.Content;
            string commentText = editor.CommentText;

            if (_cellDataComment != null)
            {
                UpdateComment(commentText);
            }
            else if (CellData.HasComment)
            {
                CommentManager.GetComment(CellData.GetTupleString(),
                                          comment =>
                                          {
                                              OnCommentLoaded(comment);
                                              UpdateComment(commentText);
                                          },
                                          OnCommentLoadError);
            }
            else
            {
                CommentManager.CreateComment(CellData.GetTupleString(),
                                             comment =>
                                             {
                                                 OnCommentLoaded(comment);
                                                 UpdateComment(commentText);
                                             },
                                             OnCommentLoadError);
            }
        }

        /// <summary>
        /// Re-evaluates read-only state whenever the grid toggles its own read-only flag.
        /// </summary>
        private void OnPivotGridReadonlyChanged(object sender, EventArgs eventArgs)
        {
            UpdateReadonlyState();
        }

        #endregion
    }
}
