/*
 * Attaches a DropDownMenu to a toolbar button: assigning the menu anchors it below this button,
 * and each click, after the base click handling, opens it.
 */
using System.Windows.Controls.Primitives;
using garsaNex.UI.Controls;
using garsaNex.UI.Controls.ToolBar;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A toolbar button that opens its drop-down menu under it when clicked.
    /// </summary>
    public class ToolBarDropDownButton : ToolBarButtonBase
    {
        private DropDownMenu _dropDownControl;

        public DropDownMenu DropDownControl
        {
            get { return _dropDownControl; }
            set
            {
                _dropDownControl = value;
                // Null clears the menu; a menu assigned before keeps its placement, and clicks
                // then open nothing.
                if (value == null)
                {
                    return;
                }
                value.PlacementTarget = this;
                value.Placement = PlacementMode.Bottom;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (_dropDownControl != null)
            {
                _dropDownControl.IsOpen = true;
            }
        }
    }
}
