using System;
using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Base of a service that serves one DependencyObject at a time: Target is set from Attach until
    /// Detach, and OnAttach/OnDetach run while it is set.
    /// </summary>
    public abstract class ServiceBase<T> : IDependencyObjectService<T> where T : DependencyObject
    {
        protected T Target { get; private set; }

        public bool IsDisposed { get; private set; }

        public IDependencyObjectService<T> Attach(T dependencyObject)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (Target != null)
            {
                throw new InvalidOperationException("The service is already attached to another object.");
            }
            Target = dependencyObject;
            OnAttach();
            return this;
        }

        /// <summary>
        /// Does nothing for an object the service is not attached to.
        /// </summary>
        public IDependencyObjectService<T> Detach(T dependencyObject)
        {
            if (Target != null && ReferenceEquals(Target, dependencyObject))
            {
                OnDetach();
                Target = null;
            }
            return this;
        }

        IDependencyObjectService IDependencyObjectService.Attach(DependencyObject dependencyObject)
        {
            return Attach((T)dependencyObject);
        }

        IDependencyObjectService IDependencyObjectService.Detach(DependencyObject dependencyObject)
        {
            return Detach(dependencyObject as T);
        }

        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }

        /// <summary>
        /// A service still attached is detached first.
        /// </summary>
        public virtual void Dispose()
        {
            if (Target != null)
            {
                Detach(Target);
            }
            IsDisposed = true;
        }
    }
}
