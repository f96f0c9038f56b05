using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Tree view of CustomTreeNode items. Its top-level nodes have no ParrentNode.
    /// </summary>
    public class CustomTree : TreeView
    {
        public void AddChildNode(CustomTreeNode node)
        {
            Items.Add(node);
        }

        public void RemoveChildNode(CustomTreeNode node)
        {
            Items.Remove(node);
        }

        public void ClearNodes()
        {
            Items.Clear();
        }

        /// <summary>
        /// The selected node; null when nothing is selected.
        /// </summary>
        public CustomTreeNode GetSelectedNode()
        {
            return SelectedItem as CustomTreeNode;
        }

        public void SortChildNodes()
        {
            CustomTreeNode.SortNodes(Items);
        }
    }
}
