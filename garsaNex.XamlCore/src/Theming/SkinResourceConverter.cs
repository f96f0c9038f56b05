/*
 * Resolves a list of candidate resource keys against the application's SkinnedResourceDictionary
 * and returns the first value found. A private sentinel object marks missing keys, which lets a
 * stored null count as found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace garsaNex.XamlCore.Theming
{
    public class SkinResourceConverter : IValueConverter
    {
        static readonly object NotFoundResourceValue = new object();
        public static readonly SkinResourceConverter Instance = new SkinResourceConverter();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceKeys = (IList<string>)value;

            // Keys are tried in order. The first result that is not the sentinel is used; if every
            // key is missing, FirstOrDefault yields null.
            var resourceValue = resourceKeys.Select(GetResourceValue).FirstOrDefault(v => v != NotFoundResourceValue);

            return GetDefaultValue(resourceValue, targetType);
        }

        static object GetResourceValue(string key)
        {
            if (SkinnedResourceDictionary.Instance == null)
                return null;

            return SkinnedResourceDictionary.Instance.GetValueOrDefault(key, NotFoundResourceValue);
        }

        static object GetDefaultValue(object value, Type targetType)
        {
            // A null value for a value-type target becomes that type's default instance. Example:
            // target int with all keys missing gives 0 instead of null.
            return targetType.IsValueType && value == null
                ? Activator.CreateInstance(targetType)
                : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
