/*
 * Style service for a style's trigger collection, created by the change callback of
 * StyleEx.TriggersProperty. On attach, the element's single StyleTriggersServiceImpl clones the
 * collection and applies the clone through StyleTriggerCollectionHelper. On detach, the clone is
 * undone, and the impl removes itself once no copies are left.
 */
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore {
	internal class StyleTriggersService : StyleServiceBase<StyleTriggerCollection> {
		private StyleTriggersService(StyleTriggerCollection instance) : base(instance) { }

		public static PropertyChangedCallback Callback {
			get { return ServiceInstanceChanged(s => new StyleTriggersService(s)); }
		}

		public override void Attach(FrameworkElement fre) {
			fre.GetServiceOrCreate(() => new StyleTriggersServiceImpl()).ApplyCopy(Instance);
		}

		public override void Detach(FrameworkElement fre) {
			// Do runs only when the element already has an impl, so detaching from an element that
			// was never attached does nothing.
			fre.GetService<StyleTriggersServiceImpl>().Do(s => s.UndoCopy(Instance));
		}

		private class StyleTriggersServiceImpl : DelegateStyleServiceInstanceWrapper<StyleTriggerCollection> {
			public StyleTriggersServiceImpl() : base(
				StyleTriggerCollectionHelper.ApplyTriggers,
				StyleTriggerCollectionHelper.UndoTriggers,
				StyleTriggerCollectionHelper.CloneTriggers,
				fre => fre.RemoveService<StyleTriggersServiceImpl>()) { }
		}
	}
}
