/*
 * Copies and clones WPF data bindings. CopyBinding reuses the Binding behind a local binding
 * expression on another object. CloneBinding builds a new Binding from an existing one, so a
 * caller can change the copy without touching the shared original.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  public static class BindingHelper
  {
    public static bool CopyBinding(this DependencyObject target, DependencyObject source, DependencyProperty property)
    {
      // Only a local BindingExpression counts. A style value, a plain value or an unset property
      // yields false and changes nothing on the target. The same Binding instance is set on the
      // target, so both objects share its settings.
      return source.ReadLocalValue(property)
                   .As<BindingExpression>()
                   .Return(be => be.ParentBinding, null)
                   .Do(b => BindingOperations.SetBinding(target, property, b))
                   .Return(b => b != null, false);
    }

    /// <summary>
    /// A new binding with the source's settings: what Silverlight's Binding(Binding) copy constructor
    /// copies, which WPF lacks. Only the one source setting in use is copied, as WPF allows no other.
    /// </summary>
    public static Binding CloneBinding(this Binding source)
    {
      var copy = new Binding
                   {
                     Path = source.Path,
                     Mode = source.Mode,
                     UpdateSourceTrigger = source.UpdateSourceTrigger,
                     Converter = source.Converter,
                     ConverterParameter = source.ConverterParameter,
                     ConverterCulture = source.ConverterCulture,
                     BindsDirectlyToSource = source.BindsDirectlyToSource,
                     FallbackValue = source.FallbackValue,
                     TargetNullValue = source.TargetNullValue,
                     StringFormat = source.StringFormat,
                     NotifyOnValidationError = source.NotifyOnValidationError,
                     ValidatesOnDataErrors = source.ValidatesOnDataErrors,
                     ValidatesOnExceptions = source.ValidatesOnExceptions,
                     ValidatesOnNotifyDataErrors = source.ValidatesOnNotifyDataErrors,
                   };
      // ElementName takes precedence over RelativeSource, and RelativeSource over Source. A
      // binding with none of the three leaves the copy resolving against the DataContext.
      if (source.ElementName != null) copy.ElementName = source.ElementName;
      else if (source.RelativeSource != null) copy.RelativeSource = source.RelativeSource;
      else if (source.Source != null) copy.Source = source.Source;
      return copy;
    }
  }
}
