/*
 * Lets a DataTemplate carry triggers and, on a control, replaces a template-valued property with a
 * generated wrapper template. In XAML, DataTemplateExtension's TemplateProperty is converted from
 * a property name by DPNotifiableTypeConverter into a proxy dependency property, whose change
 * callback is OnTemplatePropertyChanged. When that proxy changes on a control, the callback finds
 * the control's real property of the same name and sets it to a cached wrapper. The wrapper hosts
 * a FakeContentControl whose ContentTemplate binds to that property on the templated parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Interactivity;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
  internal class DataTemplateActivator
  {
    public DataTemplateActivator(FrameworkElement target, DependencyProperty templateProperty, System.Windows.DataTemplate actualTemplate)
    {
      
    }
  }

  public static class DataTemplate
  {
    #region Public

    /// <summary>
    /// Created on demand by GetTriggers; replacing the collection through SetTriggers throws.
    /// </summary>
    public static readonly DependencyProperty TriggersProperty = DependencyPropertyManager.RegisterAttached("Triggers", typeof(TriggerCollection), typeof(DataTemplate), new PropertyMetadata(null));
    private static readonly DependencyProperty DisposerProperty = DependencyPropertyManager.RegisterAttached("Disposer", typeof(IDisposable), typeof(ControlTemplate), new PropertyMetadata(null));

    #endregion

    #region DataTemplateProperty

    /// <summary>
    /// The wrapper template sets this on itself to the name of the property it stands for.
    /// </summary>
    public static readonly DependencyProperty DataTemplatePropertyProperty = DependencyPropertyManager.RegisterAttached("DataTemplateProperty", typeof(string), typeof(DataTemplate), new PropertyMetadata(null));

    public static string GetDataTemplateProperty(DependencyObject element)
    {
      return (string)element.GetValue(DataTemplatePropertyProperty);
    }

    public static TriggerCollection GetTriggers(System.Windows.DataTemplate element)
    {
      return element.GetValueOrCreate(TriggersProperty, () => new TriggerCollection());
    }

    public static void SetDataTemplateProperty(DependencyObject element, string value)
    {
      element.SetValue(DataTemplatePropertyProperty, value);
    }

    internal static System.Windows.DataTemplate GetActualDataTemplate(System.Windows.DataTemplate element)
    {
      return (System.Windows.DataTemplate)element.GetValue(ActualDataTemplateProperty);
    }
    
    /// <summary>
    /// Both properties are internal. ActualDataTemplate is read and written only through
    /// GetActualDataTemplate and SetActualDataTemplate.
    /// </summary>
    internal static readonly DependencyProperty ActualTriggersProperty = DependencyPropertyManager.RegisterAttached("ActualTriggers", typeof(TriggerCollection), typeof(DataTemplate), new PropertyMetadata(null));
    internal static readonly DependencyProperty ActualDataTemplateProperty = DependencyPropertyManager.RegisterAttached("ActualDataTemplate", typeof(System.Windows.DataTemplate), typeof(DataTemplate), new PropertyMetadata(null));

    internal static void SetActualDataTemplate(System.Windows.DataTemplate element, System.Windows.DataTemplate value)
    {
      element.SetValue(ActualDataTemplateProperty, value);
    }

    internal static void SetTriggers(System.Windows.DataTemplate template, TriggerCollection triggerCollection)
    {
      throw new NotSupportedException("SetTriggers");
    }

    /// <summary>
    /// The format argument {0} is the property name. Doubled braces survive string.Format as single
    /// braces, so the binding markup stays intact. For "ItemTemplate", ContentTemplate becomes
    /// "{Binding Path=ItemTemplate, RelativeSource={RelativeSource TemplatedParent}}".
    /// </summary>
    private static readonly string templateWrapper = @"<DataTemplate xmlns:xm=""http://garsaNex.example/""     
                                                                   xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
                                                                   xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                   xm:DataTemplate.DataTemplateProperty=""{0}"">
                                                       <xm:FakeContentControl ContentTemplate=""{{Binding Path={0}, RelativeSource={{RelativeSource TemplatedParent}}}}""/>
                                                     </DataTemplate>";

    /// <summary>
    /// One parsed wrapper per property name, shared by every control. Each wrapper is parsed on the
    /// first request for its name.
    /// </summary>
    private static readonly Dictionary<string, System.Windows.DataTemplate> templateWrappers = new Dictionary<string, System.Windows.DataTemplate>();

    private static System.Windows.DataTemplate GetDataTemplateWrapper(string propertyName)
    {
      return templateWrappers.GetValueOrCreate(propertyName, () => (System.Windows.DataTemplate) XamlReader.Parse(string.Format(templateWrapper, propertyName)));
    }
    private static void OnTemplatePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var control = (Control)dependencyObject;
      var oldTemplate = (System.Windows.DataTemplate)e.OldValue;
      var template = (System.Windows.DataTemplate)e.NewValue;
      var property = e.Property;
      // A null name means the changed property is not one of the proxies, so nothing happens.
      var templateProperty = DependencyPropertyProxyManager.GetPropertyName(property);
      if (templateProperty != null)
      {
        // The property is resolved by name on the control's runtime type. A type without such a
        // property is left untouched.
        var tporoprty = DependencyPropertyManager.GetDependencyProperty(templateProperty, control.GetType());
        if (tporoprty == null) return;
        var cur = control.ReadLocalValue(tporoprty);
        // Same guard as in ControlTemplate: a local value other than the old template means the
        // property was set elsewhere and must not be overwritten.
        if (cur != DependencyProperty.UnsetValue && cur != oldTemplate) return;
        control.SetValue(tporoprty, GetDataTemplateWrapper(templateProperty));

        // Replacing a template tears down any activation stored on the control.
        if (oldTemplate != null)
        {
          control.GetValue<IDisposable>(DisposerProperty)
                 .Do(id => id.Dispose());
        }
      }
    }

    #endregion

    /// <summary>
    /// Lets XAML write a plain property name where a DependencyProperty is expected.
    /// </summary>
    internal class DPNotifiableTypeConverter : TypeConverter
    {
      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
        return sourceType == typeof (string);
      }

      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        return destinationType == typeof (DependencyProperty);
      }

      public override object ConvertFrom(ITypeDescriptorContext context,
                                         global::System.Globalization.CultureInfo culture,
                                         object value)
      {
        // The resulting proxy is registered with OnTemplatePropertyChanged, which ties XAML usage
        // to the wrapper logic above.
        var propertyValue = (string) value;
        return DependencyPropertyProxyManager
          .GetDependencyProperty(propertyValue, OnTemplatePropertyChanged);
      }
    }
  }
}
