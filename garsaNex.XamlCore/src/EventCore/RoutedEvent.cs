using System;

namespace garsaNex.XamlCore.EventCore
{
    /// <summary>
    /// Identifies a routed event registered through EventManager.
    /// </summary>
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            Name = name;
            RoutingStrategy = routingStrategy;
            HandlerType = handlerType;
            OwnerType = ownerType;
        }

        public string Name { get; private set; }

        public RoutingStrategy RoutingStrategy { get; private set; }

        /// <summary>
        /// The delegate type of the event's handlers.
        /// </summary>
        public Type HandlerType { get; private set; }

        public Type OwnerType { get; private set; }
    }
}
