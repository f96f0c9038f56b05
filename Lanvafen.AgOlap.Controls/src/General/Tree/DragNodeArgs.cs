using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// A drag of a tree node: the node and the drag's own arguments.
    /// </summary>
    public class DragNodeArgs<T> : EventArgs
    {
        public DragNodeArgs(CustomTreeNode node, T args)
        {
            Node = node;
            Args = args;
        }

        public CustomTreeNode Node { get; private set; }

        public T Args { get; private set; }
    }
}
