using System;
using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.Interactivity
{
    public static class InteractivityHelper
    {
        /// <summary>
        /// The property itself when the target's type has it (its owner or a base of it); otherwise the
        /// target type's property of the same name (Control.Background on a Border is Border.Background),
        /// else the property as given (an attached one).
        /// </summary>
        public static DependencyProperty ResolveProperty(DependencyObject target, DependencyProperty property)
        {
            if (target == null || property.OwnerType.IsInstanceOfType(target))
                return property;
            return DependencyPropertyManager.GetDependencyProperty(property.Name, target.GetType()) ?? property;
        }

        /// <summary>
        /// Moves the binding of the owner's property to the target, so that it resolves (ElementName,
        /// RelativeSource, DataContext) where the target sits in the tree; the owner's property follows
        /// it. Null when the property has no binding.
        /// </summary>
        public static IDisposable ProxifyBindingProperty(this DependencyObject owner, DependencyObject target, DependencyProperty property)
        {
            var binding = BindingOperations.GetBindingBase(owner, property);
            return binding == null ? null : BindingProxyUtil.CreateProxy(target, binding, owner, property);
        }
    }
}
