using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.EventCore
{
    /// <summary>
    /// Routed events on UIElements: handlers are kept per element, and RaiseEvent calls those of the
    /// element (Direct), of the element and then its visual ancestors (Bubble), or of the ancestors
    /// from the root down to the element (Tunnel). Each handler gets the element it was added to as
    /// sender.
    /// </summary>
    public static class EventManager
    {
        private static readonly DependencyProperty HandlersProperty = DependencyPropertyManager.RegisterAttached(
            "Handlers", typeof(Dictionary<RoutedEvent, List<Tuple<Delegate, bool>>>), typeof(EventManager), new PropertyMetadata(null));

        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            return new RoutedEvent(name, routingStrategy, handlerType, ownerType);
        }

        /// <summary>
        /// With handledEventsToo the handler is called even after an earlier one set Handled.
        /// </summary>
        public static void AddHandler(UIElement element, RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            element.GetValueOrCreate(HandlersProperty, () => new Dictionary<RoutedEvent, List<Tuple<Delegate, bool>>>())
                   .GetValueOrCreate(routedEvent, () => new List<Tuple<Delegate, bool>>())
                   .Add(Tuple.Create(handler, handledEventsToo));
        }

        /// <summary>
        /// Removes the handler added last that equals this one; does nothing when there is none.
        /// </summary>
        public static void RemoveHandler(UIElement element, RoutedEvent routedEvent, Delegate handler)
        {
            var handlers = GetHandlers(element, routedEvent);
            var index = handlers.FindLastIndex(h => Equals(h.Item1, handler));
            if (index >= 0)
                handlers.RemoveAt(index);
        }

        public static void RaiseEvent(UIElement element, RoutedEventArgs args)
        {
            if (args.Source == null)
                args.Source = element;

            var strategy = args.RoutedEvent.RoutingStrategy;
            var route = strategy == RoutingStrategy.Direct
                ? new List<UIElement> { element }
                : element.VisualAncestorsAndSelf().OfType<UIElement>().ToList();
            if (strategy == RoutingStrategy.Tunnel)
                route.Reverse();

            foreach (var target in route)
            {
                // A copy, so handlers may add or remove handlers while the event runs.
                foreach (var handler in GetHandlers(target, args.RoutedEvent).ToArray())
                {
                    if (args.Handled && !handler.Item2)
                        continue;
                    try
                    {
                        handler.Item1.DynamicInvoke(target, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

        private static List<Tuple<Delegate, bool>> GetHandlers(UIElement element, RoutedEvent routedEvent)
        {
            var handlers = element.GetValue<Dictionary<RoutedEvent, List<Tuple<Delegate, bool>>>>(HandlersProperty);
            return handlers == null ? new List<Tuple<Delegate, bool>>() : handlers.GetValueOrDefault(routedEvent, new List<Tuple<Delegate, bool>>());
        }
    }
}
