using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using garsaNex.Core;

namespace garsaNex.XamlCore.Interactivity
{
    public static class BindingProxyUtil
    {
        /// <summary>
        /// Attached properties that carry proxied bindings, reused on each target while free.
        /// </summary>
        private static readonly List<DependencyProperty> proxyProperties = new List<DependencyProperty>();

        /// <summary>
        /// Sets the binding on a free attached property of the target, so that it resolves in the
        /// target's place in the tree, and binds the owner's property to that one. Disposing clears
        /// both.
        /// </summary>
        public static IDisposable CreateProxy(DependencyObject target, BindingBase binding, DependencyObject owner, DependencyProperty property)
        {
            var proxyProperty = proxyProperties.FirstOrDefault(p => target.ReadLocalValue(p) == DependencyProperty.UnsetValue);
            if (proxyProperty == null)
            {
                proxyProperty = DependencyPropertyManager.RegisterAttached("__bindingProxy" + proxyProperties.Count, typeof(object), typeof(BindingProxyUtil), new PropertyMetadata(null));
                proxyProperties.Add(proxyProperty);
            }

            BindingOperations.SetBinding(target, proxyProperty, binding);
            BindingOperations.SetBinding(owner, property, new Binding { Path = new PropertyPath(proxyProperty), Source = target });
            return new DelegateDisposable(() =>
            {
                BindingOperations.ClearBinding(owner, property);
                target.ClearValue(proxyProperty);
            });
        }
    }
}
