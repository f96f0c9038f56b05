/*
 * Runs a callback whenever the left or right mouse button is pressed anywhere in the application's
 * main window. It can optionally unsubscribe after the first click. The handlers are added with
 * handledEventsToo set to true, so clicks that child controls have already handled still reach it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace garsaNex.UI.Controls
{
internal class RootClickDetector : IDisposable
{
    private readonly MouseButtonEventHandler _mouseGlobalHandler;
    private readonly UIElement _rootVisual;
    private bool _isDisposed;

    public RootClickDetector(Action onRootClick, bool autoDispose)
    {
        _rootVisual = Application.Current.MainWindow;
        // The delegate is kept in a field so Dispose can remove this exact instance.
        _mouseGlobalHandler = (sender, args) =>
        {
            onRootClick();
            if (autoDispose)
            {
                Dispose();
            }
        };

        _rootVisual.AddHandler(UIElement.MouseLeftButtonDownEvent,
            _mouseGlobalHandler, true);
        _rootVisual.AddHandler(UIElement.MouseRightButtonDownEvent,
            _mouseGlobalHandler, true);
    }

    public void Dispose()
    {
        // A second Dispose, such as an explicit call after auto-dispose, does nothing.
        if (_isDisposed == true)
        {
            return;
        }

        _rootVisual.RemoveHandler(UIElement.MouseLeftButtonDownEvent,
            _mouseGlobalHandler);
        _rootVisual.RemoveHandler(UIElement.MouseRightButtonDownEvent,
            _mouseGlobalHandler);
        _isDisposed = true;
    }
}
}
