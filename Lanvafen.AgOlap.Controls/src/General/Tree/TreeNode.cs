using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node that shows one item under a text and an icon; the item is its TagContent.
    /// </summary>
    public class TreeNode<T> : CustomTreeNode
    {
        public TreeNode(string text, ImageSource icon, T item)
            : base(text, icon)
        {
            TagContent = item;
        }
    }
}
