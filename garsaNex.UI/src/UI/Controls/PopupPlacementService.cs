using System.Windows;
using System.Windows.Controls.Primitives;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// Opens elements in popups laid over the host.
    /// </summary>
    public static class PopupPlacementService
    {
        /// <summary>
        /// Opens the element in a new popup at the host's top-left corner, so the element's
        /// coordinates are the host's. Unless it stays open, the popup closes on a click outside it.
        /// </summary>
        public static Popup OpenInPopup(UIElement element, bool staysOpen)
        {
            var popup = new Popup
                        {
                            Child = element,
                            PlacementTarget = UIHelper.Host,
                            Placement = PlacementMode.Relative,
                            AllowsTransparency = true,
                            StaysOpen = staysOpen
                        };
            popup.IsOpen = true;
            return popup;
        }
    }
}
