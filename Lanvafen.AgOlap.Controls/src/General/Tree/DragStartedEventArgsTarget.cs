/*
 * Holds where a drag began as a horizontal and a vertical offset, both fixed by the constructor
 * since their setters are private.
 */
using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Start of a drag: where it started.
    /// </summary>
    public class DragStartedEventArgsTarget : EventArgs
    {
        public DragStartedEventArgsTarget(double horizontalOffset, double verticalOffset)
        {
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
        }

        public double HorizontalOffset { get; private set; }

        public double VerticalOffset { get; private set; }
    }
}
