using System;
using System.Windows.Input;

namespace garsaNex.XamlCore.Input
{
    /// <summary>
    /// A mouse button event as the mouse service saw it: the element it started on and the button.
    /// </summary>
    public class MouseButtonEventArgsXm : EventArgs
    {
        public MouseButtonEventArgsXm(MouseButtonEventArgs args)
        {
            OriginalSource = args.OriginalSource;
            ChangedButton = args.ChangedButton;
        }

        public object OriginalSource { get; private set; }

        public MouseButton ChangedButton { get; private set; }
    }
}
