using System.Windows;

namespace garsaNex.UI
{
    /// <summary>
    /// What a message window shows: the message, its caption, the buttons and an image, and the result it
    /// reports when it is closed without a button.
    /// </summary>
    public class MessageWindowOptions
    {
        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageWindowButtons Buttons { get; set; }

        public MessageBoxImage Image { get; set; }

        public MessageWindowResultKind DefaultResult { get; set; }
    }
}
