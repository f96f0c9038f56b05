/*
 * Implements IScrollInfo over two OrientedScrollViews that a derived panel supplies. The
 * ScrollViewer reads extent, viewport and offset from the views, and its scroll commands move
 * their offsets by steps that the derived panel returns. The events of each view lead to
 * InvalidateScrollInfo on the owner, so the scroll bars refresh after any change, whether the
 * owner or the panel itself made it. A missing view reads as zero and ignores commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace garsaNex.UI.Panels
{
    /// <summary>
    /// A panel that scrolls by two OrientedScrollViews, in the units the derived panel gives them (cells,
    /// lines). As IScrollInfo it lets a ScrollViewer show and drive them: line, page and wheel moves go by
    /// the steps of the derived panel, and the owner hears of every change of the views.
    /// </summary>
    public abstract class ScrollInfoPanel : Panel, IScrollInfo
    {
        /// <summary>
        /// Set only through the properties, which move the event subscriptions along with the view.
        /// </summary>
        private OrientedScrollView _horizontalScrollView;
        private OrientedScrollView _verticalScrollView;
        /// <summary>
        /// Given by the hosting ScrollViewer. While it is null, view changes notify no one.
        /// </summary>
        private ScrollViewer _scrollOwner;

        public OrientedScrollView HorizontalScrollView
        {
            get { return _horizontalScrollView; }
            // Only a derived panel can replace a view.
            protected set { ReplaceScrollView(ref _horizontalScrollView, value); }
        }

        public OrientedScrollView VerticalScrollView
        {
            get { return _verticalScrollView; }
            protected set { ReplaceScrollView(ref _verticalScrollView, value); }
        }

        /// <summary>
        /// The steps are in the views' units and are read at each command, so they may follow the
        /// panel's current layout. With a line step of 1, LineDown from Offset 3 sets Offset 4.
        /// </summary>
        protected abstract double GetLineStep();

        protected abstract double GetPageStep();

        protected abstract double GetWheelStep();

        /// <summary>
        /// Unhooks the old view before hooking the new one, so a replaced view no longer refreshes
        /// this owner. Setting the same view again leaves it with one set of handlers.
        /// </summary>
        private void ReplaceScrollView(ref OrientedScrollView field, OrientedScrollView value)
        {
            if (field != null)
            {
                field.OffsetChanged -= OnScrollViewChanged;
                field.ScrollInfoUpdated -= OnScrollViewChanged;
            }
            field = value;
            if (field != null)
            {
                field.OffsetChanged += OnScrollViewChanged;
                field.ScrollInfoUpdated += OnScrollViewChanged;
            }
            // The owner is told at once, since the new view may bring a different extent, viewport
            // and offset. The null arguments are harmless because the handler reads neither.
            OnScrollViewChanged(this, null);
        }

        private void OnScrollViewChanged(object sender, EventArgs e)
        {
            // Makes the ScrollViewer read the IScrollInfo values again.
            if (_scrollOwner != null)
                _scrollOwner.InvalidateScrollInfo();
        }

        /// <summary>
        /// The Offset setter clamps the value, so a delta may run past either end. With Extent 10,
        /// Viewport 4 and Offset 5, a delta of +3 lands on 6. A view whose CanScroll is false
        /// ignores the move.
        /// </summary>
        private static void Scroll(OrientedScrollView view, double delta)
        {
            if (view != null && view.CanScroll)
                view.Offset += delta;
        }

        /// <summary>
        /// Absolute rather than relative, but clamped the same way: with Extent 10 and Viewport 4,
        /// an offset of -20 gives 0 and 50 gives 6.
        /// </summary>
        private static void SetOffset(OrientedScrollView view, double offset)
        {
            if (view != null && view.CanScroll)
                view.Offset = offset;
        }

        #region IScrollInfo

        /// <summary>
        /// The ScrollViewer sets these to say whether it allows scrolling along each axis. With no
        /// view the value is dropped and the getter reports false.
        /// </summary>
        bool IScrollInfo.CanHorizontallyScroll
        {
            get { return _horizontalScrollView != null && _horizontalScrollView.CanScroll; }
            set
            {
                if (_horizontalScrollView != null)
                    _horizontalScrollView.CanScroll = value;
            }
        }

        bool IScrollInfo.CanVerticallyScroll
        {
            get { return _verticalScrollView != null && _verticalScrollView.CanScroll; }
            set
            {
                if (_verticalScrollView != null)
                    _verticalScrollView.CanScroll = value;
            }
        }

        /// <summary>
        /// Extent and viewport come straight from the views in their units, so the ScrollViewer
        /// sizes its scroll bars in cells or lines, not pixels.
        /// </summary>
        double IScrollInfo.ExtentWidth
        {
            get { return _horizontalScrollView == null ? 0.0 : _horizontalScrollView.Extent; }
        }

        double IScrollInfo.ExtentHeight
        {
            get { return _verticalScrollView == null ? 0.0 : _verticalScrollView.Extent; }
        }

        double IScrollInfo.ViewportWidth
        {
            get { return _horizontalScrollView == null ? 0.0 : _horizontalScrollView.Viewport; }
        }

        double IScrollInfo.ViewportHeight
        {
            get { return _verticalScrollView == null ? 0.0 : _verticalScrollView.Viewport; }
        }

        double IScrollInfo.HorizontalOffset
        {
            get { return _horizontalScrollView == null ? 0.0 : _horizontalScrollView.Offset; }
        }

        double IScrollInfo.VerticalOffset
        {
            get { return _verticalScrollView == null ? 0.0 : _verticalScrollView.Offset; }
        }

        ScrollViewer IScrollInfo.ScrollOwner
        {
            get { return _scrollOwner; }
            // Kept only so that view changes can call InvalidateScrollInfo on it.
            set { _scrollOwner = value; }
        }

        /// <summary>
        /// Line, page and wheel moves all go through Scroll and differ only in step and sign: up
        /// and left subtract, down and right add.
        /// </summary>
        void IScrollInfo.LineUp()
        {
            Scroll(_verticalScrollView, -GetLineStep());
        }

        void IScrollInfo.LineDown()
        {
            Scroll(_verticalScrollView, GetLineStep());
        }

        void IScrollInfo.LineLeft()
        {
            Scroll(_horizontalScrollView, -GetLineStep());
        }

        void IScrollInfo.LineRight()
        {
            Scroll(_horizontalScrollView, GetLineStep());
        }

        /// <summary>
        /// A page step comes from the derived panel as well; it is not the viewport size unless the
        /// panel returns that.
        /// </summary>
        void IScrollInfo.PageUp()
        {
            Scroll(_verticalScrollView, -GetPageStep());
        }

        void IScrollInfo.PageDown()
        {
            Scroll(_verticalScrollView, GetPageStep());
        }

        void IScrollInfo.PageLeft()
        {
            Scroll(_horizontalScrollView, -GetPageStep());
        }

        void IScrollInfo.PageRight()
        {
            Scroll(_horizontalScrollView, GetPageStep());
        }

        void IScrollInfo.MouseWheelUp()
        {
            Scroll(_verticalScrollView, -GetWheelStep());
        }

        void IScrollInfo.MouseWheelDown()
        {
            Scroll(_verticalScrollView, GetWheelStep());
        }

        void IScrollInfo.MouseWheelLeft()
        {
            Scroll(_horizontalScrollView, -GetWheelStep());
        }

        void IScrollInfo.MouseWheelRight()
        {
            Scroll(_horizontalScrollView, GetWheelStep());
        }

        /// <summary>
        /// Absolute offsets also require CanScroll on the view; otherwise the request is ignored.
        /// </summary>
        void IScrollInfo.SetHorizontalOffset(double offset)
        {
            SetOffset(_horizontalScrollView, offset);
        }

        void IScrollInfo.SetVerticalOffset(double offset)
        {
            SetOffset(_verticalScrollView, offset);
        }

        /// <summary>
        /// The views count the derived panel's units, not pixels, so the panel does not scroll to a
        /// rectangle here; it stays where it is, and the rectangle is given back as it shows.
        /// </summary>
        Rect IScrollInfo.MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        #endregion
    }
}
