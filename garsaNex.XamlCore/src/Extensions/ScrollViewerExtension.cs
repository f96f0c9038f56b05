/*
 * Tells where a ScrollViewer's vertical scroll stands, comparing through DoubleUtil.GreaterThan
 * rather than raw operators.
 */
using System.Windows.Controls;
using garsaNex.Core;

namespace garsaNex.XamlCore.Extensions
{
    public static class ScrollViewerExtension
    {
        public static bool IsAtTop(this ScrollViewer scrollViewer)
        {
            return !DoubleUtil.GreaterThan(scrollViewer.VerticalOffset, 0);
        }

        public static bool IsAtBottom(this ScrollViewer scrollViewer)
        {
            // Reaching ScrollableHeight counts as the bottom. With nothing to scroll both values
            // are 0, so the viewer is at top and bottom at once.
            return !DoubleUtil.GreaterThan(scrollViewer.ScrollableHeight, scrollViewer.VerticalOffset);
        }

        /// <summary>
        /// True when the content is taller than the viewport.
        /// </summary>
        public static bool IsVerticalScrollAvailable(this ScrollViewer scrollViewer)
        {
            return DoubleUtil.GreaterThan(scrollViewer.ScrollableHeight, 0);
        }
    }
}
