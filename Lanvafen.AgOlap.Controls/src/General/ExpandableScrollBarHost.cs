/*
 * Switches the hosted content between the visual states MouseOver and Normal as the pointer enters
 * and leaves, but holds the current state while an attached Thumb is being dragged. The Thumb
 * property wires up the drag start, drag end and mouse move handlers. During a drag, mouse moves
 * on the thumb keep isMouseOver up to date, and DragCompleted applies whichever state is current
 * at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lanvafen.AgOlap.Controls.General
{
    public class ExpandableScrollBarHost : ContentControl
    {
        public static readonly DependencyProperty ThumbProperty =
            DependencyProperty.Register("Thumb", typeof (Thumb), typeof (ExpandableScrollBarHost),
                                        new PropertyMetadata(null, OnThumbChangedProperty));

        private bool isMouseOver;
        private bool isDragging;

        public Thumb Thumb
        {
            get { return (Thumb)GetValue(ThumbProperty); }
            set { SetValue(ThumbProperty, value); }
        }

        private static void OnThumbChangedProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (ExpandableScrollBarHost)d;
            host.OnThumbChanged((Thumb)e.OldValue, (Thumb)e.NewValue);
        }

        void OnThumbChanged(Thumb oldThumb, Thumb newThumb)
        {
            // Unhooks the previous thumb before hooking the new one, so a replaced thumb no longer
            // changes this host's state.
            if (oldThumb != null)
            {
                oldThumb.DragStarted -= OnDragStarted;
                oldThumb.DragCompleted -= OnDragCompleted;
                oldThumb.MouseMove -= OnThumbMouseMove;
            }

            if (newThumb != null)
            {
                newThumb.DragStarted += OnDragStarted;
                newThumb.DragCompleted += OnDragCompleted;
                newThumb.MouseMove += OnThumbMouseMove;
            }
        }

        void OnDragCompleted(object sender, DragCompletedEventArgs dragCompletedEventArgs)
        {
            isDragging = false;
            UpdateVisualState();
        }

        void OnDragStarted(object sender, DragStartedEventArgs dragStartedEventArgs)
        {
            isDragging = true;
        }

        void OnThumbMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            // Tests the pointer against this host's own bounds, so moves reported by the thumb
            // count as over only when they fall inside the host.
            IsMouseOver = new Rect(0, 0, ActualWidth, ActualHeight)
                                .Contains(mouseEventArgs.GetPosition(this));
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            IsMouseOver = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            IsMouseOver = false;
        }

        public bool IsMouseOver
        {
            get { return isMouseOver; }
            // The value is always stored, but the visual state changes only when no drag is
            // running; OnDragCompleted catches up afterwards.
            private set
            {
                isMouseOver = value;
                if (!isDragging)
                {
                    UpdateVisualState();
                }
            }
        }

        internal void UpdateVisualState()
        {
            UpdateVisualState(true);
        }

        internal void UpdateVisualState(bool useTransitions)
        {
            VisualStateManager.GoToState(this, IsMouseOver ? "MouseOver" : "Normal", useTransitions);
        }
    }
}
