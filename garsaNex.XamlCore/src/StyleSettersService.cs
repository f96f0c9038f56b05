/*
 * Style service for a style's setter collection, created by the change callback of
 * StyleEx.SettersProperty. On attach, the element's single StyleSettersServiceImpl clones the
 * collection and applies the clone through StyleSetterCollectionHelper. On detach, that clone is
 * undone, and the impl removes itself from the element once it holds no copies.
 */
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore {
	internal class StyleSettersService : StyleServiceBase<StyleSetterCollection> {
		private StyleSettersService(StyleSetterCollection instance) : base(instance) { }

		public static PropertyChangedCallback Callback {
			get { return ServiceInstanceChanged(s => new StyleSettersService(s)); }
		}

		public override void Attach(FrameworkElement fre) {
			fre.GetServiceOrCreate(() => new StyleSettersServiceImpl()).ApplyCopy(Instance);
		}

		public override void Detach(FrameworkElement fre) {
			fre.GetService<StyleSettersServiceImpl>().Do(s => s.UndoCopy(Instance));
		}

		private class StyleSettersServiceImpl : DelegateStyleServiceInstanceWrapper<StyleSetterCollection> {
			public StyleSettersServiceImpl() : base(
				StyleSetterCollectionHelper.ApplySetters,
				StyleSetterCollectionHelper.UndoSetters,
				StyleSetterCollectionHelper.CloneSetters,
				fre => fre.RemoveService<StyleSettersServiceImpl>()) { }
		}
	}
}
