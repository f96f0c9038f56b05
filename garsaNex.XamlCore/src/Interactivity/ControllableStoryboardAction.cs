/*
 * Base for trigger actions that pause, resume or stop a storyboard owned by a named
 * BeginStoryboard. The storyboard is found from the action's DataObject. Each operation records
 * the new state on the BeginStoryboard, so repeating the same command does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  public abstract class ControllableStoryboardAction : TriggerActionBase
  {
    public string BeginStoryboardName { get; set; }

    internal BeginStoryboard BeginStoryboard
    {
      get
      {
        // The lookup runs on every access instead of being cached, so it follows the current
        // DataObject.
        return XamlCore.Interactivity.BeginStoryboard.GetBeginStoryboardByName(DataObject, BeginStoryboardName);
      }
    }

    /// <summary>
    /// Used when trigger collections are deep-cloned, so each copy targets the same named
    /// BeginStoryboard.
    /// </summary>
    public override void CopyMembers(TriggerActionBase source)
    {
      base.CopyMembers(source);
      var sourceTyped = (ControllableStoryboardAction) source;
      BeginStoryboardName = sourceTyped.BeginStoryboardName;
    }

    internal void Pause()
    {
      var beginStoryboard = BeginStoryboard;
      // Pause acts only when not already paused. Resume acts only from Paused and records Running.
      // Stop acts only when not already stopped.
      if (beginStoryboard == null || beginStoryboard.State == StoryboardState.Paused) return;
      beginStoryboard.Storyboard.Pause();
      beginStoryboard.State = StoryboardState.Paused;
    }

    internal void Resume()
    {
      var beginStoryboard = BeginStoryboard;
      if (beginStoryboard == null || beginStoryboard.State != StoryboardState.Paused) return;
      beginStoryboard.Storyboard.Resume();
      beginStoryboard.State = StoryboardState.Running;
    }

    internal void Stop()
    {
      var beginStoryboard = BeginStoryboard;
      if (beginStoryboard == null || beginStoryboard.State == StoryboardState.Stopped) return;
      beginStoryboard.Storyboard.Stop();
      beginStoryboard.State = StoryboardState.Stopped;
    }
  }
}
