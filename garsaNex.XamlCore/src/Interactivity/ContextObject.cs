/*
 * Base for objects that place other dependency objects into their own inheritance context through
 * an InherittanceContextService created on first use. The internal constructor keeps derivation
 * inside this assembly.
 */
using System.Windows;
using garsaNex.XamlCore.Experimental;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Interactivity
{
	public class ContextObject : DependencyObject
	{
		internal ContextObject()
		{

		}
		
		protected T AttachContext<T>(T dependencyObject)
				where T : DependencyObject
		{
			return this.GetServiceOrCreate(() => new InherittanceContextService()).AttachContext(dependencyObject);
		}

		protected void DetachContext<T>(T dependencyObject)
				where T: DependencyObject
		{
			this.GetServiceOrCreate(() => new InherittanceContextService()).DetachContext(dependencyObject);
		}
	}

}
