/*
 * Keeps one Listener for each watched key in a dictionary. Add makes the listener on first use,
 * and later handlers for that key only join its Changed event. Each Listener is a DependencyObject
 * whose Value is bound to the property on Target, so the binding notices changes and the value
 * callback raises Changed. Add reads Target, so it belongs between Attach and Detach; OnDetach
 * disposes every listener.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Reports value changes of the target's properties, named by dependency property or by path (which
    /// also reaches CLR properties that raise PropertyChanged). Each watched property gets one listener
    /// bound to it; the listener goes when its last handler is removed.
    /// </summary>
    public class PropertyChangeService : ServiceBase<DependencyObject>
    {
        /// <summary>
        /// Keyed by the DependencyProperty object or by the name string, so one property watched
        /// both ways gets two separate listeners and bindings.
        /// </summary>
        private readonly Dictionary<object, Listener> listeners = new Dictionary<object, Listener>();

        public void AddValueChanged(DependencyProperty dp, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Add(dp, new PropertyPath(dp), handler);
        }

        public void RemoveValueChanged(DependencyProperty dp, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Remove(dp, handler);
        }

        public void AddValueChanged(string propertyName, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Add(propertyName, new PropertyPath(propertyName), handler);
        }

        public void RemoveValueChanged(string propertyName, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Remove(propertyName, handler);
        }

        private void Add(object property, PropertyPath path, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Listener listener;
            if (!listeners.TryGetValue(property, out listener))
            {
                // Bound to the current Target; the listener stays on that object until it is
                // disposed.
                listeners[property] = listener = new Listener(Target, property, path);
            }
            listener.Changed += handler;
        }

        private void Remove(object property, EventHandler<PropertyChangedEventArgsEx> handler)
        {
            Listener listener;
            if (!listeners.TryGetValue(property, out listener))
            {
                // Removing a handler from a property that was never watched does nothing.
                return;
            }
            listener.Changed -= handler;
            // Changed is null once its last handler is gone; removing a handler that was never
            // added leaves it unchanged.
            if (!listener.HasHandlers)
            {
                listener.Dispose();
                listeners.Remove(property);
            }
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            // Clearing the dictionary as well lets the service be attached again later with no
            // stale listeners.
            foreach (var listener in listeners.Values)
            {
                listener.Dispose();
            }
            listeners.Clear();
        }

        /// <summary>
        /// Its Value is bound one way to the watched property, so every change of that property runs the
        /// change callback.
        /// </summary>
        private class Listener : DependencyObject, IDisposable
        {
            private static readonly DependencyProperty ValueProperty = DependencyPropertyManager.Register(
                "Value", typeof(object), typeof(Listener), new PropertyMetadata(null, OnValueChanged));

            private readonly DependencyObject source;
            private readonly object property;

            public Listener(DependencyObject source, object property, PropertyPath path)
            {
                this.source = source;
                this.property = property;
                // If the binding transfers the first value at once, OnValueChanged finds no
                // handler yet, because Add subscribes only after construction.
                BindingOperations.SetBinding(this, ValueProperty, new Binding { Path = path, Source = source, Mode = BindingMode.OneWay });
            }

            public event EventHandler<PropertyChangedEventArgsEx> Changed;

            public bool HasHandlers
            {
                get { return Changed != null; }
            }

            public void Dispose()
            {
                // Handlers go first because clearing the binding returns Value to its default
                // null, which would otherwise be reported as a change.
                Changed = null;
                BindingOperations.ClearBinding(this, ValueProperty);
            }

            private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var listener = (Listener)d;
                var handler = listener.Changed;
                if (handler != null)
                {
                    // The sender is the watched object, not the listener, and the args carry the
                    // key the property was added under.
                    handler(listener.source, new PropertyChangedEventArgsEx(listener.source, e.OldValue, e.NewValue, listener.property));
                }
            }
        }
    }
}
