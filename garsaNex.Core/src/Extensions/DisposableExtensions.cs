using System;

namespace garsaNex.Core.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the current disposable, if any, and returns the one that takes its place.
        /// </summary>
        public static IDisposable DisposeExchange(this IDisposable current, IDisposable next)
        {
            if (current != null)
                current.Dispose();
            return next;
        }
    }
}
