/*
 * Base template selector whose SelectTemplate returns null unless a subclass overrides it.
 */
using System.Windows;

namespace garsaNex.XamlCore
{
	public class DataTemplateSelector
	{
		public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			return null;
		}
	}
}
