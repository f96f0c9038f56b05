/*
 * Markup extension that resolves TypeName to a Type through the XAML parser's IXamlTypeResolver
 * service.
 */
using System;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Converters
{
	public class TypeExtension : MarkupExtension
	{
		public string TypeName { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var provider = (IXamlTypeResolver)serviceProvider.GetService(typeof(IXamlTypeResolver));
			var type = provider.Resolve(TypeName);
			return type;
		}
	}
}
