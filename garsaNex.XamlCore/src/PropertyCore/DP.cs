/*
 * Turns strongly typed lambdas into PropertyChangedCallback and CoerceValueCallback delegates.
 * Each adapter casts the sender to the owner type and, where asked, the old and new values to the
 * property type, so a cast that doesn't fit throws when the property changes. The factory
 * overloads take the instance and return the handler to run for that change.
 */
using System;
using System.Windows;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.PropertyCore
{
	public static class DP
	{
		public static PropertyChangedCallback Callback<TOwner, TProperty>(Action<TOwner, TProperty, TProperty> handler)
			where TOwner : DependencyObject
		{
			return (d, e) => handler((TOwner) d, (TProperty) e.OldValue, (TProperty) e.NewValue);
		}


		public static PropertyChangedCallback Callback<TTarget, TValue>(Func<TTarget, Action<TValue, TValue>> handlerFactory) where TTarget : DependencyObject
		{
			// The factory runs on every change, and the handler it returns is called at once with
			// the old and new values.
			return (o, args) => handlerFactory((TTarget) o)((TValue) args.OldValue, (TValue) args.NewValue);
		}
		public static PropertyChangedCallback Callback<TTarget>(Func<TTarget, Action> handlerFactory) where TTarget : DependencyObject
		{
			return (o, args) => handlerFactory((TTarget)o)();
		}
		/// <summary>
		/// A deferred handler runs after the change, through the instance's dispatcher, once the code that
		/// set the value has finished; otherwise it runs at once, as above.
		/// </summary>
		public static PropertyChangedCallback Callback<TTarget>(Func<TTarget, Action> handlerFactory, bool deferred) where TTarget : DependencyObject
		{
			if (!deferred)
			{
				return Callback(handlerFactory);
			}
			// The factory runs right away, at change time; only the action it returns is queued on
			// the dispatcher.
			return (o, args) => o.Dispatcher.BeginInvoke(handlerFactory((TTarget)o));
		}
		public static PropertyChangedCallback Callback<TTarget>(Action<TTarget> handler) where TTarget : DependencyObject
		{
			return (o, args) => handler((TTarget)o);
		}
		public static CoerceValueCallback Coerce<TTarget>(Func<TTarget, object, object> hander) where TTarget : DependencyObject
		{
		  return (o, v) => hander((TTarget) o, v);
		}
	}
}
