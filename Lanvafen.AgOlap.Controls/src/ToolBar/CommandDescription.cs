/*
 * Holds what a toolbar button needs: command, command parameter, image, header, tooltip and
 * description. CreateDescription fills every field in one call. InitButton copies the icon,
 * command, parameter and tooltip onto any ToolBarButtonBase. Header and Description are not
 * applied by InitButton.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.UI.Controls.ToolBar;

namespace Lanvafen.AgOlap.Controls.ToolBar
{
    public class CommandDescription
    {
        public ICommand Command;

        public object CommandParameter;

        public string Description;

        public string Header;

        public ImageSource Image;

        public string TooltipText;

        /// <summary>
        /// Optional parameter and description default to null.
        /// </summary>
        public static CommandDescription CreateDescription(ImageSource image, string header, string tooltip,
                                                           ICommand command, object commandParameter = null,
                                                           string description = null)
        {
            return new CommandDescription
                       {
                           Command = command,
                           CommandParameter = commandParameter,
                           Image = image,
                           TooltipText = tooltip,
                           Description = description,
                           Header = header
                       };
        }

        public void InitButton<T>(T button)
            where T: ToolBarButtonBase
        {
            var image = Lanvafen.AgOlap.Controls.General.UiHelper.CreateIcon(Image);

            // Replaces any content set earlier, so a caption given at construction gives way to
            // the icon.
            button.Content = image;
            button.CommandParameter = CommandParameter;
            button.Command = Command;
            ToolTipService.SetToolTip(button, TooltipText);
        }
    }
}
