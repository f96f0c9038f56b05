using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity {

    /// <summary>
    /// Represents a style setter.
    /// </summary>
    public class Setter: SetterBase {
        private DependencyProperty _property;

        /// <summary>
        /// Gets or sets the dependency property to set.
        /// </summary>
        [TypeConverter(typeof(DPTypeConverter))]
        public DependencyProperty Property {
            get {
                return _property;
            }
            set {
                // Changing the property after the setter is sealed is rejected here, so copies
                // made by CopyMembers must be filled in before sealing.
                CheckSeal();

                _property = value;
            }
        }

        /// <summary>
        /// Copies members from the source object.
        /// </summary>
        /// <param name="source"></param>
        public override void CopyMembers(SetterBase source) {
            base.CopyMembers(source);
            
            // The cast assumes the source is a Setter; any other SetterBase throws
            // InvalidCastException.
            var s = (Setter) source;
            Property = s.Property;
        }

        /// <summary>
        /// Resolves the actual property of value setting.
        /// </summary>
        /// <returns>The actual dependency property.</returns>
        protected override DependencyProperty ResolveActualProperty() {
            // Returns null when Property is unset; otherwise the property is resolved against
            // ActualTarget, which may differ from the declared one.
            return Property.Return(p => InteractivityHelper.ResolveProperty(ActualTarget, p), null);
        }
    }
}
