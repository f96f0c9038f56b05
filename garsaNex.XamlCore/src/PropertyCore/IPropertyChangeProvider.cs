using System;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Provides access to a property that informs another object about changes.
    /// </summary>
    public interface IPropertyChangeProvider : IDisposable
    {
        /// <summary>
        /// Gets the source of the property.
        /// </summary>
        object Source { get; }

        /// <summary>
        /// Event that is raised when the property value has changed.
        /// Since this type implements <see cref="IDisposable"/>,
        /// this event will automatically unsubscribed on a call of <see cref="IDisposable.Dispose"/>
        /// </summary>
        event EventHandler<PropertyChangedEventArgsEx> PropertyChanged;
    }
}
