using System.ComponentModel;

using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Data cell of the pivot grid: shows the cell data its generator hands it.
    /// </summary>
    public class PivotGridCellControl : PivotGridCellRangeControl, INotifyPropertyChanged
    {
        private CellData _cellData;

        public PivotGridCellControl()
        {
            // The control takes its template from the style keyed by this type, not from the base
            // class style.
            DefaultStyleKey = typeof(PivotGridCellControl);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CellData CellData
        {
            get
            {
                return _cellData;
            }
            set
            {
                // Assigning the current value raises nothing.
                if (_cellData == value)
                {
                    return;
                }

                _cellData = value;
                OnPropertyChanged("CellData");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave it null.
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
