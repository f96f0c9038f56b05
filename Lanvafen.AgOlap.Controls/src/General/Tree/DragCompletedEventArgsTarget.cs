using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// End of a drag: whether it was canceled rather than dropped.
    /// </summary>
    public class DragCompletedEventArgsTarget : EventArgs
    {
        public DragCompletedEventArgsTarget(bool canceled)
        {
            Canceled = canceled;
        }

        public bool Canceled { get; private set; }
    }
}
