/*
 * Shows the comment text of one pivot editor grid cell in a text box and keeps it current.
 * Assigning Cell moves the PropertyChanged subscription from the old cell to the new one and loads
 * the new cell's comment. Later changes to the cell's CellDataComment reload it. A cell without a
 * comment shows an empty box.
 */
using System.ComponentModel;
using System.Windows.Controls;
using garsaNex.Core.Monads;
using CellDataComment=Lanvafen.Olap.Core.Data.CellDataComment;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public partial class PivotEditorCellCommentEditorControl : UserControl
    {
        private PivotEditorGridCellControl _cellControl;

        public PivotEditorCellCommentEditorControl()
        {
            InitializeComponent();
        }

        public PivotEditorGridCellControl Cell
        {
            get { return _cellControl; }
            set
            {
                // Returning on the same cell keeps the handler from being attached twice.
                if (_cellControl == value)
                    return;

                if (_cellControl != null)
                    _cellControl.PropertyChanged -= OnCellControlPropertyChanged;

                _cellControl = value;

                if (_cellControl != null)
                    _cellControl.PropertyChanged += OnCellControlPropertyChanged;

                // When Cell is set to null, OnCommentChanged returns at once, so the box keeps the
                // previous cell's text.
                OnCommentChanged();
            }
        }

        public string CommentText
        {
            get { return _textBox.Text; }
            // Null becomes an empty string, so a missing comment clears the box.
            set { _textBox.Text = value ?? string.Empty; }
        }

        private void OnCommentChanged()
        {
            if (_cellControl == null)
                return;

            UpdateCommentText();
        }

        private void UpdateCommentText()
        {
            // Gives the comment's Text, or null when the cell has no CellDataComment.
            CommentText = Monads.Return(_cellControl.CellDataComment, c => c.Text, null);
        }

        private void OnCellControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Must match the cell's property name exactly; notifications for other properties
                // are ignored.
                case "CellDataComment":
                    UpdateCommentText();
                    break;
            }
        }
    }
}
