using System;
using garsaNex.Core;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// A flag raised for the span of a using block; nested suspensions keep it raised until the
    /// outermost one ends.
    /// </summary>
    public class BoolSuspender
    {
        private int count;

        public bool IsSuspended
        {
            get { return count > 0; }
        }

        public static IDisposable Suspend(BoolSuspender suspender)
        {
            return new DelegateDisposable(() => suspender.count++, () => suspender.count--);
        }
    }
}
