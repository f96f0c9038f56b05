using System.Windows;
using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.ToolBar
{
  /// <summary>
  /// Lanvafen toolbar splitter.
  /// </summary>
  public class LanvafenToolBarSplitter : Control
  {
    /// <summary>
    /// Creates new instance of <see cref="LanvafenToolBarSplitter"/>
    /// </summary>
    public LanvafenToolBarSplitter()
    {
      // Fixed to this type, so subclasses also pick up the splitter's default style.
      DefaultStyleKey = typeof(LanvafenToolBarSplitter);
    }
  }
}
