using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The tree view of the Lanvafen controls.
    /// </summary>
    public class LanvafenTreeView : TreeView
    {
    }
}
