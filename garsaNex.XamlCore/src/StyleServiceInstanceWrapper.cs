/*
 * Per-element service that keeps one clone for each original instance. ApplyCopy applies the
 * clone, and UndoCopy undoes it. Once no copies remain, it asks the subclass to remove the service
 * from the element.
 */
using System.Collections.Generic;
using System.Windows;
using garsaNex.Core.Extensions;

namespace garsaNex.XamlCore {
	internal abstract class StyleServiceInstanceWrapper<T> : ServiceBase<FrameworkElement> where T : class {
		private readonly Dictionary<T, T> original2Copy = new Dictionary<T, T>();

		protected abstract void Apply(T copy);
		protected abstract T Clone(T source);
		protected abstract void RemoveService(FrameworkElement fre);
		protected abstract void Undo(T copy);

		public void ApplyCopy(T instance) {
			T copy;
			// The map is keyed by the original so that UndoCopy can find the matching copy, and a
			// repeated instance overwrites its entry.
			original2Copy[instance] = copy = Clone(instance);
			Apply(copy);
		}

		public void UndoCopy(T instance) {
			var copy = original2Copy.GetValueOrDefault(instance);
			if (copy == null) {
				return;
			}
			Undo(copy);
			original2Copy.Remove(instance);
			if (original2Copy.Count == 0) {
				RemoveService(Target);
			}
		}
	}
}
