/*
 * Maps null or false to a chosen hidden Visibility and any other value to Visible.
 * FalseToCollapsedVisibility is the shared instance that uses Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.Converters
{
	public class VisibilityConverter : IValueConverter
	{
		public static readonly VisibilityConverter FalseToCollapsedVisibility =
			new VisibilityConverter(Visibility.Collapsed);

		private readonly Visibility FalseVisibility;

		/// <summary>
		/// Protected, so instances come only from the static field or from subclasses.
		/// </summary>
		protected VisibilityConverter(Visibility falseVisibility)
		{
			FalseVisibility = falseVisibility;
		}

		#region IValueConverter Members

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only null and boolean false hide; non-bool values, including 0 or an empty string,
			// give Visible.
			return (value == null || (value is bool && (bool)value == false)) ? FalseVisibility : Visibility.Visible;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed Visibility, or the cast throws. Any visibility other than
			// FalseVisibility reads back as true.
			return ((Visibility)value) == FalseVisibility ? false : true;
		}

		#endregion
	}
}
