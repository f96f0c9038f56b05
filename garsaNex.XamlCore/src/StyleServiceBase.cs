/*
 * Base for style services, each of which wraps one attached value of a style and applies it to the
 * elements that take that style. ServiceInstanceChanged builds a property-changed callback that,
 * on each change, removes the service for the old value from the style's StyleServiceContainer and
 * adds a service for the new value. Equality rests on the wrapped instance, because removal
 * matches a freshly built service against the stored one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore {
	public abstract class StyleServiceBase<T> : IStyleService where T : class {
		protected StyleServiceBase(T instance) {
			Instance = instance;
		}

		protected T Instance { get; private set; }

		public abstract void Attach(FrameworkElement fre);

		public abstract void Detach(FrameworkElement fre);

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) {
				return false;
			}
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			// An exact type match keeps services of different kinds apart even when they wrap the
			// same instance.
			if (obj.GetType() != GetType()) {
				return false;
			}
			return Equals((StyleServiceBase<T>)obj);
		}

		public override int GetHashCode() {
			return EqualityComparer<T>.Default.GetHashCode(Instance);
		}

		protected bool Equals(StyleServiceBase<T> other) {
			return EqualityComparer<T>.Default.Equals(Instance, other.Instance);
		}

		protected static PropertyChangedCallback ServiceInstanceChanged(Func<T, IStyleService> factory) {
			return DP.Callback<DependencyObject, T>((s, o, n) => ServiceInstanceChanged(s, o, n, factory));
		}

		/// <summary>
		/// The sender is the store of the style's attached values (WPF's Style is no DependencyObject).
		/// </summary>
		private static void ServiceInstanceChanged(DependencyObject style, T oldInstance, T newInstance, Func<T, IStyleService> factory) {
			var serviceContainer = style.GetServiceOrCreate(() => new StyleServiceContainer());
			// A null old value means the property was first set, and a null new value means it was
			// cleared, so only the other step runs.
			if (oldInstance != null) {
				serviceContainer.RemoveStyleService(factory(oldInstance));
			}
			if (newInstance != null) {
				serviceContainer.AddStyleService(factory(newInstance));
			}
		}
	}
}
