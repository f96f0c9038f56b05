using System;
using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Describes a service that attaches to a DependencyObject.
    /// </summary>
    public interface IDependencyObjectService : IDisposable
    {
        /// <summary>
        /// Attaches the service to a dependency property.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        IDependencyObjectService Attach(DependencyObject dependencyObject);

        /// <summary>
        ///  Detaches the service on a dependency property
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        IDependencyObjectService Detach(DependencyObject dependencyObject);

        /// <summary>
        /// Whether the service is already disposed.
        /// </summary>
        bool IsDisposed { get; }
    }

    /// <summary>
    /// Describes a service that attaches to a <typeparamref name="T"/> DependencyObject.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDependencyObjectService<in T> : IDependencyObjectService where T : DependencyObject
    {
        /// <summary>
        /// Attaches the service to a dependency property.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        new IDependencyObjectService<T> Attach(T dependencyObject);

        /// <summary>
        ///  Detaches the service on a dependency property
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        new IDependencyObjectService<T> Detach(T dependencyObject);
    }
}
