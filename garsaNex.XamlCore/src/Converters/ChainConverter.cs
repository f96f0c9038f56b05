/*
 * Runs a list of value converters in sequence, where each converter's output is the next one's
 * input. ConvertBack goes through the same list from last to first, so that a two-way binding can
 * undo the chain.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace garsaNex.XamlCore.Converters
{
	public class ChainConverter : ObservableCollection<IValueConverter>, IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// Aggregate seeds with the bound value and passes the same targetType, parameter and
			// culture to every converter in the chain. An empty chain returns the value unchanged.
			return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// Reverse makes the last converter undo its step first, mirroring Convert.
			return this.Reverse().Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
		}
	}
}
