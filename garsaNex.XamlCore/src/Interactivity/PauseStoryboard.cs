using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  /// <summary>
  /// Pauses storyboard specified by <see cref="ControllableStoryboardAction.BeginStoryboardName"/> property.
  /// <remarks><see cref="ControllableStoryboardAction.BeginStoryboardName"/> property must be specified.</remarks>
  /// </summary>
  public class PauseStoryboard : ControllableStoryboardAction
  {
    /// <summary>
    /// Does nothing when the named storyboard is not found or is already paused.
    /// </summary>
    public override void Invoke()
    {
      Pause();
    }
  }
}
