using System;
using garsaNex.Core.Extensions;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Runs an action on the dispatcher once Delay has passed since the last Trigger, so a burst
    /// of triggers (keystrokes in a search box) runs it once.
    /// </summary>
    public class DelayedTriggerAction
    {
        private readonly Action _action;
        private IDisposable _pending;

        public DelayedTriggerAction(Action action)
        {
            _action = action;
        }

        public TimeSpan Delay { get; set; }

        /// <summary>
        /// Cancels the run still pending, if any, and schedules a new one after Delay.
        /// </summary>
        public void Trigger()
        {
            _pending = _pending.DisposeExchange(TimerUtil.DelayedExecute(Delay, _action));
        }
    }
}
