/*
 * A dictionary of services keyed by Type, with lookup, lazy creation, replacement and removal. A
 * missing type gives null instead of throwing.
 */
using System;
using System.Collections.Generic;
using garsaNex.Core.Extensions;

namespace garsaNex.XamlCore
{
	public class DependencyObjectServiceContainer
	{
		readonly Dictionary<Type, object> serviceContainer = new Dictionary<Type, object>();

		#region Public Methods

		public object GetService(Type type)
		{
			return serviceContainer.GetValueOrDefault(type);
		}

		public T GetService<T>() where T : class
		{
			return (T)serviceContainer.GetValueOrDefault(typeof(T));
		}

		public object GetServiceOrCreate(Type type, Func<object> serviceFactory)
		{
			// The factory runs only when the lookup yields null, and its result is stored. A
			// service registered as null is therefore recreated on each call.
			return GetService(type) ?? RegisterService(type, serviceFactory());
		}

		public T GetServiceOrCreate<T>(Func<T> serviceFactory) where T : class
		{
			var service = GetService<T>();
			if (service == null)
				service = RegisterService(serviceFactory());
			return service;
		}

		public object RegisterService(Type type, object service)
		{
			// Indexer assignment replaces any earlier service for the same type and returns the
			// stored object.
			return serviceContainer[type] = service;
		}

		public T RegisterService<T>(T service) where T : class
		{
			// The key is the compile-time T, not the service's runtime type, so a subclass
			// registered as its base is found only under the base type.
			return (T)RegisterService(typeof(T), service);
		}

		public void RemoveService(Type type)
		{
			serviceContainer.Remove(type);
		}

		public void RemoveService<T>()
		{
			RemoveService(typeof(T));
		}

		#endregion
	}
}
