using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Geometry helpers for boxes and points, and the visibility that stands for a flag.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Places a box of the client's size inside the host by the two alignments; Stretch takes the
        /// host's extent on that axis.
        /// </summary>
        public static Rect CalcAlignBox(Rect host, Rect client, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            double x = host.X, width = client.Width;
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    x += (host.Width - width) / 2;
                    break;
                case HorizontalAlignment.Right:
                    x += host.Width - width;
                    break;
                case HorizontalAlignment.Stretch:
                    width = host.Width;
                    break;
            }

            double y = host.Y, height = client.Height;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Center:
                    y += (host.Height - height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    y += host.Height - height;
                    break;
                case VerticalAlignment.Stretch:
                    height = host.Height;
                    break;
            }
            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Visible for true, Collapsed for false.
        /// </summary>
        public static Visibility ToVisibility(this bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }

        public static Point GetTopLeft(this Rect rect)
        {
            return rect.TopLeft;
        }

        /// <summary>
        /// Grows the box by dx on the left and right and by dy on the top and bottom.
        /// </summary>
        public static Rect Inflate(Rect rect, double dx, double dy)
        {
            return Rect.Inflate(rect, dx, dy);
        }

        public static Point Offset(this Point point, Point offset)
        {
            return new Point(point.X + offset.X, point.Y + offset.Y);
        }

        public static Rect Offset(this Rect rect, Point offset)
        {
            return new Rect(rect.TopLeft.Offset(offset), rect.Size);
        }

        /// <summary>
        /// The box grown by dx on the left and right and by dy on the top and bottom, as Inflate.
        /// </summary>
        public static Rect GetInflated(this Rect rect, double dx, double dy)
        {
            return Inflate(rect, dx, dy);
        }

        /// <summary>
        /// The smallest box that holds all the boxes; Rect.Empty for none.
        /// </summary>
        public static Rect CalcBounds(this IEnumerable<Rect> rects)
        {
            var bounds = Rect.Empty;
            foreach (var rect in rects)
                bounds.Union(rect);
            return bounds;
        }

        /// <summary>
        /// The coordinate along the orientation: X for Horizontal, Y for Vertical.
        /// </summary>
        public static double GetSizePart(this Point point, Orientation orientation)
        {
            return orientation == Orientation.Horizontal ? point.X : point.Y;
        }

        public static Point ChangeSizePart(this Point point, Orientation orientation, double value)
        {
            return orientation == Orientation.Horizontal ? new Point(value, point.Y) : new Point(point.X, value);
        }
    }
}
