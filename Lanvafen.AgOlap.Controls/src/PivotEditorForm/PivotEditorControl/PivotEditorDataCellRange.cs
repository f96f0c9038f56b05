/*
 * Wraps a data cell for editing by keeping the user's text in LocalValue and comparing it with the
 * cell's display value to track whether it changed. Setting LocalValue updates IsChanged, resets
 * IsValid when the text matches again, and raises PropertyChanged for itself. IsChanged and
 * IsValid raise PropertyChanged only when their value actually changes. Value yields the edited
 * text while the cell is changed, and otherwise the underlying cell value as a string.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using System.ComponentModel;

    using garsaNex.Core.Monads;
    using garsaNex.UI.Panels.TablePanel;

    using Lanvafen.Olap.Core.Data;
    using PivotTable;


    public class PivotEditorDataCellRange: DataCellRange, INotifyPropertyChanged
    {
        private bool _isChanged;
        private bool _isValid;
        private string _localValue;
        private string _validationError;

        public PivotEditorDataCellRange(CellData cellData)
            : base(cellData)
        {
            // Seeds the edit text from the cell's display value, or null when the cell has no
            // value. Going through the LocalValue setter leaves IsChanged false.
            LocalValue = cellData.Value.Return(v => v.DisplayValue, null);
            // The backing field starts false, so a fresh cell is marked valid here.
            IsValid = true;
        }


        public string CellDataDisplayValue
        {
            get { return this.CellData.With(c => c.Value).Return(v => v.DisplayValue, null); }
        }

        public object CellDataValue
        {
            get { return this.CellData.With(c => c.Value).Return(v => v.Value, null); }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                if (_isChanged == value)
                {
                    return;
                }

                _isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid == value)
                {
                    return;
                }

                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public string LocalValue
        {
            get { return _localValue; }
            set
            {
                _localValue = value;
                // The comparison is ordinal and case sensitive. With a display value of "10",
                // setting "10.0" makes IsChanged true, and setting "10" again makes it false.
                IsChanged = !string.Equals(_localValue, CellData.With(c => c.Value).Return(v => v.DisplayValue, null));
                // Reverting to the original text clears any earlier invalid state. A changed value
                // keeps whatever IsValid was set by validation.
                if (!IsChanged)
                {
                    IsValid = true;
                }

                OnPropertyChanged("LocalValue");
            }
        }

        public string ValidationError
        {
            get { return _validationError; }
            set
            {
                _validationError = value;
                OnPropertyChanged("ValidationError");
            }
        }

        public string Value
        {
            get
            {
                // Unchanged cells report the raw value's ToString, not the display value. They
                // report an empty string when the cell or its value is missing.
                return this.IsChanged ? this.LocalValue : this.CellDataValue.Return(c => c.ToString(), string.Empty);
            }
        }

        public void RestoreDisplayValue()
        {
            // Setting LocalValue back to the display value clears IsChanged and sets IsValid true
            // through the setter.
            LocalValue = CellData.Value.DisplayValue;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
