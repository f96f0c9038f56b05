using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Converters
{
    /// <summary>
    /// Converts a string to the target type the way XAML does for an attribute of that type, through
    /// the converter that WPF's XAML schema gives the type. Nothing else converts; a type with no such
    /// converter converts nothing.
    /// </summary>
    public class XamlStringConverter : TypeConverter
    {
        private readonly TypeConverter xamlConverter;

        public XamlStringConverter(Type targetType)
        {
            var converter = XamlReader.GetWpfSchemaContext().GetXamlType(targetType).TypeConverter;
            xamlConverter = converter == null ? null : converter.ConverterInstance;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) && xamlConverter != null && xamlConverter.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string) || xamlConverter == null)
            {
                throw GetConvertFromException(value);
            }
            // XAML reads attribute text culture-invariantly.
            return xamlConverter.ConvertFrom(context, CultureInfo.InvariantCulture, value);
        }
    }
}
