/*
 * Hands a PerformOlapServiceAction call's outcome to its completed handlers, with the service's
 * answer as a string.
 */
using System;
using System.ComponentModel;

namespace Lanvafen.AgOlap.DataLoaderServiceReference
{
    /// <summary>
    /// The end of a PerformOlapServiceAction call; Result throws when Error is set.
    /// </summary>
    public class PerformOlapServiceActionCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Results from the channel's End call; the answer is the first element.
        /// </summary>
        private readonly object[] results;

        public PerformOlapServiceActionCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                // Throws if the call failed or was cancelled, so a failed call's results are never
                // read.
                this.RaiseExceptionIfNecessary();
                return (string)this.results[0];
            }
        }
    }
}
