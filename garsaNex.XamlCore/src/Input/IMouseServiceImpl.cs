using System;
using System.Windows;
using System.Windows.Input;

namespace garsaNex.XamlCore.Input
{
    /// <summary>
    /// Describes the mouse button state.
    /// </summary>
    public enum MouseButtonState
    {
        /// <summary>
        /// Mouse button is pressed.
        /// </summary>
        Pressed = 0,

        /// <summary>
        /// Mouse button is released.
        /// </summary>
        Released = 1
    }


    /// <summary>
    /// Internal contract for the mouse tracking behind a mouse service; button states are reported
    /// as Pressed or Released.
    /// </summary>
    internal interface IMouseServiceImpl
    {
        #region Events

        event MouseButtonEventHandler MouseLeftButtonDown;
        event MouseButtonEventHandler MouseLeftButtonUp;
        event EventHandler MouseMove;
        event MouseButtonEventHandler MouseRightButtonDown;
        event MouseButtonEventHandler MouseRightButtonUp;

        #endregion

        #region Properties

        /// <summary>
        /// The pointer position relative to the host, and the last element under it.
        /// </summary>
        Point HostPoint { get; }
        UIElement LastElement { get; }
        MouseButtonState LeftButtonState { get; }
        MouseButtonState RightButtonState { get; }

        #endregion
    }
}
