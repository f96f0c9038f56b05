/*
 * Holds a resource source object, registers itself weakly with SkinnedResourceDictionary, and lets
 * internal callers make bindings re-read Source through PropertyChanged.
 */
namespace garsaNex.XamlCore.Theming
{
    using System;
    using System.Windows;
    using System.ComponentModel;

    public class SkinnedResourceDictionarySource:INotifyPropertyChanged
    {

        public object Source { get; private set; }

        public SkinnedResourceDictionarySource(object source)
        {
            this.Source = source;
            // The WeakReference lets this instance be collected despite registration.
            SkinnedResourceDictionary.sources.Add(new WeakReference(this));
        }

        internal void UpdateResource()
        {
            // Source is unchanged; the event only makes bound targets re-read it.
            this.OnPropertyChanged("Source");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copying the handler avoids a null call if the last subscriber leaves after the
            // check.
            var e = this.PropertyChanged;
            if (e != null)
            {
                e(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
    }
}
