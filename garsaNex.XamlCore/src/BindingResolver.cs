using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Evaluates a binding in the context of a target element (so ElementName and RelativeSource
    /// resolve there) and hands each non-null value it yields to a callback. The binding is set on a
    /// free slot property of the target; this object follows that slot.
    /// </summary>
    public class BindingResolver : DependencyObject, IDisposable
    {
        private static readonly List<DependencyProperty> slots = new List<DependencyProperty>();

        private static readonly DependencyProperty ValueProperty = DependencyPropertyManager.Register(
            "Value", typeof(object), typeof(BindingResolver), new PropertyMetadata(null, OnValueChanged));

        private readonly Action<object> onResolved;
        private readonly bool once;
        private DependencyObject target;
        private DependencyProperty slot;

        /// <summary>
        /// With once set, only the first non-null value is handed on and the resolver then lets go of
        /// the target.
        /// </summary>
        public BindingResolver(DependencyObject target, Binding binding, Action<object> onResolved, bool once)
        {
            this.target = target;
            this.onResolved = onResolved;
            this.once = once;
            slot = GetFreeSlot(target);
            BindingOperations.SetBinding(target, slot, binding);
            BindingOperations.SetBinding(this, ValueProperty, new Binding { Path = new PropertyPath(slot), Source = target });
        }

        public void Dispose()
        {
            if (target == null)
            {
                return;
            }
            BindingOperations.ClearBinding(this, ValueProperty);
            target.ClearValue(slot);
            target = null;
        }

        private static DependencyProperty GetFreeSlot(DependencyObject target)
        {
            lock (slots)
            {
                foreach (var slot in slots)
                {
                    if (target.ReadLocalValue(slot) == DependencyProperty.UnsetValue)
                    {
                        return slot;
                    }
                }
                var newSlot = DependencyPropertyManager.RegisterAttached("Slot" + slots.Count, typeof(object), typeof(BindingResolver), new PropertyMetadata(null));
                slots.Add(newSlot);
                return newSlot;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var resolver = (BindingResolver)d;
            if (e.NewValue == null || resolver.target == null)
            {
                return;
            }
            if (resolver.once)
            {
                resolver.Dispose();
            }
            resolver.onResolved(e.NewValue);
        }
    }
}
