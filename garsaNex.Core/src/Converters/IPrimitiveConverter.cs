using System;

namespace garsaNex.Core.Converters
{
    /// <summary>
    /// Converts values of one type into another; PrimitiveConverterFactory hands them out.
    /// </summary>
    public interface IPrimitiveConverter
    {
        Type SourceType { get; }

        Type TargetType { get; }

        object Convert(object value);

        T Convert<T>(object value);
    }
}
