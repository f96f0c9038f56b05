using System.Collections.Generic;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A menu or menu item that holds menu items: the one under the mouse and all of them.
    /// </summary>
    public interface IMenuItemParent
    {
        MenuItem CurrentMenuItem { get; set; }

        IEnumerable<MenuItem> ChildMenuItems { get; }
    }
}
