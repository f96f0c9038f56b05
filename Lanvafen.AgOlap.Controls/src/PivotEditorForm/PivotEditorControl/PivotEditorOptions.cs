/*
 * Holds the pivot editor's row and column level margin flags, both false by default, and raises
 * PropertyChanged with the property name whenever either is set. PivotEditorExtensions registers
 * one instance as the default IPivotEditorOptions service, so every reader of that default
 * provider shares the same flags and their notifications.
 */
using System.ComponentModel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// Represents configuration information about Pivot Editor.
    /// </summary>
    internal class PivotEditorOptions : IPivotEditorOptions, INotifyPropertyChanged
    {
        bool _isRowLevelMarginEnabled = false;
        bool _isColumnLevelMarginEnabled = false;

        #region IPivotEditorOptions Members

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsRowLevelMarginEnabled
        {
            get { return _isRowLevelMarginEnabled; }
            set
            {
                // The value is not compared first, so assigning the current value again still
                // raises PropertyChanged.
                _isRowLevelMarginEnabled = value;
                OnPropertyChanged("IsRowLevelMarginEnabled");
            }
        }

        public bool IsColumnLevelMarginEnabled
        {
            get { return _isColumnLevelMarginEnabled; }
            set
            {
                _isColumnLevelMarginEnabled = value;
                OnPropertyChanged("IsColumnLevelMarginEnabled");
            }
        }

        #endregion

        #region Helper methods

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local avoids invoking a handler that was unsubscribed after
            // the null check.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion 
    }
}
