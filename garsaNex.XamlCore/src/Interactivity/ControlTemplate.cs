/*
 * Lets a WPF ControlTemplate carry triggers and activates a private copy of them on each control
 * that uses the template. A control receives the template through the attached ControlTemplate
 * property, which TemplateExtension returns for XAML use. That property's change callback assigns
 * Control.Template. When the template carries triggers, it retries after layout updates until the
 * template's visual root exists, then deep-clones the triggers. The copy is wired through a
 * DelegateDisposable stored in the control's Disposer property. Replacing or clearing the template
 * disposes that disposer first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Interactivity;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
  public static class ControlTemplate
  {
    #region Public

    public static readonly DependencyProperty TriggersProperty = DependencyPropertyManager.RegisterAttached
      ("Triggers",
       typeof (TriggerCollection),
       typeof (ControlTemplate),
       new PropertyMetadata(null));

    /// <summary>
    /// The collection is created on first read and stored on the template, which is how XAML fills
    /// it. Assigning a whole collection through SetTriggers is not supported.
    /// </summary>
    public static TriggerCollection GetTriggers(System.Windows.Controls.ControlTemplate element)
    {
      return element.GetValueOrCreate(TriggersProperty, () => new TriggerCollection());
    }

    internal static void SetTriggers(System.Windows.Controls.ControlTemplate template, TriggerCollection triggerCollection)
    {
      throw new NotSupportedException("SetTriggers");
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Set on the template root to the live, per-control trigger copy and cleared again when that
    /// copy is torn down.
    /// </summary>
    private static readonly DependencyProperty ActualTriggersProperty = DependencyPropertyManager.RegisterAttached("ActualTriggers", 
      typeof(TriggerCollection), 
      typeof(ControlTemplate), 
      new PropertyMetadata(null));


    /// <summary>
    /// Holds, per control, the disposer for the currently active trigger copy, so the next template
    /// change or activation can tear it down.
    /// </summary>
    private static readonly DependencyProperty DisposerProperty = DependencyPropertyManager.RegisterAttached("Disposer", typeof(IDisposable), typeof(ControlTemplate),
      new PropertyMetadata(null));

    /// <summary>
    /// The XAML-facing entry point: its change callback, not a direct Template assignment, is what
    /// triggers activation.
    /// </summary>
    internal static readonly DependencyProperty ControlTemplateProperty = DependencyPropertyManager.RegisterAttached("ControlTemplate", typeof(System.Windows.Controls.ControlTemplate), typeof(System.Windows.Controls.ControlTemplate),
      new PropertyMetadata(null, DP.Callback<Control, System.Windows.Controls.ControlTemplate>((c, ov, nv) => OnControlTemplatePropertyChanged(c, ov, nv))));

    private static void ActivateTriggers(Control control, TriggerCollection triggers)
    {
      // this is somewhat unbelievable crap, but template is not ready here. 
      control.InvokeOnLayoutUpdateUntil(() => ActivateTriggersImpl(control, triggers));
    }

    /// <summary>
    /// Returning false means the template's visual root is not there yet, and activation should be
    /// attempted again on a later layout update. Returning true means it is done.
    /// </summary>
    private static bool ActivateTriggersImpl(Control control, TriggerCollection triggers)
    {
      var templateRoot = control.VisualChildren().FirstOrDefault() as FrameworkElement;
      if (templateRoot == null) return false;
      // Cloning gives every control its own trigger instances and state. The collection on the
      // template stays an unsealed prototype shared by all controls using it.
      var triggersCopy = (TriggerCollection)triggers.DeepClone();
      var triggerDisposer = new DelegateDisposable(() =>
                                                     {
                                                       templateRoot.SetValue(ActualTriggersProperty, triggersCopy);
                                                       foreach (var trigger in triggersCopy)
                                                         trigger.IsEnabled = true;
                                                       // The data object and interactivity target are set
                                                       // before sealing because sealing uses them; for
                                                       // example, DataTrigger.Seal builds its binding proxy
                                                       // from InteractivityTarget.
                                                       triggersCopy.DataObject = templateRoot;
                                                       triggersCopy.InteractivityTarget = control;
                                                       triggersCopy.As<ISealable>().Seal(); 
                                                     },
                                                   () =>
                                                     {
                                                       triggersCopy.Dispose();
                                                       templateRoot.ClearValue(ActualTriggersProperty);
                                                     });

      // The previous activation on this control is disposed before the new one is stored, so at
      // most one live copy is kept per control.
      control.GetValue<IDisposable>(DisposerProperty)
             .Do(id => id.Dispose());
      control.SetValue(DisposerProperty, triggerDisposer);

      return true;
    }

    private static void OnControlTemplatePropertyChanged(this Control control, System.Windows.Controls.ControlTemplate oldTemplate, System.Windows.Controls.ControlTemplate newTemplate)
    {
      // If Template holds a local value other than the previous template from this property, the
      // template was set some other way and is left alone. For example, Template set directly to
      // T2 while this property moves from T1 to T3 returns here.
      var templatePropertyValue = control.ReadLocalValue(Control.TemplateProperty);
      if (templatePropertyValue != DependencyProperty.UnsetValue && 
          templatePropertyValue != oldTemplate) return;

      if (oldTemplate != null)
      {
        control.GetValue<IDisposable>(DisposerProperty)
               .Do(id => id.Dispose());
        // Clearing Template lets the next local assignment pass the guard above.
        control.ClearValue(Control.TemplateProperty);
      }
      if (newTemplate != null)
      {
        control.Template = newTemplate;
        var triggers = newTemplate.GetValue<TriggerCollection>(TriggersProperty);
        // Activation is skipped for an empty trigger collection, so no disposer is stored.
        if (triggers != null && triggers.Count > 0) ActivateTriggers(control, triggers);
      }
    }

    #endregion
  }

  public class TemplateExtension : MarkupExtension
  {
    public TemplateExtension()
    {
      
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Returns the dependency property object itself, not a template.
      return ControlTemplate.ControlTemplateProperty;
    }
  }
}
