/*
 * Holds the services of one style and carries them onto the elements that use it. On attach it
 * inserts a setter into the style's Setters. That setter targets a generated attached property
 * whose value is a shared activator. When an element takes the style, the property's change
 * callback fires for that element, and the activator attaches every registered service to it. When
 * the value goes away, the activator detaches them again. Activator properties are registered once
 * and then reused, and a flag makes re-entrant attach or detach calls return at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore {
	internal class StyleServiceContainer : ServiceBase<DependencyObject> {
		/// <summary>
		/// Static registry shared by all containers. Properties are only added, so its count gives
		/// each new property name a unique suffix; for example, with two already registered, the
		/// next name ends in 2.
		/// </summary>
		private static readonly List<DependencyProperty> activatorProperties = new List<DependencyProperty>();
		private readonly StyleServiceActivator styleServiceActivator;
		private Setter setter;
		private bool suspendAttachDetach;

		public StyleServiceContainer() {
			styleServiceActivator = new StyleServiceActivator();
		}

		/// <summary>
		/// The service is attached to the store of the style's attached values (WPF's Style is no
		/// DependencyObject); this is the style itself.
		/// </summary>
		private new Style Target {
			get { return (Style)AttachedValueStore.GetOwner(base.Target); }
		}

		private static DependencyProperty CreateActivatorProperty() {
			var activatorProperty = DependencyPropertyManager.RegisterAttached("__styleServiceActivator_" + activatorProperties.Count, typeof(StyleServiceActivator), typeof(StyleServiceContainer), new PropertyMetadata(null, PropertyCore.DP.Callback<FrameworkElement, StyleServiceActivator>(OnStyleServiceChanged)));
			activatorProperties.Add(activatorProperty);
			return activatorProperty;
		}

		private static DependencyProperty GetActivatorProperty(Style style) {
		    // Takes the first registered property that this style's setters do not already use, so
		    // two activator setters in one style never share a property. A new property is
		    // registered only when all existing ones are taken.
		    return activatorProperties.Except(style.Setters.OfType<Setter>().Select(s => s.Property).Where(p => activatorProperties.Contains(p)).ToList()).FirstOrDefault()
				?? CreateActivatorProperty();
		}

		public void AddStyleService(IStyleService styleService) {
			styleServiceActivator.AddStyleService(styleService);
		}

		public void RemoveStyleService(IStyleService styleService) {
			styleServiceActivator.RemoveStyleService(styleService);
		}

		protected override void OnAttach() {
			if (suspendAttachDetach) {
				return;
			}
			suspendAttachDetach = true;
			base.OnAttach();

			var activatorProperty = GetActivatorProperty(Target);

			setter = new Setter(activatorProperty, styleServiceActivator);

			var setterProperties = Target.Setters.OfType<Setter>()
				.Select((s, i) => new { index = i, property = s.Property })
				.Where(p => activatorProperties.Contains(p.property))
				.ToList();

			// Inserts at the highest index of an existing activator setter, or at the front when
			// there is none. For example, activator setters at 0 and 3 give index 3, which places
			// the new setter just before the last of them.
			Target.Setters.Insert(setterProperties.Any() ? setterProperties.Max(s => s.index) : 0, setter);

			suspendAttachDetach = false;
		}

		protected override void OnDetach() {
			if (suspendAttachDetach) {
				return;
			}
			suspendAttachDetach = true;
			base.OnDetach();

			// Removes the same setter instance that OnAttach created and inserted.
			Target.Setters.Remove(setter);

			suspendAttachDetach = false;
		}

		private static void OnStyleServiceChanged(FrameworkElement fre, StyleServiceActivator oldServiceActivator, StyleServiceActivator newServiceActivator) {
			if (oldServiceActivator != null) {
				oldServiceActivator.OnDetached(fre);
			}
			if (newServiceActivator != null) {
				newServiceActivator.OnAttached(fre);
			}
		}

		/// <summary>
		/// A single value shared through the style's setter. It remembers the element last passed
		/// to OnAttached, and while attached it attaches added services to that element and
		/// detaches removed ones from it.
		/// </summary>
		private class StyleServiceActivator {
			private readonly List<IStyleService> styleServices = new List<IStyleService>();
			private bool IsAttached { get; set; }
			private FrameworkElement frameworkElement;
			private bool suspendAttachDetach;

			public void AddStyleService(IStyleService styleService) {
				styleServices.Add(styleService);
				if (IsAttached) {
					styleService.Attach(frameworkElement);
				}
			}

			public void OnAttached(FrameworkElement fre) {
				if (suspendAttachDetach) {
					return;
				}
				suspendAttachDetach = true;
				frameworkElement = fre;
				foreach (var styleService in styleServices) {
					styleService.Attach(frameworkElement);
				}
				IsAttached = true;
				suspendAttachDetach = false;
			}

			public void OnDetached(FrameworkElement fre) {
				if (suspendAttachDetach) {
					return;
				}
				suspendAttachDetach = true;
				IsAttached = false;
				foreach (var styleService in styleServices) {
					styleService.Detach(fre);
				}
				frameworkElement = null;
				suspendAttachDetach = false;
			}

			/// <summary>
			/// List.Remove uses Equals, so a service newly built for the same instance matches the
			/// stored one.
			/// </summary>
			public void RemoveStyleService(IStyleService styleService) {
				if (IsAttached) {
					styleService.Detach(frameworkElement);
				}
				styleServices.Remove(styleService);
			}
		}
	}
}
