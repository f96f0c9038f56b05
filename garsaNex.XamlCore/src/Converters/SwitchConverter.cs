/*
 * Maps values through a list of Case and Default options set in XAML. Both sides of each
 * comparison are coerced with XamlConvert, so markup strings can match typed values. Convert
 * matches on Key and returns Value, and ConvertBack does the reverse. Two static instances turn
 * null checks into booleans.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using garsaNex.Core.Collections;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Converters
{
	public abstract class SwitchOption
	{
		public object Key { get; set; }
		public object Value { get; set; }
		public bool ReturnSourceValue { get; set; }
	}

	public class Case : SwitchOption
	{
	}

	public class Default : SwitchOption
	{
	}

	public class OptionCollection : CollectionBase<SwitchOption>
	{
	}

	[ContentProperty("Options")]
	public class SwitchConverter : IValueConverter
	{
		/// <summary>
		/// An empty option used when no Case matches and no Default is given; its Key and Value are
		/// unset and ReturnSourceValue is false.
		/// </summary>
		private static readonly SwitchOption FallBackCase = new Case();

		public static readonly SwitchConverter NullToTrueConverter = new SwitchConverter
		{
			Options =
				new OptionCollection()
				{
					new Case { Key = null, Value = true },
					new Default { Value = false },
				}
		};

		public static readonly SwitchConverter NullToFalseConverter = new SwitchConverter
		{
			Options =
				new OptionCollection()
				{
					new Case { Key = null, Value = false },
					new Default { Value = true },
				}
		};

		public SwitchConverter()
		{
			Options = new OptionCollection();
		}

		public OptionCollection Options { get; private set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Gets the runtime type of the incoming value, which each Case key is converted to
			// before comparison.
			var valueType = value.Return(v => v.GetType());
			// The first matching Case wins, in list order. Otherwise the single Default is used;
			// SingleOrDefault throws if more than one Default is listed. For example, Key "True"
			// is converted to bool true and equals a bound true.
			var option = (from o in Options.OfType<Case>()
						  where object.Equals(o.Key.Return(v => v.XamlConvert(valueType)), value)
						  select o).FirstOrDefault() ??
						 Options.OfType<Default>().SingleOrDefault() ??
						 FallBackCase;
			// ReturnSourceValue passes the input through untouched; otherwise the option's Value
			// is converted to the binding's target type.
			return option.ReturnSourceValue ? value : (option.Value.Return(v => v.XamlConvert(targetType)));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var valueType = value.Return(v => v.GetType());
			// Mirrors Convert, matching the incoming value against each Case's Value and returning
			// the converted Key.
			var option = (from o in Options.OfType<Case>()
						  where object.Equals(o.Value.Return(v => v.XamlConvert(valueType)), value)
						  select o).FirstOrDefault() ??
						 Options.OfType<Default>().SingleOrDefault() ??
						 FallBackCase;
			return option.ReturnSourceValue ? value : (option.Key.Return(v => v.XamlConvert(targetType)));
		}
	}
}
