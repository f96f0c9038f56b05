using System;

namespace garsaNex.XamlCore.EventCore
{
    /// <summary>
    /// Data of a routed event. A handler that sets Handled keeps the event from the handlers further
    /// on the route that were not added for handled events too.
    /// </summary>
    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs(RoutedEvent routedEvent)
            : this(routedEvent, null)
        {
        }

        public RoutedEventArgs(RoutedEvent routedEvent, object source)
        {
            RoutedEvent = routedEvent;
            Source = source;
        }

        public RoutedEvent RoutedEvent { get; private set; }

        /// <summary>
        /// The object the event is about; EventManager.RaiseEvent sets the element it is raised on
        /// when none was given.
        /// </summary>
        public object Source { get; internal set; }

        public bool Handled { get; set; }
    }
}
