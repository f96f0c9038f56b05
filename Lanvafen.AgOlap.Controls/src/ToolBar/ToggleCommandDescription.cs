/*
 * Description type accepted by the toggle button helpers in LanvafenToolBar. It adds no members to
 * CommandDescription.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.ToolBar
{
    public class ToggleCommandDescription : CommandDescription
    {
        /// <summary>
        /// Fills the same fields as CreateDescription but returns this type, so the result can go
        /// to CreateToggleButton and AddToggleButton, which take only a ToggleCommandDescription.
        /// </summary>
        public static ToggleCommandDescription CreateToggleDescription(ImageSource image, string header,
                                                                       string tooltip,
                                                                       ICommand command,
                                                                       object commandParameter = null,
                                                                       string description = null)
        {
            return new ToggleCommandDescription
                       {
                           Command = command,
                           CommandParameter = commandParameter,
                           Image = image,
                           TooltipText = tooltip,
                           Description = description,
                           Header = header
                       };
        }
    }
}
