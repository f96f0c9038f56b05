/*
 * Tracks one applied setter. It reads the actual target and property from a SetterBase, binds its
 * own Value to that setter's actual value, and registers itself with the target's SetterService,
 * creating the service if none exists. Dispose unregisters it only when a service is present, then
 * clears the Value binding.
 */
using System;
using System.Windows;
using System.Windows.Data;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Interactivity
{
	internal class AppliedSetter : DependencyObject, IDisposable
	{
		private readonly DependencyProperty property;
		private readonly DependencyObject target;

		public AppliedSetter(SetterBase setterBase)
		{
			target = setterBase.ActualTarget;
			property = setterBase.ActualProperty;
			BindingOperations.SetBinding(this, ValueProperty, new Binding { Path = new PropertyPath(SetterBase.ActualValueProperty), Source = setterBase });
			target.GetServiceOrCreate<SetterService>(() => new SetterService()).AddSetter(this);
		
		}

		public DependencyProperty Property
		{
			get { return property; }
		}

		public DependencyObject Target
		{
			get { return target; }
		}

		public void Dispose()
		{
			target
				.GetService<SetterService>()
				.Do(s =>
				    	{
				    		s.RemoveSetter(this);
				    	});

			ClearValue(ValueProperty);
		}

		internal static readonly DependencyProperty ValueProperty = DependencyPropertyManager.RegisterAttached("Value", typeof(object), typeof(AppliedSetter), new PropertyMetadata(null));
	}
}
