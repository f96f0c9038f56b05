using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General
{
    public static class UiHelper
    {
        /// <summary>
        /// An image element that shows the icon at its own size, for the content of a button.
        /// </summary>
        public static Image CreateIcon(ImageSource icon)
        {
            return new Image { Source = icon, Stretch = Stretch.None };
        }
    }
}
