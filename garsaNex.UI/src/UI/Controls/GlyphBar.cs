/*
 * Provides a generic items control that shows items of type T directly, wraps any other item in a
 * new T, and keeps a list of the T items in step with collection changes. Each item entering or
 * leaving that list triggers the OnItemAdded or OnItemRemoved hook. GlyphBar uses it with
 * GlyphButton items and adds an Orientation dependency property that defaults to Horizontal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// T needs a parameterless constructor because GetContainerForItemOverride builds each
    /// container with new T().
    /// </summary>
    public class ItemsControlBase<T> : ItemsControl where T : FrameworkElement, new()
    {
        /// <summary>
        /// Holds only items that are T instances themselves, in arrival order. Containers generated
        /// for other items are never recorded here.
        /// </summary>
        protected System.Collections.Generic.List<T> containers { get; private set; }
        public ItemsControlBase()
        {
            containers = new System.Collections.Generic.List<T>();
        }

        /// <summary>
        /// Returning true for T items makes the ItemsControl use them as-is instead of generating a
        /// wrapper for them.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is T;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new T();
        }

        protected virtual void OnItemAdded(T item)
        {
        }

        protected virtual void OnItemRemoved(T item)
        {
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // OfType skips non-T items. For example, adding a string and a GlyphButton
                    // together adds one entry, not two.
                    foreach (var item in e.NewItems.OfType<T>())
                    {
                        containers.Add(item);
                        OnItemAdded(item);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.OfType<T>())
                    {
                        containers.Remove(item);
                        OnItemRemoved(item);
                    }
                    break;
                // Old items are removed before new ones are added, so OnItemRemoved for a replaced
                // item runs before OnItemAdded for its replacement.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.OldItems.OfType<T>())
                    {
                        containers.Remove(item);
                        OnItemRemoved(item);
                    }
                    foreach (var item in e.NewItems.OfType<T>())
                    {
                        containers.Add(item);
                        OnItemAdded(item);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // The list is copied first because removing from containers while enumerating
                    // it would throw. A Reset gives no usable OldItems, so every tracked item is
                    // dropped and each gets OnItemRemoved.
                    foreach (var item in this.containers.ToList())
                    {
                        containers.Remove(item);
                        OnItemRemoved(item);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // Move keeps the same items, so the tracked list does not change.
                    break;
                default:
                    // Other actions throw here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class GlyphBar : ItemsControlBase<GlyphButton>
    {
        public Orientation Orientation
        {
            get
            {
                return (Orientation) GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        public GlyphBar()
        {
            // Selects the default style keyed to GlyphBar instead of inheriting the ItemsControl
            // look.
            DefaultStyleKey = typeof (GlyphBar);
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyPropertyManager.Register(
                "Orientation",
                typeof (Orientation),
                typeof (GlyphBar),
                new PropertyMetadata(Orientation.Horizontal));
    }
}
