using System;
using System.ComponentModel;

namespace garsaNex.Core.Extensions
{
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Calls callback on every change of the named property of source, until it returns true.
        /// </summary>
        public static void InvokeOnPropertyChanged(this INotifyPropertyChanged source, string propertyName, Func<bool> callback)
        {
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if ((string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName) && callback())
                    source.PropertyChanged -= handler;
            };
            source.PropertyChanged += handler;
        }
    }
}
