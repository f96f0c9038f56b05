using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Tree node that shows an icon and a text, knows the node it was added to and sorts its
    /// children by their text.
    /// </summary>
    public class CustomTreeNode : TreeViewItem
    {
        private readonly ImageTextContent _content;

        public CustomTreeNode(string text, ImageSource icon)
        {
            _content = new ImageTextContent { Text = text, ImageSource = icon };
            Header = _content;
        }

        /// <summary>
        /// Raised when this node itself, not one of its child nodes, is double-clicked.
        /// </summary>
        public new event EventHandler<CustomEventArgs<CustomTreeNode>> MouseDoubleClick;

        public string Text
        {
            get { return _content.Text; }
            set { _content.Text = value; }
        }

        /// <summary>
        /// The node this one was added to through AddChildNode; null for a top-level node.
        /// </summary>
        public CustomTreeNode ParrentNode { get; set; }

        /// <summary>
        /// The object the node stands for, e.g. a storage folder's description.
        /// </summary>
        public object TagContent { get; set; }

        public void AddChildNode(CustomTreeNode node)
        {
            Items.Add(node);
            node.ParrentNode = this;
        }

        public void RemoveChildNode(CustomTreeNode node)
        {
            Items.Remove(node);
            node.ParrentNode = null;
        }

        public void SortChildNodes()
        {
            SortNodes(Items);
        }

        /// <summary>
        /// Puts the items in the order of their node text; items that are no nodes come first, and
        /// equal texts keep their order.
        /// </summary>
        internal static void SortNodes(ItemCollection items)
        {
            var sorted = items.Cast<object>().OrderBy(i => i is CustomTreeNode ? ((CustomTreeNode)i).Text : null).ToList();
            items.Clear();
            foreach (var item in sorted)
                items.Add(item);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // WPF raises the double click on every node up from the clicked one; only the innermost
            // node under the mouse reports it.
            var source = e.OriginalSource as DependencyObject;
            if (source == null || !ReferenceEquals(source.VisualAncestorsAndSelf().OfType<TreeViewItem>().FirstOrDefault(), this))
                return;

            var handler = MouseDoubleClick;
            if (handler != null)
                handler(this, new CustomEventArgs<CustomTreeNode>(this));
        }
    }
}
