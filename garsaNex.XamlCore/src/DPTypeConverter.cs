using System;
using System.ComponentModel;
using System.Globalization;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Turns "Owner.Property" (the owner type as XAML names it, prefix allowed) into that dependency property.
    /// </summary>
    public class DPTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            var dp = text == null ? null : context.ResolveDependencyProperty(text);
            if (dp == null)
            {
                throw GetConvertFromException(value);
            }
            return dp;
        }
    }
}
