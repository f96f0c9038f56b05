/*
 * Keeps two ScrollBar controls and two OrientedScrollView objects in step in both directions.
 * Scroll bar drags write the bar's Value into the view's Offset, and view offset changes write
 * back into the bar's Value. When a view reports new scroll info, both bars get a new range and
 * viewport size. One shared flag, _offsetEventHandling, stops the echo that each write would
 * otherwise start. AttachScrollBars must run before any bar syncing happens; until then the
 * view-side handlers find no bars.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels;
using System.Windows;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridScrollController
    {
        readonly OrientedScrollView _horizontalScrollView = new OrientedScrollView(Orientation.Horizontal);
        readonly OrientedScrollView _verticalScrollView = new OrientedScrollView(Orientation.Vertical);

        public PivotGridScrollController()
        {
            _horizontalScrollView.CanScroll = true;
            _verticalScrollView.CanScroll = true;

            // Both views report into the same UpdateScrollBars, so a change on either axis
            // refreshes both bars.
            _horizontalScrollView.ScrollInfoUpdated += HorizontalScrollViewOnScrollInfoUpdated;
            _verticalScrollView.ScrollInfoUpdated += VerticalScrollViewOnScrollInfoUpdated;

            _horizontalScrollView.OffsetChanged += HorizontalScrollViewOnOffsetChanged;
            _verticalScrollView.OffsetChanged += VerticalScrollViewOnOffsetChanged;
        }

        /// <summary>
        /// Re-entrancy guard shared by every handler: while one direction is being written, events
        /// raised by that write are ignored, so values do not bounce back and forth.
        /// </summary>
        bool _offsetEventHandling;

        void VerticalScrollViewOnOffsetChanged(object sender, EventArgs eventArgs)
        {
            if (_offsetEventHandling) return;

            _offsetEventHandling = true;

            _verticalScrollBar.Do(s => s.Value = _verticalScrollView.Offset);

            _offsetEventHandling = false;
        }

        void HorizontalScrollViewOnOffsetChanged(object sender, EventArgs eventArgs)
        {
            if (_offsetEventHandling) return;

            _offsetEventHandling = true;

            _horizontalScrollBar.Do(s => s.Value = _horizontalScrollView.Offset);

            _offsetEventHandling = false;
        }

        ScrollBar _verticalScrollBar;
        ScrollBar _horizontalScrollBar;

        void UpdateScrollBars()
        {
            // If scroll info changes while an offset write is still in progress, the range refresh
            // is skipped for that call.
            if (_offsetEventHandling) return;

            _offsetEventHandling = true;

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.Minimum = 0;
                // The bar ranges over the first visible position, not the extent: Extent 100 and
                // Viewport 20 give Maximum 80, and a Value of 80 shows items 80 to 99.
                _verticalScrollBar.Maximum = _verticalScrollView.Extent - _verticalScrollView.Viewport;
                _verticalScrollBar.SmallChange = 1;
                _verticalScrollBar.ViewportSize = _verticalScrollView.Viewport;
            }

            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.Minimum = 0;
                _horizontalScrollBar.Maximum = _horizontalScrollView.Extent - _horizontalScrollView.Viewport;
                _horizontalScrollBar.SmallChange = 1;
                _horizontalScrollBar.ViewportSize = _horizontalScrollView.Viewport;
            }

            _offsetEventHandling = false;
        }

        void VerticalScrollViewOnScrollInfoUpdated(object sender, EventArgs eventArgs)
        {
            UpdateScrollBars();
        }

        void HorizontalScrollViewOnScrollInfoUpdated(object sender, EventArgs eventArgs)
        {
            UpdateScrollBars();
        }

        /// <summary>
        /// Both bars must be non-null, because both are dereferenced right away to hook
        /// ValueChanged.
        /// </summary>
        public void AttachScrollBars(ScrollBar horizontalScrollBar, ScrollBar verticalScrollBar)
        {
            _horizontalScrollBar = horizontalScrollBar;
            _verticalScrollBar = verticalScrollBar;

            _verticalScrollBar.ValueChanged += VerticalScrollBarOnValueChanged;
            _horizontalScrollBar.ValueChanged += HorizontalScrollBarOnValueChanged;

            // Sets the initial ranges so the bars match views that may already hold content.
            UpdateScrollBars();
        }

        /// <summary>
        /// The offset is truncated to a whole column, so an offset of 3.7 reads as column 3; the
        /// same holds for Row and both spans.
        /// </summary>
        public int Column
        {
            get { return (int) _horizontalScrollView.Offset; }
            private set { _horizontalScrollView.Offset = value; }
        }

        public int Row
        {
            get { return (int) _verticalScrollView.Offset; }
            private set { _verticalScrollView.Offset = value; }
        }

        public int ColumnSpan
        {
            get { return (int) _horizontalScrollView.Viewport; }
        }

        public int RowSpan { get { return (int) _verticalScrollView.Viewport; } }

        void HorizontalScrollBarOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
        {
            if (_offsetEventHandling) return;

            _offsetEventHandling = true;
            // The guard keeps the view's OffsetChanged from writing this same value back into the
            // bar.
            _horizontalScrollView.Offset = _horizontalScrollBar.Value;
            _offsetEventHandling = false;
        }

        void VerticalScrollBarOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
        {
            if (_offsetEventHandling) return;

            _offsetEventHandling = true;
            _verticalScrollView.Offset = _verticalScrollBar.Value;
            _offsetEventHandling = false;
        }

        public OrientedScrollView HorizontalScrollView { get { return _horizontalScrollView; } }

        public OrientedScrollView VerticalScrollView { get { return _verticalScrollView; } }
    }
}
