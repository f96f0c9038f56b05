/*
 * Setter collection for styles that turns on binding proxying and marks each added setter as being
 * in a style.
 */
using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore {
	public sealed class StyleSetterCollection : SetterCollection {
		internal StyleSetterCollection() {
			ProxifyBindings = true;
		}

		protected override void OnItemAdded(SetterBase setter) {
			base.OnItemAdded(setter);
			setter.IsInStyle = true;
		}
	}
}
