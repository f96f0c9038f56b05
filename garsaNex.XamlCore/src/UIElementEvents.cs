/*
 * Wraps MouseEnter and MouseLeave through EventHelper.FromEvent. It passes lambdas that subscribe
 * and unsubscribe a handler, and that handler ignores sender and args and only runs the callback.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Element mouse events as callbacks; disposing the result unsubscribes.
    /// </summary>
    public static class UIElementEvents
    {
        public static IDisposable OnMouseEnter(this UIElement uie, Action onMouseEnter)
        {
            // The MouseEventArgs are dropped, so the callback cannot read the mouse position.
            return EventHelper.FromEvent<UIElement, MouseEventHandler>(
                uie,
                (u, h) => u.MouseEnter += h,
                (u, h) => u.MouseEnter -= h,
                (o, e) => onMouseEnter());
        }

        public static IDisposable OnMouseLeave(this UIElement uie, Action onMouseLeave)
        {
            return EventHelper.FromEvent<UIElement, MouseEventHandler>(
                uie,
                (u, h) => u.MouseLeave += h,
                (u, h) => u.MouseLeave -= h,
                (o, e) => onMouseLeave());
        }
    }
}
