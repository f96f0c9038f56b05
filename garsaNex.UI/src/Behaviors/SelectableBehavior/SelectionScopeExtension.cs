/*
 * Supplies, in XAML, the selection scope that SelectableBehavior gets or creates for the given
 * Key.
 */
using System;
using System.Windows.Markup;

namespace garsaNex.Behaviors.SelectableBehavior
{
	public class SelectionScopeExtension : MarkupExtension
	{
		public Object Key { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return SelectableBehavior.GetOrCreateSelectionScopeByKey(Key);
		}
	}
}
