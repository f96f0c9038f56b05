/*
 * Runs a check on every layout pass of an element until the check first returns true, then stops
 * listening for layout updates.
 */
using System;
using System.Windows;

namespace Lanvafen.AgOlap.Extensions.UIExtensions
{
    public static class FrameworkElementExtensions
    {
        public static void InvokeOnLayoutUpdatedUntil(this FrameworkElement element, Func<bool> action)
        {
            // Declared as null first so that the lambda can name itself and unsubscribe.
            EventHandler handler = null;
            handler = (param0, param1) =>
            {
                if (action())
                {
                    element.LayoutUpdated -= handler;
                }
            };
            element.LayoutUpdated += handler;
        }
    }
}
