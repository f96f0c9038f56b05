using System;

namespace garsaNex.Core.Converters
{
    /// <summary>
    /// Marks an IPrimitiveConverter with a public parameterless constructor for PrimitiveConverterFactory to find.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class FactoryConverterAttribute : Attribute
    {
    }
}
