/*
 * Holds one key and one value and raises PropertyChanged only when a setter gets a different one.
 * Key is compared as strings, and Value with object.Equals, so assigning an equal boxed number or
 * an equal string raises nothing.
 */
using System.ComponentModel;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// One keyed value of a skin; a change of Key or Value is reported through PropertyChanged.
    /// </summary>
    public class ThemeResource : INotifyPropertyChanged
    {
        private string key;
        private object value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key
        {
            get { return key; }
            set
            {
                if (key == value)
                {
                    return;
                }
                key = value;
                OnPropertyChanged("Key");
            }
        }

        public object Value
        {
            get { return this.value; }
            set
            {
                // The static Equals accepts null on either side; null replaced by null counts as
                // no change.
                if (Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler that is removed between the check and the call from
            // leaving null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
