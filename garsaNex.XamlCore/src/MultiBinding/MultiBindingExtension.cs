using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace garsaNex.XamlCore.MultiBinding
{
  public class MultiBindingExtension : MarkupExtension
  {
    public string BindingNames { get; set; }
    public IMultiBindingConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object MultiBindingSource { get; set; }
    public string MultiBindingSourceName { get; set; }

    /// <summary>
    /// Only one of MultiBindingSource or MultiBindingSourceName may be given; the target must be a
    /// DependencyObject with a dependency or CLR property, and a converter is required.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      if (MultiBindingSource != null && MultiBindingSourceName != null) throw new InvalidOperationException("MultiBindingSource and MultiBindingSourceName can not be specified simultaneously.");
      var provideTargetProperty = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
      var dependencyObject = provideTargetProperty.TargetObject as DependencyObject;
      // WPF hands a dependency property target as the DependencyProperty, not as its CLR wrapper.
      var targetProperty = provideTargetProperty.TargetProperty as DependencyProperty;
      var targetPropertyInfo = provideTargetProperty.TargetProperty as PropertyInfo;

      if (dependencyObject == null) throw new InvalidOperationException("MultiBinding could be set on DependencyObject only");
      if (targetPropertyInfo == null && targetProperty == null) throw new InvalidOperationException("MultiBinding: invalid target property");

      if (Converter == null) throw new InvalidOperationException("MultiBinding: converter can not be null");
      // Names are split on commas with empty entries dropped, so "a,,b" gives ["a","b"]; spaces
      // are kept, and a null BindingNames throws here.
      return new MultiBindingExpression(
        dependencyObject, BindingNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(), Converter, targetProperty != null ? targetProperty.PropertyType : targetPropertyInfo.PropertyType,
        MultiBindingSource, MultiBindingSourceName, ConverterParameter)
        .Binding.ProvideValue(serviceProvider);
    }
  }
}
