using System;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Class to implement the weak event listener pattern.
    /// </summary>
    /// <typeparam name="TInstance">The type of the listener.</typeparam>
    /// <typeparam name="TSource">The type of the source.</typeparam>
    /// <typeparam name="TEventArgs">The type of the event.</typeparam>
    internal class WeakEventListener<TInstance, TSource, TEventArgs> : IDisposable where TInstance : class
    {
        #region Private Constantes
        /// <summary>
        /// Only a weak reference is held, so subscribing this listener never keeps the listener
        /// instance alive.
        /// </summary>
        private readonly WeakReference _weakInstance;
        #endregion

        #region Constructors

        public WeakEventListener(TInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A null instance is rejected because a null target would look like a collected one
            // and detach at once.
            _weakInstance = new WeakReference(instance);
        }

        #endregion

        #region Properties

        /// <summary>
        ///  Gets or sets the detach action.
        /// </summary>
        /// <value>The detach action.</value>
        public Action<WeakEventListener<TInstance, TSource, TEventArgs>> OnDetachAction { get; set; }

        /// <summary>
        ///  Gets or sets the event action.
        /// </summary>
        /// <value>The event action.</value>
        public Action<TInstance, TSource, TEventArgs> OnEventAction { get; set; }

        #endregion

        #region Public Members

        /// <summary>
        /// The detach action is cleared after it runs, so a second Dispose does nothing and never
        /// detaches twice.
        /// </summary>
        public void Dispose()
        {
            if (OnDetachAction == null)
            {
                return;
            }

            OnDetachAction(this);
            OnDetachAction = null;
        }

        /// <summary>
        /// While the instance is alive the event is forwarded; once it has been collected, the
        /// first event to arrive detaches this listener instead.
        /// </summary>
        public void OnEvent(TSource source, TEventArgs eventArgs)
        {
            // The target is read once into a local so it cannot be collected between the check and
            // the call.
            var target = _weakInstance.Target as TInstance;

            if(target != null)
            {
                if (OnEventAction == null)
                {
                    return;
                }

                OnEventAction(target, source, eventArgs);
                return;
            }

            // Automatically detach when the target instance goes out of scope.
            Dispose();
        }

        #endregion
    }
}
