using System.Windows.Input;

namespace garsaNex.UI.Controls.Primitives
{
    /// <summary>
    /// A button drawn as a link: its content, with the hand cursor, and Click when pressed.
    /// </summary>
    public class HyperlinkButton : System.Windows.Controls.Primitives.ButtonBase
    {
        public HyperlinkButton()
        {
            DefaultStyleKey = typeof(HyperlinkButton);
            Cursor = Cursors.Hand;
        }
    }
}
