/*
 * Markup extension that returns a new ReverseConverter for each use, wrapping the converter set in
 * DirectConverter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Converters
{
	public class ReverseConverterExtension : MarkupExtension
	{
		public IValueConverter DirectConverter { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return new ReverseConverter() { DirectConverter = DirectConverter };
		}
	}
}
