/*
 * A trigger that opens when the value produced by its Binding equals Value. On Seal, a copy of
 * Binding is attached to the private SourceValue property. It is either set directly or routed
 * through a proxy on the InteractivityTarget when ProxifyBindings is on. Each SourceValue change
 * sets State from XamlValueComparer, and TriggerBase turns that state into running actions and
 * applying or undoing setters.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Experimental;
using garsaNex.XamlCore.Interactivity;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
  public class DataTrigger : TriggerBase
  {
    /// <summary>
    /// Every change of the bound value re-evaluates the trigger.
    /// </summary>
    private static readonly DependencyProperty SourceValueProperty = DependencyPropertyManager.Register("SourceValue",
                                                                                                        typeof (object),
                                                                                                        typeof (DataTrigger),
                                                                                                        new PropertyMetadata(null,
                                                                                                                             DP
                                                                                                                               .Callback
                                                                                                                               <DataTrigger>
                                                                                                                               (t =>
                                                                                                                                t
                                                                                                                                  .
                                                                                                                                  UpdateTriggerState
                                                                                                                                  ())));

    /// <summary>
    /// Holds the binding proxy created in Seal; it is disposed in Dispose.
    /// </summary>
    private IDisposable proxyBindingDisposer;

    public Binding Binding { get; set; }

    private object SourceValue
    {
      get { return GetValue(SourceValueProperty); }
    }

    public object Value { get; set; }

    public override void CopyMembers(TriggerBase source)
    {
      base.CopyMembers(source);
      var sourceTyped = (DataTrigger) source;
      Value = sourceTyped.Value;
      // Binding is copied by reference, so clones share one Binding. Seal clones it before any
      // change.
      Binding = sourceTyped.Binding;
    }

    public override void Dispose()
    {
      base.Dispose();
      ClearValue(SourceValueProperty);
      proxyBindingDisposer.Do(d => d.Dispose());
    }

    protected override void Seal()
    {
      base.Seal();
      if (Binding == null) return;
      // The clone keeps the RelativeSource default below from altering the Binding shared with
      // other trigger copies.
      var bindingCopy = Binding.CloneBinding();
      if (ProxifyBindings)
      {
        if (bindingCopy.Source == null && bindingCopy.RelativeSource == null && bindingCopy.ElementName == null)
        {
          // A binding with no explicit source resolves against the templated parent. For example,
          // Path=IsChecked reads the control the template is applied to.
          bindingCopy.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
        }
        // Relies on InteractivityTarget having been set before Seal, as ControlTemplate activation
        // does.
        proxyBindingDisposer =
          InteractivityTarget.Return(i => BindingProxyUtil.CreateProxy(i, bindingCopy, this, SourceValueProperty), null);
      }
      else
      {
        BindingOperations.SetBinding(this, SourceValueProperty, bindingCopy);
      }
    }

    private void UpdateTriggerState()
    {
      // Equal values give Opened, any difference gives Closed. TriggerBase reacts only when the
      // state actually changes.
      State = XamlValueComparer.IsEqual(SourceValue, Value) ? TriggerState.Opened : TriggerState.Closed;
    }
  }
}
