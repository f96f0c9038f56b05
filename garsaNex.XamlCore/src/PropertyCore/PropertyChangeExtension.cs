using System;
using System.Windows;
using garsaNex.Core;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.PropertyCore
{
    public static class PropertyChangeExtension
    {
        /// <summary>
        /// Calls the handler on every change of the property until the returned subscription is
        /// disposed; the handler gets that subscription too, so it can end it.
        /// </summary>
        public static IDisposable OnPropertyChanged(this DependencyObject dependencyObject, DependencyProperty dp, Action<IDisposable, PropertyChangedEventArgsEx> handler)
        {
            EventHandler<PropertyChangedEventArgsEx> changed = null;
            var subscription = new DelegateDisposable(() => dependencyObject.RemoveValueChanged(dp, changed));
            changed = (s, e) => handler(subscription, e);
            dependencyObject.AddValueChanged(dp, changed);
            return subscription;
        }
    }
}
