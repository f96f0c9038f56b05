using System;
using System.Windows.Threading;

namespace garsaNex.Core.Extensions
{
    public static class TimerUtil
    {
        /// <summary>
        /// Runs the action once on the dispatcher after the delay. Disposing the result before then
        /// cancels it.
        /// </summary>
        public static IDisposable DelayedExecute(TimeSpan delay, Action action)
        {
            var timer = new DispatcherTimer { Interval = delay };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
            return new DelegateDisposable(timer.Stop);
        }
    }
}
