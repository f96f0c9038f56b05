/*
 * Declares ToolBarItemContainer, a plain class with no members or base type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace garsaNex.UI.Controls.ToolBar
{
    public class ToolBarItemContainer
    {
    }
}
