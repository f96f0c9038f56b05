using System;
using System.Windows.Controls.Primitives;

namespace Lanvafen.AgOlap.Extensions
{
    /// <summary>
    /// Tells when the user starts and stops dragging the thumb of a scroll bar.
    /// </summary>
    public class ScrollBarEventProvider
    {
        public event EventHandler ThumbScrollStarted;

        public event EventHandler ThumbScrollCompleted;

        /// <summary>
        /// The thumb's drag events bubble up to the scroll bar, so this works before and after the
        /// scroll bar's template is applied.
        /// </summary>
        public ScrollBarEventProvider(ScrollBar scrollBar)
        {
            scrollBar.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((s, e) => OnThumbScrollStarted()));
            scrollBar.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) => OnThumbScrollCompleted()));
        }

        protected virtual void OnThumbScrollStarted()
        {
            var handler = ThumbScrollStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnThumbScrollCompleted()
        {
            var handler = ThumbScrollCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
