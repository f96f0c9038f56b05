/*
 * Cube tree builder that creates OlapTreeViewItem nodes and records each node's InfoBase on it.
 */
using System.Windows.Controls;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// builder, который будет создавать olap tree view items
    /// </summary>
    internal class TreeViewItemCubeBrowserBuilderEx : TreeViewItemCubeBrowserBuilder
    {
        public TreeViewItemCubeBrowserBuilderEx(TreeView treeView) : base(treeView)
        {
        }

        public override TreeViewItem CreateItem()
        {
            return new OlapTreeViewItem();
        }

        public override void InitializeInfoBase(TreeViewItem item, InfoBase infoBase)
        {
            // Every item passed here must come from CreateItem, or the cast fails.
            var olapTreeViewItem = (OlapTreeViewItem) item;
            olapTreeViewItem.OlapInfo = infoBase;
            base.InitializeInfoBase(item, infoBase);
        }
    }
}
