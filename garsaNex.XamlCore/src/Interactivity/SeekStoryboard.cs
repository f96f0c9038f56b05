using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  /// <summary>
  /// Seeks storyboard specified by <see cref="ControllableStoryboardAction.BeginStoryboardName"/> property
  /// to a position specified by <see cref="Offset"/> property.
  /// <remarks>
  /// <para><see cref="ControllableStoryboardAction.BeginStoryboardName"/> property must be specified.</para>
  /// </remarks>
  /// </summary>
  public class SeekStoryboard : ControllableStoryboardAction
  {
    /// <summary>
    /// Only the TimeSpan part of the key time is used when seeking.
    /// </summary>
    public KeyTime Offset { get; set; }

    public override void CopyMembers(TriggerActionBase source)
    {
      base.CopyMembers(source);
      var sourceTyped = (SeekStoryboard) source;
      Offset = sourceTyped.Offset;
    }

    public override void Invoke()
    {
      // Seeking does not change the tracked State, so a paused storyboard stays marked paused
      // after the jump.
      if (BeginStoryboard == null) return;
      BeginStoryboard.Storyboard.Seek(Offset.Type == KeyTimeType.TimeSpan ? Offset.TimeSpan : TimeSpan.Zero);
    }
  }
}
