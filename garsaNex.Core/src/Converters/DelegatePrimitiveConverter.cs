/*
 * Adapts one typed delegate to the untyped IPrimitiveConverter: SourceType and TargetType come
 * from the type arguments, and Convert casts its argument to TFrom before calling the delegate.
 */
using System;

namespace garsaNex.Core.Converters
{
    /// <summary>
    /// A converter from TFrom to TTo built from one delegate.
    /// </summary>
    public abstract class DelegatePrimitiveConverter<TFrom, TTo> : IPrimitiveConverter
    {
        private readonly Func<TFrom, TTo> convert;

        protected DelegatePrimitiveConverter(Func<TFrom, TTo> convert)
        {
            this.convert = convert;
        }

        public Type SourceType
        {
            get { return typeof(TFrom); }
        }

        public Type TargetType
        {
            get { return typeof(TTo); }
        }

        public object Convert(object value)
        {
            // A value that is not a TFrom throws InvalidCastException here.
            return this.convert((TFrom)value);
        }

        public T Convert<T>(object value)
        {
            return (T)Convert(value);
        }
    }
}
