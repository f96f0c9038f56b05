/*
 * Adapts the abstract copy wrapper to four delegates that a subclass passes to the constructor, so
 * each concrete service supplies its apply, undo, clone and remove-service functions instead of
 * overriding methods. Apply and Undo hand the delegate the wrapper's Target element along with the
 * copy.
 */
using System;
using System.Windows;

namespace garsaNex.XamlCore {
	internal class DelegateStyleServiceInstanceWrapper<T> : StyleServiceInstanceWrapper<T> where T : class {
		private readonly Action<FrameworkElement, T> _apply;
		private readonly Func<T, T> _clone;
		private readonly Action<FrameworkElement> _removeService;
		private readonly Action<FrameworkElement, T> _undo;

		protected DelegateStyleServiceInstanceWrapper(Action<FrameworkElement, T> apply, Action<FrameworkElement, T> undo, Func<T, T> clone, Action<FrameworkElement> removeService) {
			_apply = apply;
			_undo = undo;
			_clone = clone;
			_removeService = removeService;
		}

		protected override void Apply(T copy) {
			_apply(Target, copy);
		}

		protected override T Clone(T source) {
			return _clone(source);
		}

		protected override void RemoveService(FrameworkElement fre) {
			_removeService(fre);
		}

		protected override void Undo(T copy) {
			_undo(Target, copy);
		}
	}
}
