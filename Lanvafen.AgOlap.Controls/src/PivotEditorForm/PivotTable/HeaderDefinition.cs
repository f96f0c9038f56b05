/*
 * Holds bindable settings for one pivot table header. IsVisible and IsReadonly raise
 * PropertyChanged on every set, even when the value does not change, while Name and Size do not
 * notify. A new instance starts out visible.
 */
using System.ComponentModel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class HeaderDefinition : INotifyPropertyChanged
    {
        private bool _isVisible;
        private bool _isReadonly;

        public HeaderDefinition()
        {
            this.IsVisible = true;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            // The event fires after the field is stored, so a handler that reads IsVisible sees
            // the new value.
            set { _isVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public bool IsReadonly
        {
            get { return _isReadonly; }
            set { _isReadonly = value; OnPropertyChanged("IsReadonly"); }
        }

        public string Name { get; set; }

        public double? Size { get; set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
