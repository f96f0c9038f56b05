using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  /// <summary>
  /// Resumes storyboard specified by <see cref="ControllableStoryboardAction.BeginStoryboardName"/> property.
  /// <remarks><see cref="ControllableStoryboardAction.BeginStoryboardName"/> property must be specified.</remarks>
  /// </summary>
  public class ResumeStoryboard : ControllableStoryboardAction
  {
    /// <summary>
    /// Does nothing unless the named storyboard is found and currently paused.
    /// </summary>
    public override void Invoke()
    {
      Resume();
    }
  }
}
