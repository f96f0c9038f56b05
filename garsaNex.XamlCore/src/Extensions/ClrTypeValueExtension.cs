/*
 * Markup extensions that hand XAML a typed constant: the generic ones return the Value set in
 * markup, and the True and False ones return a fixed boolean.
 */
using System;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Extensions
{
	public class CLRTypeValueExtension<T>: MarkupExtension
	{
		public T Value { get; set; }

		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return Value;
		}
	}

	/// <summary>
	/// Closed generic subclasses give XAML non-generic names for double, int and bool.
	/// </summary>
	public class DoubleExtension : CLRTypeValueExtension<double> {}
	public class IntExtension : CLRTypeValueExtension<int> {}
	public class BoolExtension : CLRTypeValueExtension<bool> {}
	public class TrueValueExtension : MarkupExtension
	{
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return true;
		}
	}
	public class FalseValueExtension : MarkupExtension
	{
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return false;
		}
	}
}
