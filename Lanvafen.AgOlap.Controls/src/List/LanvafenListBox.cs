using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.List
{
    /// <summary>
    /// The list box of the Lanvafen controls.
    /// </summary>
    public class LanvafenListBox : ListBox
    {
    }
}
