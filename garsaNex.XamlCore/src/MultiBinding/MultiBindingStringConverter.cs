using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaNex.XamlCore.MultiBinding
{
  /// <summary>
  /// Multi binding string converter.
  /// The static instance should be used in XAML binding,
  /// e.g. {utl:MultiBinding Converter={x:Static utl:MultiBindingStringConverter.Instance}, ...}
  /// The resulting views would be concatenated as strings.
  /// </summary>
  public class MultiBindingStringConverter : IMultiBindingConverter
  {
    /// <summary>
    /// Static instance of <see cref="MultiBindingStringConverter" />.
    /// </summary>
    public static readonly MultiBindingStringConverter Instance = new MultiBindingStringConverter();

    /// <summary>
    /// Converts bound sources to the final binding.
    /// </summary>
    /// <param name="bindings">The bindings.</param>
    /// <param name="targetType">Type of the binding target property.</param>
    /// <param name="parameter">The converter parameter.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value.  If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(IList<BindingItem> bindings, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Ignores targetType, parameter and culture; values are concatenated with no separator and a
      // null binding adds nothing. For items "A", null and 5 the result is "A5".
      return string.Join(string.Empty, bindings.Select(b => b.Binding == null ? string.Empty : b.Binding.ToString()));
    }
  }
}
