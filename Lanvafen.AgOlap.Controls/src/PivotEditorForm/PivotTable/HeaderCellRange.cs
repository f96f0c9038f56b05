/*
 * Header range carrying search and text highlight state for the grid to observe. SearchHighlight
 * raises PropertyChanged on every set, even when the value is equal. The highlight start and
 * length raise the separate TextHighlightChanged event instead.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using System;
    using System.ComponentModel;

    using garsaNex.UI.Panels.TablePanel;


    public class HeaderCellRange : CellRange, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public event EventHandler TextHighlightChanged;
        private int _textHighlightStart;
        private int _textHighlightLength;
        private bool _searchHighlight;

        public bool SearchHighlight
        {
            get { return _searchHighlight; }
            set
            {
                _searchHighlight = value;
                OnPropertyChanged("SearchHighlight");
            }
        }

        public int TextHighlightStart
        {
            get { return _textHighlightStart; }
            set
            {
                _textHighlightStart = value;
                // Setting start and length one after the other raises TextHighlightChanged twice,
                // and the first handler sees the new start with the old length.
                OnTextHighlightChanged();
            }
        }

        public int TextHighlightLength
        {
            get { return _textHighlightLength; }
            set
            {
                _textHighlightLength = value;
                OnTextHighlightChanged();
            }
        }

        protected virtual void OnTextHighlightChanged()
        {
            var handler = TextHighlightChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
