using System;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A drag of an item of a designer area: the item and the drag's own arguments, whose offsets
    /// and changes are in host coordinates.
    /// </summary>
    public class DragAreaItemArgs<T> : EventArgs
    {
        public DragAreaItemArgs(AreaItemControl item, T args)
        {
            Item = item;
            Args = args;
        }

        public AreaItemControl Item { get; private set; }

        public T Args { get; private set; }
    }
}
