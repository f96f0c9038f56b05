/*
 * Exposes resources, setters and triggers for a WPF Style through three attached properties
 * registered with DependencyPropertyManager. The change callback of each property hands the old
 * and new collections to the matching style service. The public getters create a collection lazily
 * and seed it with copies taken from the base styles. The internal accessors read or replace the
 * stored value without creating or seeding anything.
 */
using System.Linq;
using System.Windows;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Interactivity;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore {
	public static class StyleEx {
		public static ResourceDictionary GetResources(Style style) {
			return ResourceDictionaryHelper.GetResources(style);
		}

		/// <summary>
		/// Creates the style's collection on first access, then appends deep clones of every base
		/// style's setters. They are appended only when the collection is created.
		/// </summary>
		public static SetterCollection GetSetters(Style style) {
			bool created = false;
			// The factory sets created only when no collection is stored yet, so base setters are
			// copied in exactly once, and later calls return the stored collection as it stands.
			var setters = style.GetValueOrCreate(SettersProperty, () => { created = true; return new StyleSetterCollection(); });
			if (!created)
				return setters;
			// Reads each base's stored collection without creating one, so a base that never had
			// setters yields null and SkipNull drops it.
			var baseSetters = StyleHelper.EnumerateBaseStyles(style).Select(baseStyle => baseStyle.GetValue<SetterCollection>(SettersProperty)).SkipNull();
            // Deep clones give this collection its own setter instances rather than sharing those
            // of the base collection.
            foreach (var setter in baseSetters.SelectMany(sc => sc.Select(s => s.DeepClone()))) {
				setters.Add(setter);
			}
			return setters;
		}

		/// <summary>
		/// Works like GetSetters: base triggers are deep-cloned and appended when the collection is created.
		/// </summary>
		public static StyleTriggerCollection GetTriggers(Style style) {
            bool created = false;
            var triggers = style.GetValueOrCreate(TriggersProperty, () => { created = true; return new StyleTriggerCollection(); });
            if (!created)
                return triggers;
			var baseTriggers = StyleHelper.EnumerateBaseStyles(style).Select(baseStyle => baseStyle.GetValue<StyleTriggerCollection>(TriggersProperty)).SkipNull();
            foreach (var trigger in baseTriggers.SelectMany(tc => tc.Select(s => s.DeepClone()))) {
				triggers.Add(trigger);
			}
			return triggers;
		}

	    /// <summary>
	    /// Returns the stored collection or null, and unlike GetTriggers it neither creates a
	    /// collection nor seeds it from base styles.
	    /// </summary>
	    internal static TriggerCollection GetTriggersInt(this Style style) {
	        return style.GetValue<StyleTriggerCollection>(TriggersProperty);
	    }

	    internal static SetterCollection GetSettersInt(this Style style) {
	        return style.GetValue<StyleSetterCollection>(SettersProperty);
	    }

	    /// <summary>
	    /// Replacing the value fires StyleSettersService.Callback, which removes the service built
	    /// for the old collection and adds one for the new collection.
	    /// </summary>
	    internal static void SetSetters(this Style style, StyleSetterCollection setters) {
			style.SetValue(SettersProperty, setters);
		}

		internal static void SetTriggers(this Style style, StyleTriggerCollection value) {
			style.SetValue(TriggersProperty, value);
		}

		#region Resources Attached Property

		/// <summary>
		/// Each attached property's change callback turns the old and new values into style
		/// services that are registered with the style's StyleServiceContainer.
		/// </summary>
		internal static readonly DependencyProperty ResourcesProperty = DependencyPropertyManager.RegisterAttached("Resources", typeof(ResourceDictionary), typeof(StyleEx), new PropertyMetadata(null, StyleResourceService.Callback));

		#endregion Resources Attached Property

		#region Setters Attached Property

		internal static readonly DependencyProperty SettersProperty = DependencyPropertyManager.RegisterAttached("Setters", typeof(SetterCollection), typeof(StyleEx), new PropertyMetadata(null, StyleSettersService.Callback));

		#endregion Setters Attached Property

		#region Triggers Attached Property

		internal static readonly DependencyProperty TriggersProperty = DependencyPropertyManager.RegisterAttached("Triggers", typeof(StyleTriggerCollection), typeof(StyleEx), new PropertyMetadata(null, StyleTriggersService.Callback));

		#endregion Triggers Attached Property
	}
}
