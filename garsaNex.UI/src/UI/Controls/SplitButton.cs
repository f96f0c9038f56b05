using System.Windows.Controls.Primitives;
using ButtonBase = garsaNex.UI.Controls.Primitives.ButtonBase;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A button with a drop-down menu under it: a click runs the button's command and opens the menu.
    /// </summary>
    public class SplitButton : ButtonBase
    {
        private DropDownMenu dropDownControl;

        public SplitButton()
        {
            DefaultStyleKey = typeof(SplitButton);
        }

        public DropDownMenu DropDownControl
        {
            get { return dropDownControl; }
            set
            {
                dropDownControl = value;
                if (value == null)
                    return;
                value.PlacementTarget = this;
                value.Placement = PlacementMode.Bottom;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (dropDownControl != null)
                dropDownControl.IsOpen = true;
        }
    }
}
