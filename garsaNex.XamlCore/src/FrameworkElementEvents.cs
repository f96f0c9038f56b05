/*
 * Wraps FrameworkElement lifecycle, layout, validation and data-context events as extension
 * methods that take plain callbacks and return an IDisposable subscription. Each method hands
 * EventHelper.FromEvent the element, a matching add and remove lambda, and a handler that unpacks
 * the event arguments into the callback's parameters. The size overloads with fewer parameters
 * route through the two-size overload.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.XamlCore
{
    public static class FrameworkElementEvents
    {
        public static IDisposable OnSizeChanged(
            this FrameworkElement fre,
            Action<Size, Size> onSizeChanged)
        {
            // The handler passes PreviousSize first, then NewSize; for example, growing from
            // 100x50 to 200x50 calls onSizeChanged((100,50), (200,50)).
            return EventHelper.FromEvent<FrameworkElement, SizeChangedEventHandler>(
                fre,
                (u, h) => u.SizeChanged += h,
                (u, h) => u.SizeChanged -= h,
                (o, e) => onSizeChanged(e.PreviousSize, e.NewSize));
        }

        public static IDisposable OnSizeChanged(
          this FrameworkElement fre,
          Action<Size> onSizeChanged)
        {
            // Drops the old size and forwards only the new one, so it gets the same subscription
            // and returned IDisposable as the two-size overload.
            return OnSizeChanged(fre,
                (oldSize, newSize) => onSizeChanged(newSize));
        }

        public static IDisposable OnSizeChanged(
          this FrameworkElement fre,
          Action onSizeChanged)
        {
            return OnSizeChanged(fre,
                (oldSize, newSize) => onSizeChanged());
        }

        public static IDisposable OnLayoutUpdated(
          this FrameworkElement fre,
          Action onLayoutUpdated)
        {
            return EventHelper.FromEvent<FrameworkElement, EventHandler>(
                fre,
                (u, h) => u.LayoutUpdated += h,
                (u, h) => u.LayoutUpdated -= h,
                (o, e) => onLayoutUpdated());
        }

        public static IDisposable OnLoaded(
          this FrameworkElement fre,
          Action onLoaded)
        {
            return EventHelper.FromEvent<FrameworkElement, RoutedEventHandler>(
                fre,
                (u, h) => u.Loaded += h,
                (u, h) => u.Loaded -= h,
                (o, e) => onLoaded());
        }

        public static IDisposable OnUnloaded(
          this FrameworkElement fre,
          Action onUnloaded)
        {
            return EventHelper.FromEvent<FrameworkElement, RoutedEventHandler>(
                fre,
                (u, h) => u.Unloaded += h,
                (u, h) => u.Unloaded -= h,
                (o, e) => onUnloaded());
        }

        public static IDisposable OnBindingValidationError(
          this FrameworkElement fre,
          Action<ValidationErrorEventAction, ValidationError>
              onBindingValidationError
            )
        {
            // Validation.Error is an attached routed event, so it is wired through
            // Validation.AddErrorHandler and RemoveErrorHandler rather than += and -=. e.Action
            // tells whether the error was added or removed.
            return EventHelper.FromEvent<FrameworkElement,
                EventHandler<ValidationErrorEventArgs>>(
                fre,
                (u, h) => Validation.AddErrorHandler(u, h),
                (u, h) => Validation.RemoveErrorHandler(u, h),
                (o, e) => onBindingValidationError(e.Action, e.Error));
        }

        public static IDisposable OnDataContextChanged(
          this FrameworkElement fre,
          Action<object, object> onDataContextChanged
            )
        {
            // The callback receives the old DataContext, then the new one, both typed as object.
            return EventHelper.FromEvent<FrameworkElement,
                DependencyPropertyChangedEventHandler>(
                fre,
                (u, h) => u.DataContextChanged += h,
                (u, h) => u.DataContextChanged -= h,
                (o, e) => onDataContextChanged(e.OldValue, e.NewValue));
        }
    }
}
