using System.Windows;
using System.Windows.Controls.Primitives;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// An element without looks that anchors a drop-down menu: placed over an area, it makes the menu open
    /// at the mouse there, as a context menu.
    /// </summary>
    public class DropDownControlHost : FrameworkElement
    {
        private DropDownMenu dropDownControl;

        public DropDownMenu DropDownControl
        {
            get { return dropDownControl; }
            set
            {
                dropDownControl = value;
                if (value == null)
                    return;
                value.PlacementTarget = this;
                value.Placement = PlacementMode.MousePoint;
            }
        }
    }
}
