/*
 * Builds and shows a message dialog. Every Show overload fills in a default and passes on, ending
 * in the options overload. That overload constructs the window, shows it modally and turns its
 * nullable dialog result into a MessageWindowResult for the callback. The constructor lays out an
 * optional glyph beside the wrapped message and adds the buttons the options ask for.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.UI
{
    /// <summary>
    /// A modal window with a message and OK (and Cancel) buttons; the callback, if any, receives the answer
    /// when the window closes.
    /// </summary>
    public class MessageWindow : FloatingWindow
    {
        /// <summary>
        /// Private, so windows come only from Show, which also hooks up the result callback.
        /// </summary>
        private MessageWindow(MessageWindowOptions options)
        {
            Title = options.Caption;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };
            // GetGlyph returns null when no glyph applies, and then only the message text is added
            // to the panel.
            var glyph = GetGlyph(options.Image);
            if (glyph != null)
                panel.Children.Add(new TextBlock { Text = glyph, FontSize = 24, Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(new TextBlock { Text = options.Message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
            Content = panel;
            // OK closes the window with dialog result true through CloseWithDialogResultCommand.
            // With MessageWindowButtons.OK it is the only button.
            Buttons = new WindowButtonsSource { new WindowButtonDescription { Content = "OK", Command = CloseWithDialogResultCommand, CommandParameter = true } };
            // OkCancel has the same value as OKCancel, so either spelling adds Cancel.
            if (options.Buttons == MessageWindowButtons.OKCancel)
                Buttons.Add(new CancelButtonDescription { Content = "Cancel" });
        }

        public static void Show(string message, Action<MessageWindowResult> onMessageResult)
        {
            Show(message, null, onMessageResult);
        }

        public static void Show(string message, string caption, Action<MessageWindowResult> onMessageResult)
        {
            Show(message, caption, MessageWindowButtons.OK, onMessageResult);
        }

        public static void Show(string message, string caption, MessageWindowButtons buttons, Action<MessageWindowResult> onMessageResult)
        {
            Show(message, caption, buttons, MessageBoxImage.None, onMessageResult);
        }

        public static void Show(string message, string caption, MessageWindowButtons buttons, MessageBoxImage image, Action<MessageWindowResult> onMessageResult)
        {
            // None becomes the default result, so a window closed without a button reports None
            // through these overloads.
            Show(message, caption, buttons, image, MessageWindowResultKind.None, onMessageResult);
        }

        public static void Show(string message, string caption, MessageWindowButtons buttons, MessageBoxImage image, MessageWindowResultKind defaultResult, Action<MessageWindowResult> onMessageResult)
        {
            Show(new MessageWindowOptions { Message = message, Caption = caption, Buttons = buttons, Image = image, DefaultResult = defaultResult }, onMessageResult);
        }

        /// <summary>
        /// OK answers OK, Cancel answers Cancel, and a close by other means answers the options' default.
        /// </summary>
        public static void Show(MessageWindowOptions options, Action<MessageWindowResult> onMessageResult)
        {
            // The options object is captured by the callback, so its DefaultResult is read when
            // the window closes.
            new MessageWindow(options).ShowDialog(result =>
            {
                // A null callback is allowed: the window still shows and the answer is dropped.
                // True maps to OK, false to Cancel and null to DefaultResult, so with
                // DefaultResult Cancel a window closed from its frame reports Cancel.
                if (onMessageResult != null)
                    onMessageResult(new MessageWindowResult(result == true ? MessageWindowResultKind.OK : result == false ? MessageWindowResultKind.Cancel : options.DefaultResult));
            });
        }

        /// <summary>
        /// The glyphs are text characters shown at font size 24, so no image resources are needed.
        /// </summary>
        private static string GetGlyph(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Error:
                    return "\u2716";
                case MessageBoxImage.Question:
                    return "?";
                case MessageBoxImage.Warning:
                    return "\u26A0";
                case MessageBoxImage.Information:
                    return "\u2139";
                // Aliases such as Stop or Exclamation share values with the cases above and get
                // the same glyphs. None gets no glyph.
                default:
                    return null;
            }
        }
    }
}
