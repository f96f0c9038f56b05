/*
 * Exposes thumb-drag start and end, plus a scroll-bars-ready signal, for a ScrollViewer, merging
 * its vertical and horizontal bars into single events. The viewer is either passed in directly or
 * taken from an ItemsControl's scroll host through a layout-update callback. A second callback
 * then looks for both template scroll bars, wraps each in a ScrollBarEventProvider and forwards
 * their thumb events. ScrollBarsLoaded is raised after that wiring is done.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lanvafen.AgOlap.Extensions;
using Lanvafen.AgOlap.Extensions.UIExtensions;

namespace Lanvafen.AgOlap.Controls.General
{
    public class ScrollViewerEventProvider
    {
        /// <summary>
        /// Set only when both bars are found; each provider's thumb events are forwarded to this
        /// object's events.
        /// </summary>
        private ScrollBarEventProvider verticalScrollBarEventProvider;
        private ScrollBarEventProvider horizontalScrollBarEventProvider;

        public ScrollViewer ScrollViewer { get; private set; }
        public ScrollBar VerticalScrollBar { get; private set; }
        public ScrollBar HorizontalScrollBar { get; private set; }

        public event EventHandler ScrollBarsLoaded;
        protected virtual void OnScrollBarsLoaded()
        {
            var handler = ScrollBarsLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ThumbScrollStarted;
        protected virtual void OnThumbScrollStarted()
        {
            var handler = ThumbScrollStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ThumbScrollCompleted;
        protected virtual void OnThumbScrollCompleted()
        {
            var handler = ThumbScrollCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public ScrollViewerEventProvider(ScrollViewer scrollViewer)
        {
            InitScrollViewer(scrollViewer);
        }

        public ScrollViewerEventProvider(ItemsControl itemsControl)
        {
            // The callback returns true only when GetScrollHost found a viewer, after
            // InitScrollViewer has been started on it.
            itemsControl.InvokeOnLayoutUpdatedUntil(()=>
            {
                ScrollViewer = itemsControl.GetScrollHost();
                if (ScrollViewer != null)
                {
                    InitScrollViewer(ScrollViewer);    
                }
                return ScrollViewer != null;
            });
        }

        private void InitScrollViewer(ScrollViewer scrollViewer)
        {
            ScrollViewer = scrollViewer;

            scrollViewer.InvokeOnLayoutUpdatedUntil(() =>
            {
                // Both bars are looked up by their template part names, and each stays null if it
                // is not in the visual tree yet.
                VerticalScrollBar = scrollViewer.GetVisualDescendant<ScrollBar>("PART_VerticalScrollBar") as ScrollBar;
                HorizontalScrollBar = scrollViewer.GetVisualDescendant<ScrollBar>("PART_HorizontalScrollBar") as ScrollBar;

                // Wiring needs both bars: if only one exists, nothing is subscribed and false is
                // returned.
                if (VerticalScrollBar != null && HorizontalScrollBar != null)
                {
                    verticalScrollBarEventProvider = new ScrollBarEventProvider(VerticalScrollBar);
                    horizontalScrollBarEventProvider = new ScrollBarEventProvider(HorizontalScrollBar);

                    // Both bars raise the same events with this provider as sender, so handlers
                    // cannot tell which bar was dragged.
                    verticalScrollBarEventProvider.ThumbScrollStarted += (sender, args) => OnThumbScrollStarted();
                    verticalScrollBarEventProvider.ThumbScrollCompleted += (sender, args) => OnThumbScrollCompleted();
                    horizontalScrollBarEventProvider.ThumbScrollStarted += (sender, args) => OnThumbScrollStarted();
                    horizontalScrollBarEventProvider.ThumbScrollCompleted += (sender, args) => OnThumbScrollCompleted();

                    // Raised only after all four forwarding handlers are attached.
                    OnScrollBarsLoaded();

                    return true;
                }
                return false;
            });
        }
    }
}
