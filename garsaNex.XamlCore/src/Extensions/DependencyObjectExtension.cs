/*
 * Gives each DependencyObject a lazily created service container, held in a private attached
 * property, and builds service lookup, creation, removal and value-change subscription on top of
 * it. Creation paths pass a factory to the container, and the wrapper around that factory attaches
 * the new service to the object before it is stored. Removal detaches, disposes and then
 * unregisters the service, in that order. Every path goes through GetContainer, so even a plain
 * lookup leaves an empty container on the object.
 */
using System;
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Extensions
{
	public static class DependencyObjectExtension
	{
		/// <summary>
		/// Its default must stay null, because GetValueOrCreate treats null as meaning no container
		/// exists yet.
		/// </summary>
		static readonly DependencyProperty ContainerProperty = 
			DependencyPropertyManager.RegisterAttached("Container", 
				typeof(DependencyObjectServiceContainer), typeof(DependencyObjectExtension), new PropertyMetadata(null));

		public static DependencyObjectServiceContainer GetContainer(this DependencyObject dependencyObject)
		{
			return dependencyObject.GetValueOrCreate(ContainerProperty, () => new DependencyObjectServiceContainer());
		}

		public static TService GetServiceOrCreate<TService, T>(this T dependencyObject, Func<TService> factory) 
			where TService : class, IDependencyObjectService<T>
			where T : DependencyObject
		{
			return dependencyObject.GetContainer().GetServiceOrCreate<TService>(() =>
			{
				TService service = factory();
				// The container keeps the result of Attach, cast back to TService, not the object
				// the factory returned.
				return (TService)service.Attach(dependencyObject);
			});
		}
		/// <summary>
		/// Same as above, except that the factory receives the object the service will be attached
		/// to.
		/// </summary>
		public static TService GetServiceOrCreate<TService, T>(this T dependencyObject, Func<T, TService> factory)
			where TService : class, IDependencyObjectService<T>
			where T : DependencyObject
		{
			return dependencyObject.GetContainer().GetServiceOrCreate<TService>(() =>
			{
				TService service = factory(dependencyObject);
				return (TService)service.Attach(dependencyObject);
			});
		}

        public static TService GetService<TService>(this DependencyObject dependencyObject) where TService: class, IDependencyObjectService
        {
            return dependencyObject.GetContainer().GetService<TService>();
        }

		public static TService GetServiceOrCreate<TService>(this DependencyObject dependencyObject, Func<TService> factory)
			where TService : class, IDependencyObjectService<DependencyObject>
		{
			return dependencyObject.GetContainer().GetServiceOrCreate<TService>(() =>
			{
				TService service = factory();
				return (TService)service.Attach(dependencyObject);
			});
		}

		public static T GetValueOrCreate<T>(this DependencyObject dependencyObject, DependencyProperty dependencyProperty, Func<T> factoryMethod) where T: class
		{
			// The factory runs only while the property reads null. The created value is stored, so
			// the factory runs once per object until the value is cleared.
			var value = (T) dependencyObject.GetValue(dependencyProperty);
			if (value == null)
			{
				dependencyObject.SetValue(dependencyProperty, value = factoryMethod());
			}
			return value;
		}

        public static T GetValue<T>(this DependencyObject dependencyObject, DependencyProperty property)
        {
            return (T) dependencyObject.GetValue(property);
        }
		private static void CleanUpService(IDependencyObjectService service)
		{
			if (!service.IsDisposed)
			{
				service.Dispose();
			}
		}

        public static void RemoveService<TService>(this DependencyObject dependencyObject) where TService: class, IDependencyObjectService
        {
            // A missing service ends the call with no effect. Otherwise the service is detached
            // from the object, disposed unless IsDisposed already holds, and then unregistered
            // from the container.
            TService service = dependencyObject.GetService<TService>();
            if (service == null)
                return;

            service.Detach(dependencyObject);
            CleanUpService(service);

            dependencyObject.GetContainer().RemoveService<TService>();
        }

		/// <summary>
		/// Same steps as the overload above, for services bound to a specific DependencyObject
		/// subtype.
		/// </summary>
		public static void RemoveService<TService,T>(this T dependencyObject) where TService : class, IDependencyObjectService<T> where T: DependencyObject
		{
			TService service = dependencyObject.GetService<TService>();
			if (service == null)
				return;

			service.Detach(dependencyObject);
			CleanUpService(service);

			dependencyObject.GetContainer().RemoveService<TService>();
		}
		
		public static void AddValueChanged(this DependencyObject depObj, DependencyProperty depProp, EventHandler<PropertyChangedEventArgsEx> handler)
		{
			// The first subscription on an object creates and attaches its PropertyChangeService,
			// and later subscriptions reuse it.
			depObj.GetServiceOrCreate<PropertyChangeService>(() => new PropertyChangeService())
			      .AddValueChanged(depProp, handler);
		}

		public static void RemoveValueChanged(this DependencyObject depObj, DependencyProperty depProp, EventHandler<PropertyChangedEventArgsEx> handler)
		{
			// Never creates a PropertyChangeService. The lookup result, which is null when none
			// exists, goes to the Do helper.
			depObj.GetService<PropertyChangeService>().Do(s => s.RemoveValueChanged(depProp, handler));
		}

		public static void AddValueChanged(this DependencyObject depObj, String propertyName, EventHandler<PropertyChangedEventArgsEx> handler)
		{
			depObj.GetServiceOrCreate<PropertyChangeService>(() => new PropertyChangeService())
			      .AddValueChanged(propertyName, handler);
		}

		public static void RemoveValueChanged(this DependencyObject depObj, string propertyName, EventHandler<PropertyChangedEventArgsEx> handler)
		{
			depObj.GetService<PropertyChangeService>().Do(s => s.RemoveValueChanged(propertyName, handler));
		}
	}
}
