/*
 * Makes a XAML property follow a source binding through an animation instead of jumping to each
 * new value. A markup extension builds a chain: the Value binding feeds a pooled attached proxy
 * property on the target, the proxy feeds the input of a bridge object that the subclass creates,
 * and the bridge's output is returned as a binding for the target property. Inside a Setter there
 * is no element yet, so a one-time self binding defers building the chain to
 * ActiveSetterValueConverter, which builds it for each element. Change handlers tear a chain down
 * once the property is no longer driven by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Converters;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
	public class ActiveSetterValue
	{
		/// <summary>
		/// Maps each setter target property to one generated attached property, which holds each
		/// element's animated value for setters of that property.
		/// </summary>
		private static readonly Dictionary<DependencyProperty, DependencyProperty> generatedProperties = new Dictionary<DependencyProperty, DependencyProperty>();

		internal static DependencyProperty GetDependencyProperty(DependencyProperty property)
		{
			return generatedProperties.GetValueOrCreate(property, CreateDependencyProperty);
		}

		/// <summary>
		/// The generated name is made from the target property's name and the number of entries
		/// already in the map.
		/// </summary>
		private static DependencyProperty CreateDependencyProperty(DependencyProperty property)
		{
			var name = property.Name;

			return DependencyPropertyManager.RegisterAttached(
					"__generated_ActiveSetterValue_" + name + "_" + generatedProperties.Count,
					typeof(object),
					typeof(ActiveSetterValue), new PropertyMetadata(null));
		}
	}

	public class ActiveSetterValueConverter : IValueConverter
	{
		public static readonly ActiveSetterValueConverter Instance = new ActiveSetterValueConverter();

		/// <summary>
		/// The value is the element itself, because the binding uses a Self relative source and
		/// binds directly to the source. The parameter carries the setter and the extension that
		/// produced the binding.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var params_ = (AnimationExtensionSetterData)parameter;

			var fre = (FrameworkElement)value;
			var targetProperty = params_.setter.Property;
			var proxyProperty = ActiveSetterValue.GetDependencyProperty(targetProperty);

			// A local value on the proxy means this element already has a chain for this property,
			// so its current value is returned and no second chain is built.
			var current = fre.ReadLocalValue(proxyProperty);
			if (current != DependencyProperty.UnsetValue)
			{
				return EnsureValueType(fre.GetValue(proxyProperty), targetType);
			}

			var animationProxy = params_.animationExtension.CreateAnimationProxy(fre);

			fre.SetBinding(proxyProperty, animationProxy.Binding);
			fre.OnPropertyChanged(proxyProperty, (i, arg) =>
			{
				// Reads the element's local value for the setter property and gets the converter
				// parameter of that binding expression, if there is one.
				var c = fre.ReadLocalValue(targetProperty)
							.As<BindingExpression>()
							.With(be => be.ParentBinding)
							.With(b => b.ConverterParameter);

				// The parameter is compared by reference. If it is still this setter's data, the
				// local value is cleared. Otherwise the callback's first argument, the chain and
				// the proxy value are all released.
				if (c == parameter)
				{
					fre.ClearValue(targetProperty);
				}
				else
				{
					i.Dispose();
					animationProxy.Dispose();
					fre.ClearValue(proxyProperty);
				}

			});

			return EnsureValueType(fre.GetValue(proxyProperty), targetType);

		}


		/// <summary>
		/// Runs the value through TargetNullValueConverter for the requested target type, which the
		/// chain's output binding also uses.
		/// </summary>
		private static object EnsureValueType(object value, Type targetType)
		{
			return TargetNullValueConverter.Instance.Convert(value, targetType, null, System.Globalization.CultureInfo.CurrentCulture);
		}

		public static readonly DependencyProperty ProxyProperty =
				DependencyPropertyManager.RegisterAttached("Proxy", typeof(object), typeof(ActiveSetterValueConverter), new PropertyMetadata(null));
		public static object GetProxy(UIElement element)
		{
			return element.GetValue(ProxyProperty);
		}

		public static void SetProxy(UIElement element, object value)
		{
			element.SetValue(ProxyProperty, value);
		}


		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Converter parameter for a deferred setter binding. Its reference identity is what lets the
	/// converter recognise its own binding on a property.
	/// </summary>
	public class AnimationExtensionSetterData
	{
		public readonly AnimationExtension animationExtension;
		public readonly Setter setter;

		public AnimationExtensionSetterData(Setter setter, AnimationExtension animationExtension)
		{
			this.setter = setter;
			this.animationExtension = animationExtension;
		}
	}

	/// <summary>
	/// Pairs a chain's output binding with the action that clears the chain's proxy value from its
	/// target.
	/// </summary>
	internal class AnimationExtensionProxy : IDisposable
	{
		public readonly Binding Binding;
		private readonly IDisposable _disposer;

		public AnimationExtensionProxy(Binding binding, IDisposable disposer)
		{
			Binding = binding;
			_disposer = disposer;
		}

		public void Dispose()
		{
			_disposer.Dispose();
		}
	}

	public abstract class AnimationExtension : MarkupExtension
	{
		private static readonly List<DependencyProperty> proxyProperties = new List<DependencyProperty>();

		public TimeSpan? BeginTime { get; set; }

		public object DesignerValue { get; set; }
		public Duration Duration { get; set; }
		public IEasingFunction EasingFunction { get; set; }
		public Binding Value { get; set; }

		/// <summary>
		/// Design mode returns DesignerValue and builds no chain. A target that is not a
		/// DependencyObject, or a null Value, gets the subclass's DefaultValue.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (UIHelper.IsInDesignMode)
			{
				return DesignerValue;
			}

			var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
			var target_fre = target.TargetObject as DependencyObject;

			if (target_fre == null || Value == null)
			{
				return DefaultValue;
			}

			// In Setter context creates value binding with converter
			var setter = target_fre as Setter;
			// For a Setter, a OneTime binding is returned so the converter runs once and builds
			// the chain itself.
			if (setter != null)
			{
				var setterBinding = new AnimationExtensionSetterData(setter, this);
				return new Binding
				{
					RelativeSource = new RelativeSource(RelativeSourceMode.Self),
					Converter = ActiveSetterValueConverter.Instance,
					ConverterParameter = setterBinding,
					BindsDirectlyToSource = true,
					Mode = BindingMode.OneTime
				};
			}

			// Other contexts

			var targetProperty = target.TargetProperty
											.As<PropertyInfo>()
											.Return(DependencyPropertyManager.GetDependencyProperty, null);

			// Only a target property given as a PropertyInfo that DependencyPropertyManager maps
			// to a dependency property can be animated.
			if (targetProperty == null)
			{
				return DefaultValue;
			}
			var animationProxy = CreateAnimationProxy(target_fre);

			// Once the target's local value is no longer a binding built from this chain's
			// Binding, the handler disposes its first argument and the chain. Disposing the chain
			// frees the proxy property for reuse.
			target_fre.OnPropertyChanged(targetProperty, (i, a) =>
			{
				var pproxy = target_fre
					.ReadLocalValue(targetProperty)
					.As<BindingExpression>()
					.Return(be => be.ParentBinding, null);

				if (pproxy != animationProxy.Binding)
				{
					i.Dispose();
					animationProxy.Dispose();
				}
			});
			return animationProxy.Binding;
		}

		/// <summary>
		/// The data flows Value, then the target's proxy property, then the bridge input, then the
		/// bridge output binding. The bridge takes this extension's easing and timing settings.
		/// </summary>
		internal AnimationExtensionProxy CreateAnimationProxy(DependencyObject target)
		{
			var bridge = CreateAnimationBridge();
			bridge.EasingFunction = EasingFunction;
			bridge.Duration = Duration;
			bridge.BeginTime = BeginTime;

			var proxyProperty = GetProperty(target);

			BindingOperations.SetBinding(target, proxyProperty, Value);
			BindingOperations.SetBinding(bridge, bridge.InputValueDependencyProperty, new Binding { Path = new PropertyPath(proxyProperty), Source = target });

			var newBinding = new Binding { Path = new PropertyPath(bridge.OutputValueDependencyProperty), Source = bridge, Converter = TargetNullValueConverter.Instance };

			var disposable = new DelegateDisposable(() =>
			{
				target.ClearValue(proxyProperty);
			});

			return new AnimationExtensionProxy(newBinding, disposable);
		}

		private static DependencyProperty GetProperty(DependencyObject targetFre)
		{
			// The pool is static and shared, but the check is per target. For example, with two
			// pooled properties, a target holding a value in the first gets the second, while an
			// element with neither set gets the first. A new property is registered only when all
			// of them are taken on this target.
			var proxyProperty = proxyProperties.FirstOrDefault(p => targetFre.ReadLocalValue(p) == DependencyProperty.UnsetValue);
			if (proxyProperty == null)
			{
				proxyProperties.Add(DependencyPropertyManager.RegisterAttached("__animationExtension_ProxyBinding" + proxyProperties.Count,
																																				typeof(object), typeof(AnimationExtension), new PropertyMetadata(null)));
				proxyProperty = proxyProperties.Last();
			}
			return proxyProperty;
		}

		protected abstract object DefaultValue { get; }

		protected abstract AnimationBridgeBase CreateAnimationBridge();
	}

	public class DoubleAnimationExtension : AnimationExtension
	{
		protected override object DefaultValue
		{
			get { return (double)0; }
		}

		protected override AnimationBridgeBase CreateAnimationBridge()
		{
			return new DoubleAnimationBridge();
		}
	}

	public class ColorAnimationExtension : AnimationExtension
	{
		protected override object DefaultValue
		{
			get { return Colors.Transparent; }
		}

		protected override AnimationBridgeBase CreateAnimationBridge()
		{
			return new ColorAnimationBridge();
		}
	}

	public class PointAnimationExtension : AnimationExtension
	{
		protected override object DefaultValue
		{
			get { return default(Point); }
		}

		protected override AnimationBridgeBase CreateAnimationBridge()
		{
			return new PointAnimationBridge();
		}
	}
}
