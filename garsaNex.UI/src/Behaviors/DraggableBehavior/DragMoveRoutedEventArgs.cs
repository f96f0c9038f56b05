/*
 * Carries one drag step through the custom routed event system: the vector moved and the element's
 * origin point. Both are fixed by the internal constructor and are read-only to handlers.
 */
using System.Windows;
using garsaNex.XamlCore;
using garsaNex.XamlCore.EventCore;
using RoutedEvent = garsaNex.XamlCore.EventCore.RoutedEvent;
using RoutedEventArgs = garsaNex.XamlCore.EventCore.RoutedEventArgs;

namespace garsaNex.Behaviors.DraggableBehavior
{
    public class DragMoveRoutedEventArgs : RoutedEventArgs
    {
        internal DragMoveRoutedEventArgs(RoutedEvent routedEvent, Vector dragDelta, Point originPoint)
            : base(routedEvent)
        {
            DragDelta = dragDelta;
            ElementOriginPoint = originPoint;
        }

        public Vector DragDelta { get; private set; }

        public Point ElementOriginPoint { get; private set; }
    }
}
