using System;

namespace garsaNex.Core
{
    /// <summary>
    /// Runs a delegate on the first Dispose.
    /// </summary>
    public class DelegateDisposable : IDisposable
    {
        private Action onDispose;

        public DelegateDisposable(Action onDispose)
        {
            this.onDispose = onDispose;
        }

        /// <summary>
        /// Runs onCreate at once and onDispose on the first Dispose.
        /// </summary>
        public DelegateDisposable(Action onCreate, Action onDispose)
            : this(onDispose)
        {
            onCreate();
        }

        public void Dispose()
        {
            var action = this.onDispose;
            this.onDispose = null;
            if (action != null)
                action();
        }
    }
}
