using System.Windows;
using System.Windows.Media;

namespace garsaNex.XamlCore.PropertyCore
{
	/// <summary>
	/// Emulates layout flags and coercion, which plain PropertyMetadata here lacks, by wrapping the
	/// change callback.
	/// </summary>
	public class FrameworkPropertyMetadata : PropertyMetadata
	{
		public FrameworkPropertyMetadata(object defaultValue) : this(defaultValue, FrameworkPropertyMetadataOptions.None, null, null) { }
		public FrameworkPropertyMetadata(PropertyChangedCallback propertyChangedCallback)
			: this(FrameworkPropertyMetadataOptions.None, propertyChangedCallback, null) { }
		public FrameworkPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
			: this(defaultValue, FrameworkPropertyMetadataOptions.None, propertyChangedCallback, null) { }
		public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags)
			: this(defaultValue, flags, null, null) { }
		public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback)
			: this(defaultValue, flags, propertyChangedCallback, null) { }
		public FrameworkPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback, CoerceValueCallback coerceValueCallback)
			: this(defaultValue, FrameworkPropertyMetadataOptions.None, propertyChangedCallback, coerceValueCallback) { }
		public FrameworkPropertyMetadata(FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback, CoerceValueCallback coerceValueCallback)
			: base(new CoerceValueHandlerInstance(WrapFrameworkFlagsCallback(propertyChangedCallback, flags), coerceValueCallback).WrappedCallback) { }
		public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback, CoerceValueCallback coerceValueCallback)
			: base(defaultValue, new CoerceValueHandlerInstance(WrapFrameworkFlagsCallback(propertyChangedCallback, flags), coerceValueCallback).WrappedCallback) { }

		/// <summary>
		/// Invalidation runs before the user callback, so the callback sees layout already marked
		/// dirty. Parent flags apply only when the visual parent is a UIElement.
		/// </summary>
		private static PropertyChangedCallback WrapFrameworkFlagsCallback(PropertyChangedCallback propertyChangedCallback, FrameworkPropertyMetadataOptions flags)
		{
			return (o, args) =>
			{
				var element = o as UIElement;
				if (element != null)
				{
					if ((flags & FrameworkPropertyMetadataOptions.AffectsMeasure) != 0) element.InvalidateMeasure();
					if ((flags & FrameworkPropertyMetadataOptions.AffectsArrange) != 0) element.InvalidateArrange();
				  var parentElement = VisualTreeHelper.GetParent(element) as UIElement;
					if (parentElement != null)
					{
						if ((flags & FrameworkPropertyMetadataOptions.AffectsParentMeasure) != 0) parentElement.InvalidateMeasure();
						if ((flags & FrameworkPropertyMetadataOptions.AffectsParentArrange) != 0) parentElement.InvalidateArrange();
					}
				}
				if (propertyChangedCallback != null) propertyChangedCallback(o, args);
			};
		}

		// This class is necessary because Silverlight does not allow us to pass the same callback instance to multiple
		// DP registrations
		private class CoerceValueHandlerInstance
		{
			private readonly CoerceValueCallback _coerceValueCallback;
			private readonly PropertyChangedCallback _propertyChangedCallback;
			private DependencyPropertyChangedEventArgs _coercedValueEventArgs;
			private bool _inCoerceState;
			public CoerceValueHandlerInstance(PropertyChangedCallback propertyChangedCallback, CoerceValueCallback coerceValueCallback)
			{
				_propertyChangedCallback = propertyChangedCallback;
				_coerceValueCallback = coerceValueCallback;
			}

			public PropertyChangedCallback WrappedCallback
			{
				get { return OnPropertyChanged; }
			}

			/// <summary>
			/// Setting the coerced value re-enters this method; the flag makes that nested call
			/// only record its arguments and return.
			/// </summary>
			private void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				// Stored before the reentrancy check so a nested call with the coerced value
				// replaces it, and the user callback receives that final change.
				_coercedValueEventArgs = e;

				// We cannot use IsSet (as WPF does) because we will miss changes in a dependency object differed from the local value (e.g. TemplateBinding)
				// We can't use old and new values either. These values are unreliable. Span instance with a placeholder tends to set local values
				// equal the local values of deeper objects. As a result we have the same value (Old == New) propagated up to Document property
				// but nothing really changed.
				if (_inCoerceState) return;
				_inCoerceState = true;

				var coercedValue = e.NewValue;
				if (_coerceValueCallback != null) coercedValue = _coerceValueCallback(d, coercedValue);
				// Only a value the callback changed is written back, which avoids needless
				// reentry.
				if (!Equals(e.NewValue, coercedValue)) d.SetValue(e.Property, coercedValue);

				// The flag is reset before the user callback, so a callback that sets the property
				// again is coerced anew. If coercion throws, the flag stays set and later changes
				// skip coercion.
				_inCoerceState = false;
				if (_propertyChangedCallback != null) _propertyChangedCallback(d, _coercedValueEventArgs);

			}
		}
	}
}
