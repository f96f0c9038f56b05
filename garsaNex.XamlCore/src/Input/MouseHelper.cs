/*
 * Tracks the pointer position relative to one fixed element and lets a caller route mouse input
 * through one captured element at a time. Handlers are attached to InputRelative at construction.
 * Capture moves them onto the captured element, Release moves them back, and Dispose releases and
 * then detaches them. Button handlers write pressed or released states into Mouse. Move handlers
 * update MousePosition in InputRelative's coordinates and re-raise MouseMove with the helper as
 * sender.
 */
using System;
using System.Windows;
using System.Windows.Input;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Input
{
    internal class MouseHelper : IDisposable
    {
        /// <summary>
        /// The element holding capture and receiving the handlers. It is null whenever no capture
        /// is held, which is the test Release uses to return early.
        /// </summary>
        UIElement currentMouseCapture;

        public Point MousePosition { get; private set; }

        /// <summary>
        /// The element whose coordinates MousePosition uses. It holds the handlers whenever no
        /// capture is active.
        /// </summary>
        public UIElement InputRelative { get; private set; }

        public bool HasMouseCapture { get; private set; }

        /// <summary>
        /// Handlers are attached at once, so MousePosition follows moves from construction on.
        /// </summary>
        public MouseHelper(UIElement inputRelative)
        {
            InputRelative = inputRelative;

            AttachEvents(InputRelative);
        }

        /// <summary>
        /// Any earlier capture is released first, so the handlers never sit on two elements at
        /// once. The handlers move from InputRelative to the element only when CaptureMouse returns
        /// true. On false the helper stays uncaptured and returns false.
        /// </summary>
        public bool Capture(UIElement element)
        {
            Release();

            var captured = element.CaptureMouse();

            if (captured)
            {
                currentMouseCapture = element;

                DetachEvents(InputRelative);
                AttachEvents(currentMouseCapture);

                IsMouseCaptured = true;
            }

            return captured;
        }

        public bool IsMouseCaptured
        {
            get;
            private set;
        }

        public void Release()
        {
            if (currentMouseCapture == null)
                return;

            DetachEvents(currentMouseCapture);
            AttachEvents(InputRelative);

            // The handler removes itself when the element reports the lost capture, so this
            // subscription lasts for one loss only.
            currentMouseCapture.LostMouseCapture += CurrentMouseCaptureOnLostMouseCapture;

            currentMouseCapture.ReleaseMouseCapture();

            IsMouseCaptured = false;

            currentMouseCapture = null;
        }

        private void CurrentMouseCaptureOnLostMouseCapture(object sender, MouseEventArgs mouseEventArgs)
        {
            var me = (UIElement)sender;

            me.LostMouseCapture -= CurrentMouseCaptureOnLostMouseCapture;
        }

      

        private void AttachEvents(UIElement inputUIE)
        {
            // Passing true makes these handlers fire even for button events that an inner control
            // has already marked handled.
            inputUIE.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            inputUIE.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
            inputUIE.AddHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown), true);
            inputUIE.AddHandler(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnMouseRightButtonUp), true);
            inputUIE.MouseMove += OnMouseMove;
        }

      
        #region events

        public event EventHandler<MouseEventArgs> MouseMove;

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The position is always measured against InputRelative, even while the handlers sit
            // on a captured element.
            MousePosition = e.GetPosition(InputRelative);


            if (MouseMove != null)
                MouseMove(this, e);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.LeftButton = MouseButtonState.Pressed;
           
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.LeftButton = MouseButtonState.Released;
          
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.RightButton = MouseButtonState.Pressed;
          
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.RightButton = MouseButtonState.Released;
          
        }
        #endregion


        public void Dispose()
        {
            // Release first puts the handlers back on InputRelative, so the detach that follows
            // removes them whichever element held them.
            Release();
            DetachEvents(InputRelative);
        }

        private void DetachEvents(UIElement inputUIE)
        {
            // Delegates are compared by target and method, so these new delegates remove the ones
            // added in AttachEvents.
            inputUIE.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
            inputUIE.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp));
            inputUIE.RemoveHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown));
            inputUIE.RemoveHandler(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnMouseRightButtonUp));
            inputUIE.MouseMove -= OnMouseMove;
        }
    }
}
