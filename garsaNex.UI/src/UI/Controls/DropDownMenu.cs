using System.Windows;
using System.Windows.Controls.Primitives;
using garsaNex.XamlCore;
using PropertyCore = garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A menu shown in its own popup while IsOpen, at Placement relative to PlacementTarget (which the
    /// control hosting it sets). A click outside it or on one of its items closes it.
    /// </summary>
    public class DropDownMenu : MenuBase
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyPropertyManager.Register("IsOpen", typeof(bool), typeof(DropDownMenu), new PropertyMetadata(false, PropertyCore.DP.Callback<DropDownMenu>(m => m.OnIsOpenChanged)));

        private readonly Popup popup;

        public DropDownMenu()
        {
            DefaultStyleKey = typeof(DropDownMenu);
            popup = new Popup { Child = this, StaysOpen = false, Placement = PlacementMode.Bottom };
            popup.Closed += (sender, e) => IsOpen = false;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public UIElement PlacementTarget
        {
            get { return popup.PlacementTarget; }
            set { popup.PlacementTarget = value; }
        }

        public PlacementMode Placement
        {
            get { return popup.Placement; }
            set { popup.Placement = value; }
        }

        protected internal override void OnMenuItemClick(MenuItem menuItem)
        {
            base.OnMenuItemClick(menuItem);
            IsOpen = false;
        }

        private void OnIsOpenChanged()
        {
            popup.IsOpen = IsOpen;
        }
    }
}
