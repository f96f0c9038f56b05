/*
 * A DependencyObject that holds one Value, settable as XAML content.
 */
using System.Windows;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Converters
{
	[ContentProperty("Value")]
	public class XamlConverterSite : DependencyObject
	{
		public object Value { get; set; }
	}
}
