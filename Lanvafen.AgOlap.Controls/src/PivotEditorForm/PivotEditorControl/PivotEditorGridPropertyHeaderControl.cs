/*
 * A header cell that shows a custom property's name in the pivot editor and raises change notices
 * for binding. Each time its cell range changes, it copies the header text from a
 * PropertyHeaderDescriptionCellRange.
 */
using System.ComponentModel;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridPropertyHeaderControl : PivotGridCellRangeControl, INotifyPropertyChanged
    {
        private string _property;

        public PivotEditorGridPropertyHeaderControl()
        {
            DefaultStyleKey = typeof(PivotEditorGridPropertyHeaderControl);
        }

        protected override void OnCellRangeChanged(ICellRange oldCellRange)
        {
            base.OnCellRangeChanged(oldCellRange);
            var cellRange = CellRange as PropertyHeaderDescriptionCellRange;
            // Any other range type, or no range, falls back to null and still raises the change.
            Property = cellRange.Return(c => c.Header, null);
        }

        public string Property
        {
            get { return _property; }
            private set
            {
                _property = value;
                OnPropertyChanged("Property");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
