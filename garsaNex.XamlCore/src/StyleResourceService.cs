/*
 * Makes the resources stored on a style reach each element that takes the style. When the style
 * service attaches to an element, a copy of the style's dictionary is added to the element's
 * merged dictionaries, and detaching removes that copy again. ResourceDictionaryHelper supplies
 * the add, remove and shallow-clone steps, and it also merges base-style entries into a style's
 * own dictionary on request.
 */
using System.Linq;
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore {
	internal static class ResourceDictionaryHelper {
		public static void AddResources(FrameworkElement fre, ResourceDictionary resources) {
			fre.Resources.MergedDictionaries.Add(resources);
		}

		public static ResourceDictionary CloneResources(ResourceDictionary resources) {
			var clone = new ResourceDictionary();
			// Keys are collected into a list before copying, and values are not cloned, so the new
			// dictionary is shallow.
			foreach (var key in resources.Keys.OfType<object>().ToList()) {
				clone.Add(key, resources[key]);
			}
			return clone;
		}

		public static ResourceDictionary GetResources(Style style) {
			// Base-style entries are added into the style's own stored dictionary, each key once: a
			// key already there keeps its value (the style's own, or the nearer base's).
			var resources = style.GetValueOrCreate(StyleEx.ResourcesProperty, () => new ResourceDictionary());

			while ((style = style.BasedOn) != null) {
				var baseStyleResources = (ResourceDictionary)style.GetValue(StyleEx.ResourcesProperty);
				if (baseStyleResources != null) {
					// Added entries stay in the stored dictionary, so a repeated call only adds
					// keys that are still missing.
					foreach (var key in baseStyleResources.Keys.OfType<object>()) {
						if (!resources.Contains(key)) {
							resources.Add(key, baseStyleResources[key]);
						}
					}
				}
			}

			return resources;
		}

		public static void RemoveResources(FrameworkElement fre, ResourceDictionary resources) {
			fre.Resources.MergedDictionaries.Remove(resources);
		}
	}

	public class StyleResourceService : StyleServiceBase<ResourceDictionary> {
		private StyleResourceService(ResourceDictionary resources) : base(resources) { }

		/// <summary>
		/// Change callback of StyleEx.ResourcesProperty; it wraps each old or new dictionary in a
		/// service, and equal dictionaries give equal services.
		/// </summary>
		public static PropertyChangedCallback Callback {
			get { return ServiceInstanceChanged(r => new StyleResourceService(r)); }
		}

		public override void Attach(FrameworkElement fre) {
			// Each element gets one impl, which keeps a copy for each original dictionary.
			// ApplyCopy clones the dictionary before merging it, so the element never receives the
			// style's own dictionary.
			fre.GetServiceOrCreate(() => new StyleResourceServiceImpl()).ApplyCopy(Instance);
		}

		public override void Detach(FrameworkElement fre) {
			fre.GetService<StyleResourceServiceImpl>().Do(s => s.UndoCopy(Instance));
		}

		private class StyleResourceServiceImpl : DelegateStyleServiceInstanceWrapper<ResourceDictionary> {
			public StyleResourceServiceImpl() : base(
				ResourceDictionaryHelper.AddResources,
				ResourceDictionaryHelper.RemoveResources,
				ResourceDictionaryHelper.CloneResources,
				fre => fre.RemoveService<StyleResourceServiceImpl>()) { }
		}
	}
}
