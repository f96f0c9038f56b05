/*
 * Raises a canvas element above its siblings while it is dragged and drops it back afterwards. An
 * attached boolean property switches this on per element: setting it subscribes the element to the
 * drag start and drag complete events of DraggableBehavior, and clearing it unsubscribes.
 */
using System.Windows;
using System.Windows.Controls;
using garsaNex.XamlCore;
using garsaNex.XamlCore.EventCore;
using RoutedEventArgs = garsaNex.XamlCore.EventCore.RoutedEventArgs;

namespace garsaNex.Behaviors.DraggableBehavior
{
    public static class ZIndexHelper
    {
        /// <summary>
        /// Defaults to false, so no drag handlers are attached until the property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyPropertyManager.RegisterAttached(
                "IsEnabled", // property name
                typeof(bool), // property type 
                typeof(ZIndexHelper), // declaring type
                new PropertyMetadata(
                    false, // default value
                    OnIsEnabledPropertyChanged) // change callback
            );

        public static bool GetIsEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(UIElement element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        private static void OnDragComplete(object sender, RoutedEventArgs e)
        {
            UIElement element = (UIElement)sender;
            // Resets the z-index to 0 rather than to whatever value it held before the drag. The
            // cast throws if the sender is not a UIElement.
            Canvas.SetZIndex(element, 0);
        }

        private static void OnDragStart(object sender, RoutedEventArgs routedEventArgs)
        {
            UIElement element = (UIElement)sender;
            // While dragging, 1000 keeps the element above any sibling with a lower z-index.
            Canvas.SetZIndex(element, 1000);
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // if the value was previously enabled, remove the handlers
            if ((bool)e.OldValue)
            {
                // Removing before adding means a true-to-true change leaves one handler pair, not
                // two.
                DraggableBehavior.RemoveDragStartHandler(d, OnDragStart);
                DraggableBehavior.RemoveDragCompleteHandler(d, OnDragComplete);
            }

            // if the new value is enabled, add the handlers
            if ((bool)e.NewValue)
            {
                DraggableBehavior.AddDragStartHandler(d, OnDragStart);
                DraggableBehavior.AddDragCompleteHandler(d, OnDragComplete);
            }
        }
    }
}
