/*
 * Base trigger holding nested Triggers, Setters, EnterActions and ExitActions, each created lazily
 * and attached through AttachContext. DataObject, InteractivityTarget and ProxifyBindings push
 * their value down to all four. Behaviour depends on two inputs: State, set by subclasses, and
 * IsEnabled, set by the owner. Opening while enabled enables the nested triggers, runs the enter
 * actions, then applies the setters. Closing disables the nested triggers, undoes the setters,
 * then runs the exit actions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  [ContentProperty("Setters")]
  public abstract class TriggerBase : InteractivityObjectBase<TriggerBase>
  {

    private ActionCollection enterActions;
    private ActionCollection exitActions;
    private bool isEnabled;
    private SetterCollection setters;

    private TriggerState state;
    private TriggerCollection triggers;

    protected internal override DependencyObject DataObject
    {
      get { return base.DataObject; }
      set
      {
        base.DataObject = value;
        // Reading the collection properties creates any missing collection, so every collection
        // exists after this setter runs.
        EnterActions.DataObject = value;
        ExitActions.DataObject = value;
        Setters.DataObject = value;
        Triggers.DataObject = value;
      }
    }

    public ActionCollection EnterActions
    {
      get { return enterActions ?? this.AttachContext(enterActions = new ActionCollection()); }
    }

    public ActionCollection ExitActions
    {
      get { return exitActions ?? this.AttachContext(exitActions = new ActionCollection()); }
    }

    protected internal override DependencyObject InteractivityTarget
    {
      get { return base.InteractivityTarget; }
      set
      {
        base.InteractivityTarget = value;
        EnterActions.InteractivityTarget = value;
        ExitActions.InteractivityTarget = value;
        Setters.InteractivityTarget = value;
        Triggers.InteractivityTarget = value;
      }
    }

    protected internal bool IsEnabled
    {
      get { return isEnabled; }
      set
      {
        // The equality guard means OnIsEnabledChanged runs only on a real change, so actions are
        // not repeated.
        if (isEnabled == value) return;
        isEnabled = value;
        OnIsEnabledChanged();
      }
    }

    protected internal override bool ProxifyBindings
    {
      get { return base.ProxifyBindings; }
      set
      {
        base.ProxifyBindings = value;
        EnterActions.ProxifyBindings = value;
        ExitActions.ProxifyBindings = value;
        Setters.ProxifyBindings = value;
        Triggers.ProxifyBindings = value;
      }
    }

    public SetterCollection Setters
    {
      get { return setters ?? this.AttachContext(setters = new SetterCollection()); }
    }

    protected TriggerState State
    {
      get { return state; }
      set
      {
        // Setting the same state again does nothing, so enter and exit actions fire only on
        // transitions.
        if (state == value) return;
        var prevState = state;
        state = value;
        OnStateChanged(prevState);
      }
    }

    public TriggerCollection Triggers
    {
      get { return triggers ?? this.AttachContext(triggers = new TriggerCollection()); }
    }

    public override void CopyMembers(TriggerBase source)
    {
      // All four collections are deep-cloned, so a copied trigger shares no collections or nested
      // state with its source.
      triggers = this.AttachContext((TriggerCollection) source.Triggers.DeepClone());
      setters = this.AttachContext((SetterCollection) source.Setters.DeepClone());
      enterActions = this.AttachContext((ActionCollection) source.EnterActions.DeepClone());
      exitActions = this.AttachContext((ActionCollection) source.ExitActions.DeepClone());
    }

    public override void Dispose()
    {
      base.Dispose();
      // An open, enabled trigger is closed before disposal so setters are undone and exit actions
      // run; a disabled one applied nothing and runs no actions.
      if(state == TriggerState.Opened && IsEnabled) CloseTrigger();
      triggers.Dispose();
      setters.Dispose();
      enterActions.Dispose();
      exitActions.Dispose();
    }

    protected override void Seal()
    {
      // Sealing cascades to the nested collections.
      base.Seal();
      triggers.As<ISealable>().Seal();
      setters.As<ISealable>().Seal();
      enterActions.As<ISealable>().Seal();
      exitActions.As<ISealable>().Seal();
    }

    private void CloseTrigger()
    {
      // Nested triggers are disabled first, so they close their own effects before this trigger's
      // setters are undone.
      foreach (var t in Triggers) t.IsEnabled = false;
      foreach (var s in Setters) s.Undo();
      foreach (var a in ExitActions) a.Invoke();
    }

    private void OnIsEnabledChanged()
    {
      // Nested triggers are enabled only while this trigger is both opened and enabled.
      if (state == TriggerState.Opened)
        foreach (var t in Triggers) t.IsEnabled = IsEnabled;
      else
        foreach (var t in Triggers) t.IsEnabled = false;

      if (state != TriggerState.Opened) return;
      // Re-enabling an opened trigger runs the enter actions and applies the setters again.
      // Disabling it undoes them.
      if (IsEnabled) OpenTrigger(); else CloseTrigger();
    }

    private void OnStateChanged(TriggerState prevState)
    {
      switch (state)
      {
        case TriggerState.Undefined:
          throw new InvalidOperationException("Trigger can not go to undefined state");
        case TriggerState.Opened:
          OpenTrigger();
          break;
        case TriggerState.Closed:
          // Closing from Undefined, as on the first evaluation, does nothing. Closing a disabled
          // trigger also does nothing, because nothing was applied.
          if (prevState == TriggerState.Opened && IsEnabled)
            CloseTrigger();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void OpenTrigger()
    {
      foreach (var t in Triggers) t.IsEnabled = IsEnabled;
      // A trigger that opens while disabled only disables its nested triggers. Its actions and
      // setters are deferred until IsEnabled becomes true.
      if (!IsEnabled) return;
      foreach (var a in EnterActions) a.Invoke();
      foreach (var s in Setters) s.Apply();
    }

    protected TriggerBase()
    {
    }
  }
}
