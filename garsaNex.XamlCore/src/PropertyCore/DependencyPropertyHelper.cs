using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.PropertyCore
{
  /// <summary>
	/// Helper for working with <see cref="DependencyProperty"/> (these are not exposed by <see cref="DependencyObject"/> itself).
	/// </summary>
	public static class DependencyPropertyHelper
	{
		/// <summary>
    /// Gets the value source in accordance with WPF specification.
		/// </summary>
		/// <param name="dependencyObject">The dependency object.</param>
		/// <param name="dependencyProperty">The dependency property.</param>
		/// <returns>Value source.</returns>
		public static ValueSource GetValueSource(DependencyObject dependencyObject, DependencyProperty dependencyProperty)
		{
      // A binding counts as Binding before the local check, since a bound value is also a local
      // value.
      var localValue = dependencyObject.ReadLocalValue(dependencyProperty);
      var effectiveValue = dependencyObject.GetValue(dependencyProperty);
      var isUnset = ReferenceEquals(DependencyProperty.UnsetValue, localValue);

      if (localValue is BindingExpression) return ValueSource.Binding;
      if (!isUnset) return ValueSource.Local;
      // Any unset value equal to the metadata default is reported as Default, even if it came from
      // a style; every other unset value is reported as Inherited.
      if (Equals(effectiveValue, dependencyProperty.GetMetadata(dependencyObject.GetType()).DefaultValue)) return ValueSource.Default;
      return ValueSource.Inherited;
		}
	}
}
