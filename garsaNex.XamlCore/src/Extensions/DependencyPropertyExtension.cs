/*
 * Markup extension that turns the name in Property into a DependencyProperty through the service
 * provider.
 */
using System;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Extensions
{
	public class DependencyPropertyExtension : MarkupExtension
	{
		public String Property { get; set; }
		
		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return serviceProvider.ResolveDependencyProperty(Property);
		}
	}
}
