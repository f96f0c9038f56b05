using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// A move during a drag: how far the pointer went since the last one.
    /// </summary>
    public class DragDeltaEventArgsTarget : EventArgs
    {
        public DragDeltaEventArgsTarget(double horizontalChange, double verticalChange)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; private set; }

        public double VerticalChange { get; private set; }
    }
}
