using System;
using System.ComponentModel;

namespace garsaNex.XamlCore.Converters
{
    public static class TypeConversionUtil
    {
        /// <summary>
        /// The converter the type is registered with (its own or a built-in one, e.g. for enums and
        /// primitives); null when it has none but the base TypeConverter, which converts nothing.
        /// </summary>
        public static TypeConverter GetTypeConverter(Type type)
        {
            var converter = TypeDescriptor.GetConverter(type);
            return converter.GetType() == typeof(TypeConverter) ? null : converter;
        }
    }
}
