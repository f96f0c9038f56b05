using garsaNex.UI;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.Buttons
{
    /// <summary>
    /// The usual button rows of a floating window. OK closes the window with a true DialogResult,
    /// Cancel with a false one. Each read gives a new list.
    /// </summary>
    public static class CommonWindowButtons
    {
        public static WindowButtonsSource OkButton
        {
            get { return new WindowButtonsSource { CreateButton(Localization.OK, true) }; }
        }

        public static WindowButtonsSource OkCancelButtons
        {
            get { return new WindowButtonsSource { CreateButton(Localization.OK, true), CreateButton(Localization.Cancel, false) }; }
        }

        private static WindowButtonDescription CreateButton(string content, bool dialogResult)
        {
            return new WindowButtonDescription
            {
                Content = content,
                Command = FloatingWindow.CloseWithDialogResultCommand,
                CommandParameter = dialogResult
            };
        }
    }
}
